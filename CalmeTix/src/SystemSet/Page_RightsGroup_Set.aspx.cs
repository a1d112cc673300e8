/*
 * Lets an administrator pick a rights group from a drop-down and shows menus whose status is not
 * 99 as a two-level checkbox list, ticked where the menu ID is in the group's stored RGroup_RList.
 * The first request takes the group from the RGroup_ID query value, and changing the drop-down
 * posts back and redraws the list. The stored ID text sits in Del_IDList and the group ID in
 * RGroupIDBack, and Btn_Set_Click normalizes that text, saves it for the group and reloads the
 * page for the same group.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ObroLix;

namespace CalmeTix.SystemSet
{
	/// <summary>
	/// Page_RightsGroup_Set 的摘要说明。
	/// </summary>
	public class Page_RightsGroup_Set : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button Btn_Edit;
		protected System.Web.UI.WebControls.Button Btn_Del;
		protected System.Web.UI.WebControls.Button Btn_Back;
		protected System.Web.UI.WebControls.TextBox Del_IDList;
		protected System.Web.UI.WebControls.TextBox RGroupIDBack;
		protected System.Web.UI.WebControls.DropDownList RGroup_ID;
		protected System.Web.UI.WebControls.Button Btn_Set;
		/// <summary>
		/// Holds the HTML table built by Show_MenuList; it stays empty until that method runs on a
		/// request.
		/// </summary>
		protected string sMenu_List = string.Empty;

		SubInfo mySub = new SubInfo();
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// The client-side checkform() runs first, and returning false from it cancels
			// Btn_Set's postback.
			Btn_Set.Attributes.Add("OnClick","return checkform()");

			if(!this.IsPostBack)
			{
				//绑定权限及种类
				BindRGroup();
				int iRGroup_ID = 0;
				if(Request["RGroup_ID"] != null && Request["RGroup_ID"].Length > 0)
				{
					// The value must parse as an integer or int.Parse throws; RGroupIDBack keeps
					// it for the save handler.
					iRGroup_ID = int.Parse(mySub.GetRightPara(1,"RGroup_ID"));
					RGroupIDBack.Text = iRGroup_ID.ToString();
					Btn_Set.Enabled = true;
				}
				else
				{
					// With no group given, 0 selects the placeholder entry added by BindRGroup and
					// saving stays disabled.
					iRGroup_ID = 0;
					Btn_Set.Enabled = false;
				}
				// Selects the entry whose value equals the group ID; if none matches, the
				// drop-down keeps its default selection.
				foreach (ListItem li in RGroup_ID.Items)
				{
					if(li.Value == iRGroup_ID.ToString())
					{
						li.Selected = true;
					}
				}
				Show_MenuList(iRGroup_ID);
			}
		}

		/// <summary>
		/// Builds the whole list into sMenu_List by running one query for the group, one for the
		/// top-level menus and one more per top-level menu for its children.
		/// </summary>
		private void Show_MenuList(int iRGroup_ID)
		{
			StringBuilder sb = new StringBuilder();			
			sb.Append("<table width='100%'  border='0' cellspacing='0' cellpadding='0'>");

			DataSet ds = new DataSet();
			DataSet dsChild = new DataSet();
			string sIDlist = string.Empty;


			ds = mySub.Page_GetData("Tbl_RightGroup_Info","*","ID",1,1,0,1," ID="+iRGroup_ID);
			if(ds.Tables[0].Rows.Count != 0)
			{
				// The raw stored list is copied here for Btn_Set_Click to save back; if no group
				// row is found, Del_IDList keeps its current text and no box is ticked.
				Del_IDList.Text = ds.Tables[0].Rows[0]["RGroup_RList"].ToString();
				// Commas are added at both ends and each ID is tested as ",id,", so 1 does not match 12.
				sIDlist = ","+ds.Tables[0].Rows[0]["RGroup_RList"].ToString()+",";
			}
			//绑定父级数据
			ds = mySub.Page_GetData("Tbl_SysMenu_Info","*","Menu_Order,Menu_No",100,1,0,1," Menu_Menu=0 and Menu_Fath!=0 and Menu_Status!=99");
			if(ds.Tables[0].Rows.Count != 0)
			{
				int iFathID = 0;
				string sFathIDtmp = string.Empty;
				int iChildID = 0;
				string sChildIDtmp = string.Empty;
				// Top-level rows have Menu_Menu 0 and a non-zero Menu_Fath, sorted by Menu_Order
				// then Menu_No; each is followed by its children, which have Menu_Menu 1 and
				// Menu_Fath equal to the parent's ID.
				for(int i=0;i<ds.Tables[0].Rows.Count;i++)
				{
					iFathID = int.Parse(ds.Tables[0].Rows[i]["ID"].ToString());
					sFathIDtmp = ","+iFathID+",";

					sb.Append("<tr>");
					// The checkbox name carries the menu ID after "User_IDCheck:", and the label
					// shows the row's Menu_Order in brackets.
					sb.Append("<td height='30' bgcolor='#eeeef1' class='tbl_1line_b'><div align='left'>&nbsp;&nbsp;<strong>["+ds.Tables[0].Rows[i]["Menu_Order"].ToString()+"]<input name='User_IDCheck:"+iFathID+"' type='checkbox' ");
					if(sIDlist.Contains(sFathIDtmp))
					{
						sb.Append("checked ");
					}
					sb.Append("value='"+iFathID+"' onclick='javascript:checkOne(this);'>"+ds.Tables[0].Rows[i]["Menu_Name"].ToString()+"</strong></div></td>");
					sb.Append("</tr>");
					//绑定子级数据
					dsChild = mySub.Page_GetData("Tbl_SysMenu_Info","*","Menu_Order,Menu_No",100,1,0,1," Menu_Menu=1 and Menu_Fath="+iFathID+" and Menu_Status!=99");
					if(dsChild.Tables[0].Rows.Count != 0)
					{
						for(int j=0;j<dsChild.Tables[0].Rows.Count;j++)
						{
							iChildID = int.Parse(dsChild.Tables[0].Rows[j]["ID"].ToString());
							sChildIDtmp = ","+iChildID+",";

							sb.Append("<tr>");
							// Child rows are labelled with their zero-based position j rather than
							// Menu_Order, so the first child shows [0].
							sb.Append("<td height='25'><div align='left'>&nbsp;&nbsp;&nbsp;&nbsp;["+j+"]<input name='User_IDCheck:"+iChildID+"' type='checkbox' ");
							if(sIDlist.Contains(sChildIDtmp))
							{
								sb.Append("checked ");
							}
							sb.Append("value='"+iChildID+"' onclick='javascript:checkOne(this);'>"+dsChild.Tables[0].Rows[j]["Menu_Name"].ToString()+"</div></td>");
							sb.Append("</tr>");
						}
					}
				}
			}
			sb.Append("</table>");
			sMenu_List = sb.ToString();
		}	
		
		//绑定种类隶属信息
		private void BindRGroup()
		{
			DataSet ds = new DataSet();
			ds = mySub.Page_GetData("Tbl_RightGroup_Info","*","ID",10000,1,0,0," RGroup_Status!=99");
			// Clearing first keeps a rebind from duplicating entries; the placeholder with value 0
			// always comes first, then each group whose status is not 99, in ID order.
			RGroup_ID.Items.Clear();
			RGroup_ID.Items.Add(new ListItem("===请选择权限组===","0"));
			if(ds.Tables[0].Rows.Count != 0)
			{
				for(int i=0;i<ds.Tables[0].Rows.Count;i++)
				{
					RGroup_ID.Items.Add(new ListItem(ds.Tables[0].Rows[i]["RGroup_Name"].ToString(),ds.Tables[0].Rows[i]["ID"].ToString()));
				}
			}
		}

		protected void RGroup_ID_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Value 0 is the placeholder, so saving stays disabled until a real group is picked;
			// the list is redrawn either way.
			if(int.Parse(RGroup_ID.SelectedItem.Value.ToString()) == 0)
			{
				Btn_Set.Enabled = false;
			}
			else
			{
				Btn_Set.Enabled = true;
			}
			Show_MenuList(int.Parse(RGroup_ID.SelectedItem.Value.ToString()));
			// RGroupIDBack must follow the selection because Btn_Set_Click reads the group ID from
			// it, not from the drop-down.
			RGroupIDBack.Text = RGroup_ID.SelectedItem.Value.ToString();
		}

		protected void Btn_Set_Click(object sender, System.EventArgs e)
		{
			// The group ID comes from RGroupIDBack and the ID list from Del_IDList after
			// NormalizeIDList.
			mySub.Sub_RightGroup_RightSet(NormalizeIDList(Del_IDList.Text.ToString()),int.Parse(RGroupIDBack.Text.ToString()));
			Alert_GoURL("权限组权限设置成功!","Page_RightsGroup_Set.aspx?RGroup_ID="+RGroupIDBack.Text.ToString());
		}

		/// <summary>
		/// 将逗号分隔的ID列表规范为整数ID列表
		/// </summary>
		private static string NormalizeIDList(string idList)
		{
			// Splits on commas, trims each part and joins the kept parts with commas again, so an
			// empty input gives an empty result.
			List<string> ids = new List<string>();
			foreach (string part in idList.Split(','))
			{
				string p = part.Trim();
				int id;
				if(p.Length == 0)
				{
					// Empty parts stay as empty entries, so ",3," comes out as ",3,".
					ids.Add(string.Empty);
				}
				else if(int.TryParse(p, out id))
				{
					// Parsed parts are rewritten and non-integers are dropped, e.g. " 3, 12,x,007"
					// becomes "3,12,7".
					ids.Add(id.ToString());
				}
			}
			return string.Join(",", ids.ToArray());
		}

		/// <summary>
		/// 弹出一个信息，然后返回指定页面
		/// </summary>
		/// <param name="alermStr"></param>
		/// <param name="goUrl"></param>
		private void Alert_GoURL(string alermStr,string goUrl)
		{
			// The message and target URL are placed between double quotes as given, with the alert
			// shown before the browser is sent on.
			Response.Write("<script language=\"JavaScript\">\r\n");
			Response.Write("<!--\r\n");
			Response.Write("//\r\n");
			Response.Write("alert (\""+alermStr+"\");\r\n");
			Response.Write("window.location.href=\""+goUrl+"\";\r\n");
			Response.Write("//-->\r\n");
			Response.Write("</script>\r\n");
			// Response.End stops the request here, so no code after a call to this method runs and
			// no page markup follows the script.
			Response.End();
		}

	}
}
