/*
 * Adds or edits one system operator account. On first load, it fills a tree of units from
 * Tbl_Mech_Info and a list of right groups. If a Mech_ID query value is given, it is used as the
 * operator's ID: that record is loaded, and the edit, reset and cancel buttons replace the add
 * button. Choosing a tree node copies its text and ID into SMech_FathName and SMechFathIDBack,
 * which the add and edit handlers parse as the unit ID. New operators and password resets get a
 * six-character random hex password, which is shown on the page.
 */
using System;
using System.Data;
using System.Security.Cryptography;

namespace CalmeTix.SystemSet
{
	/// <summary>
	/// Summary description for Page_SystemUser_Add.
	/// </summary>
	public class Page_SystemUser_Add : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.TextBox Empl_Code;
		protected System.Web.UI.WebControls.TextBox Empl_Name;
		protected System.Web.UI.WebControls.TextBox Empl_Position;
		protected System.Web.UI.WebControls.TextBox SMech_FathName;
		protected System.Web.UI.WebControls.DropDownList RGroup_ID;
		protected System.Web.UI.WebControls.TextBox SMechFathIDBack;
		protected ComponentArt.Web.UI.TreeView TreeView1;
		protected System.Web.UI.WebControls.Button Btn_Search;
		protected System.Web.UI.WebControls.Button Btn_Edit;
		protected System.Web.UI.WebControls.Button Btn_RePass;
		protected System.Web.UI.WebControls.Button Btn_Cancel;
		protected System.Web.UI.WebControls.Label Lab_Show;
		protected System.Web.UI.WebControls.TextBox UserIDBack;
		private ObroLix.SubInfo mySub=new ObroLix.SubInfo();
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// The add button's client click returns the result of checkform(), so a false result
			// stops the postback.
			Btn_Search.Attributes.Add("OnClick","return checkform()");
			if(!this.Page.IsPostBack)
			{
				buildTree();
				//绑定机构权限
				BindRGroup();
				int iUser_ID=0;
				if(Request["Mech_ID"]!=null && Request["Mech_ID"].Length>0)
				{
					// The Mech_ID value is stored as the operator ID in UserIDBack, which the edit
					// and reset handlers parse on postback.
					iUser_ID=int.Parse(mySub.GetRightPara(1,"Mech_ID"));
					UserIDBack.Text=iUser_ID.ToString();
					ShowOneUserInfo(iUser_ID);
					Btn_Search.Visible=false;
					Btn_Edit.Visible=true;
					Btn_RePass.Visible=true;
					Btn_Cancel.Visible=true;
				}
				else
				{
					Btn_Search.Visible=true;
					Btn_Edit.Visible=false;
					Btn_RePass.Visible=false;
					Btn_Cancel.Visible=false;
				}	
			}
		}
		private void ShowOneUserInfo(int iUser_ID)
		{
			DataSet ds=new DataSet();
			// Only an operator whose status is not 99 is loaded; otherwise the alert redirects and
			// Response.End stops the rest of the page.
			ds=mySub.Page_GetData("Tbl_SysUser_Info","*","ID",1,1,0,1," Empl_Status!=99 and ID="+iUser_ID.ToString());
			if(ds.Tables[0].Rows.Count!=0)
			{
				Empl_Code.Text=ds.Tables[0].Rows[0]["Empl_Code"].ToString();
				Empl_Name.Text=ds.Tables[0].Rows[0]["Empl_Name"].ToString();
				Empl_Position.Text=ds.Tables[0].Rows[0]["Empl_Position"].ToString();
				SMech_FathName.Text=mySub.Sub_Mech_GetNameByID(int.Parse(ds.Tables[0].Rows[0]["Empl_MethID"].ToString())).ToString();
				SMechFathIDBack.Text=ds.Tables[0].Rows[0]["Empl_MethID"].ToString();
				// The group list must already be bound, so that the stored Empl_RGroupID can be
				// matched against the item values as strings.
				foreach(System.Web.UI.WebControls.ListItem li in RGroup_ID.Items)
				{
					if(li.Value==ds.Tables[0].Rows[0]["Empl_RGroupID"].ToString())
					{
						li.Selected=true;
					}
				}
			}
			else
			{
				Alert_GoURL("数据读取有误，请返回!","Page_SystemUser_Add.aspx");
			}
		}
		/// <summary>
		/// 绑定权限组
		/// </summary>
		private void BindRGroup()
		{
			DataSet rgds=new DataSet();
			// Binds at most 10000 groups, and does so only when at least one row comes back.
			rgds=mySub.Page_GetData("Tbl_RightGroup_Info","*","ID",10000,1,0,0," RGroup_Status!=99");
			if(rgds.Tables[0].Rows.Count!=0)
			{
				RGroup_ID.DataSource=rgds;
				RGroup_ID.DataTextField="RGroup_Name";
				RGroup_ID.DataValueField="ID";
				RGroup_ID.DataBind();
			}
		}
	

		private void buildTree()
		{
			DataSet ds=new DataSet();
			ds=mySub.Page_GetData("Tbl_Mech_Info","*","ID",1000,1,0,0," Mech_Status!=99");
			//生成父子关系
			ds.Relations.Add("SortRelation",ds.Tables[0].Columns["ID"],ds.Tables[0].Columns["Mech_FathID"],false);
			foreach(DataRow dr in ds.Tables[0].Rows)
			{
				// Top-level nodes are rows with Mech_FathID 0; each node's text is
				// [Mech_Code]Mech_Name and its value is the ID.
				if(int.Parse(dr["Mech_FathID"].ToString())==0)
				{
					ComponentArt.Web.UI.TreeViewNode tvn= CreateNode("["+dr["Mech_Code"].ToString()+"]"+dr["Mech_Name"].ToString(),dr["ID"].ToString(),true);
					TreeView1.Nodes.Add(tvn);
					PopulateSubTree(dr, tvn);
				}
			}
		}
		
		private ComponentArt.Web.UI.TreeViewNode CreateNode( string text , string nodevalue , bool expanded )
		{
			ComponentArt.Web.UI.TreeViewNode tvn = new ComponentArt.Web.UI.TreeViewNode();
			tvn.Text = text ;
			tvn.Value = nodevalue;
			tvn.Expanded = expanded ;
			return tvn ;
		}
		
		private void PopulateSubTree(DataRow dbRow , ComponentArt.Web.UI.TreeViewNode node )
		{
			
			// Walks the relation recursively depth-first and adds every child below its parent
			// node, expanded.
			DataRow[] ChildrowArray = dbRow.GetChildRows( "SortRelation" );
			for(int i = 0 ; i < ChildrowArray.Length ; i++ )
			{
				DataRow drChild = ChildrowArray[i];
				ComponentArt.Web.UI.TreeViewNode childNode = CreateNode("["+drChild["Mech_Code"].ToString()+"]"+drChild["Mech_Name"].ToString(),drChild["ID"].ToString(),true);
				node.Nodes.Add(childNode);
				PopulateSubTree(drChild,childNode);
			}
		}

		protected void TreeView1_NodeSelected(object sender, ComponentArt.Web.UI.TreeViewNodeEventArgs e)
		{
			SMech_FathName.Text =e.Node.Text ;
			// int.Parse checks that the node value is numeric before it is kept as the unit ID.
			SMechFathIDBack.Text=int.Parse(e.Node.Value).ToString();
		}

		protected void Btn_Search_Click(object sender, System.EventArgs e)
		{
			try
			{
				string sNewPass=CreateRandomPass(6);
				mySub.Sub_SysUser_InfoManager(Empl_Code.Text.ToString(),sNewPass,Empl_Name.Text.ToString(),
					Empl_Position.Text.ToString(),int.Parse(SMechFathIDBack.Text.ToString()),int.Parse(RGroup_ID.SelectedItem.Value.ToString()),0);
				Alert_GoURL("新增系统操作人员信息成功!初始密码为："+sNewPass,"Page_SystemUser_Add.aspx");
			}
			catch(Exception ee)
			{
				// Only the first line of the exception message is shown in the alert.
				RegisterStartupScript("alerm","<script>alert('"+ee.Message.Split('\n')[0]+"')</script>");
			}
		}
		private void Alert_GoURL(string alermStr,string goUrl)
		{
			Response.Write("<script language=\"JavaScript\">\r\n");
			Response.Write("<!--\r\n");
			Response.Write("//\r\n");
			Response.Write("alert (\""+alermStr+"\");\r\n");
			Response.Write("window.location.href=\""+goUrl+"\";\r\n");
			Response.Write("//-->\r\n");
			Response.Write("</script>\r\n");
			// Response.End ends the response, so nothing after the script is sent.
			Response.End();
		}

		/// <summary>
		/// 生成随机密码
		/// </summary>
		private string CreateRandomPass(int iLength)
		{
			byte[] bBuf=new byte[iLength];
			using(RNGCryptoServiceProvider rng=new RNGCryptoServiceProvider())
			{
				rng.GetBytes(bBuf);
			}
			System.Text.StringBuilder sbPass=new System.Text.StringBuilder();
			for(int i=0;i<iLength;i++)
			{
				// Each random byte modulo 16 picks one hex digit; because 256 is a multiple of 16,
				// every digit is equally likely. For example, the byte 167 gives 167 % 16 = 7,
				// which is the digit 7.
				sbPass.Append("0123456789abcdef"[bBuf[i]%16]);
			}
			return sbPass.ToString();
		}


		protected void Btn_Edit_Click(object sender, System.EventArgs e)
		{
			try
			{
				mySub.Sub_SysUser_InfoManager(Empl_Code.Text.ToString(),"pass",Empl_Name.Text.ToString(),
					Empl_Position.Text.ToString(),int.Parse(SMechFathIDBack.Text.ToString()),int.Parse(RGroup_ID.SelectedItem.Value.ToString()),int.Parse(UserIDBack.Text.ToString()));
				Alert_GoURL("系统操作员信息修改成功!","Page_SystemUser_Add.aspx");
			}
			catch(Exception ee)
			{
				RegisterStartupScript("alerm","<script>alert('"+ee.Message.Split('\n')[0]+"')</script>");
			}
		}

		protected void Btn_RePass_Click(object sender, System.EventArgs e)
		{
			string sNewPass=CreateRandomPass(6);
			// Stores a fresh random password for the operator in UserIDBack and shows it on the
			// page in red.
			mySub.Sub_SysUser_SetPass(int.Parse(UserIDBack.Text.ToString()),sNewPass);
			Lab_Show.Text="密码已被重置为：<font color='#ff0000'>"+sNewPass.ToString()+"</font>";
		}

		protected void Btn_Cancel_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("Page_SystemUser_Add.aspx");
		}
	}
}
