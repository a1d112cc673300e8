/*
 * Manages the item tree stored in Tbl_SysAutoItems_Info, where each row points to its parent
 * through Item_FathID. Both tree views are filled from the same query. Picking a node in TreeView2
 * reloads the page with Mech_ID to edit that item, and picking a node in TreeView1 chooses the
 * parent. The item ID travels in ItemIDBack and MechIDBack and the chosen parent in
 * MechFathIDBack, while EditOK flags a parent choice that the edit handler refuses. Each add, edit
 * or delete ends with a script alert that returns to the page without Mech_ID, which is add mode.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ObroLix;
using ComponentArt.Web.UI;

namespace CalmeTix.SystemSet
{
	/// <summary>
	/// Page_SysAutoItems_Add 的摘要说明。
	/// </summary>
	public class Page_SysAutoItems_Add : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.TextBox ItemIDBack;
		protected ComponentArt.Web.UI.TreeView TreeView2;
		protected System.Web.UI.WebControls.TextBox Item_Name;
		protected System.Web.UI.WebControls.TextBox Mech_FathID;
		protected ComponentArt.Web.UI.TreeView TreeView1;
		protected System.Web.UI.WebControls.TextBox MechFathIDBack;
		protected System.Web.UI.WebControls.TextBox MechIDBack;
		protected System.Web.UI.WebControls.TextBox EditOK;
		protected System.Web.UI.WebControls.Button Btn_Add;
		protected System.Web.UI.WebControls.Button Btn_Edit;
		protected System.Web.UI.WebControls.Button Btn_Del;
		protected System.Web.UI.WebControls.Button Btn_Cancel;

		SubInfo mySub = new SubInfo();
		protected void Page_Load(object sender, System.EventArgs e)
		{    
			// Add and edit run the client checkform() first and delete runs winconfirm(); a false
			// result cancels the postback.
			Btn_Add.Attributes.Add("OnClick","return checkform()");
			Btn_Edit.Attributes.Add("OnClick","return checkform()");
			Btn_Del.Attributes.Add("OnClick","return winconfirm()");

			if(!this.IsPostBack)
			{	
				// TreeView1 and TreeView2 get the same nodes, each from its own query, and only on
				// the first request.
				buildTree();
				buildTree2();

				// The value 1 is never used when Mech_ID is missing, because ShowItemInfo is only
				// called in the edit branch.
				int iItem_ID = 1;
				if(Request["Mech_ID"] != null && Request["Mech_ID"].Length > 0)
				{
					// In edit mode the ID goes into ItemIDBack, which delete reads, and into
					// MechIDBack, which edit and the parent check read.
					iItem_ID = int.Parse(mySub.GetRightPara(1,"Mech_ID"));

					ItemIDBack.Text = iItem_ID.ToString();
					Btn_Edit.Visible = true;
					MechIDBack.Text = iItem_ID.ToString();
					Btn_Add.Visible = false;
					Btn_Edit.Visible = true;
					Btn_Del.Visible = true;
					Btn_Cancel.Visible = true;
					
					ShowItemInfo(iItem_ID);
				}
				else
				{
					// In add mode MechIDBack stays empty, which makes TreeView1_NodeSelected skip
					// its parent check.
					Btn_Edit.Visible = false;
					Btn_Del.Visible = false;
					Btn_Add.Visible = true;
					Btn_Cancel.Visible = false;
				}
				
			}
		}

		/// <summary>
        /// 显示类别信息
		/// </summary>
		private void ShowItemInfo(int Item_ID)
		{
			DataSet ds = new DataSet();
			DataSet dsTemp = new DataSet();
            ds = mySub.Page_GetData("Tbl_SysAutoItems_Info","*","ID",1,1,0,1," ID="+Item_ID.ToString());
			// The parent's name is found by a second lookup on the stored Item_FathID.
			if(ds.Tables[0].Rows.Count != 0)
			{
				Item_Name.Text = ds.Tables[0].Rows[0]["Item_Name"].ToString();
				MechFathIDBack.Text = ds.Tables[0].Rows[0]["Item_FathID"].ToString();
				dsTemp = mySub.Page_GetData("Tbl_SysAutoItems_Info","*","ID",1,1,0,1," ID="+MechFathIDBack.Text.ToString());
				if(dsTemp.Tables[0].Rows.Count != 0)
				{
					Mech_FathID.Text = dsTemp.Tables[0].Rows[0]["Item_Name"].ToString();
				}
				else
				{
					// No parent row, as for an item whose Item_FathID is 0, marks a top-level
					// item: the parent field is locked, TreeView1 is disabled and delete is
					// hidden, so this page offers no parent change or delete for it.
					Mech_FathID.Text = "根目录";				
					Mech_FathID.ReadOnly = true;
					TreeView1.Enabled =false;
					Btn_Del.Visible = false;
				}
			}
			else
			{
				// An unknown ID alerts and sends the browser to Page_Mechanism_List.aspx, and the
				// response ends there.
				Alert_GoURL("参数传输有误，请返回!","Page_Mechanism_List.aspx");
			}
		}

		/// <summary>
		/// 弹出一个信息，然后返回指定页面
		/// </summary>
		/// <param name="alermStr"></param>
		/// <param name="goUrl"></param>
		private void Alert_GoURL(string alermStr,string goUrl)
		{
			Response.Write("<script language=\"JavaScript\">\r\n");
			Response.Write("<!--\r\n");
			Response.Write("//\r\n");
			// Both strings are inserted between double quotes as passed, so the alert text and URL
			// appear in the script exactly as given.
			Response.Write("alert (\""+alermStr+"\");\r\n");
			Response.Write("window.location.href=\""+goUrl+"\";\r\n");
			Response.Write("//-->\r\n");
			Response.Write("</script>\r\n");
			// Ending the response here means that callers such as Btn_Edit_Click never run the
			// lines after this call.
			Response.End();
		}

		private void buildTree()
		{
			// Get data
            DataSet ds = new DataSet();
			ds = mySub.Page_GetData("Tbl_SysAutoItems_Info","*","ID",10000,1,0,0," Item_Status!=99");
            
			// Set up relation
			ds.Relations.Add("SortRelation", ds.Tables[0].Columns["ID"], ds.Tables[0].Columns["Item_FathID"], false);
			// The relation links each ID to the rows naming it in Item_FathID, with constraints
			// off so a row whose parent is missing does not stop loading. Only rows with
			// Item_FathID 0 start a branch, so an item whose parent is not loaded never appears.
			foreach (DataRow dbRow in ds.Tables[0].Rows) 
			{
				if (int.Parse(dbRow["Item_FathID"].ToString()) == 0) 
				{
					TreeViewNode node = CreateNode(dbRow["Item_Name"].ToString(),dbRow["ID"].ToString(),true);					
					TreeView1.Nodes.Add(node);
  
					// Recursive function call
					PopulateSubTree(dbRow, node);

				}  
			}
		}

		/// <summary>
		/// Repeats buildTree into TreeView2; each method has its own DataSet, so both can add a
		/// relation named SortRelation.
		/// </summary>
		private void buildTree2()
		{
			// Get data
			DataSet ds = new DataSet();
            ds = mySub.Page_GetData("Tbl_SysAutoItems_Info","*","ID",10000,1,0,0," Item_Status!=99");
            
			// Set up relation
			ds.Relations.Add("SortRelation", ds.Tables[0].Columns["ID"], ds.Tables[0].Columns["Item_FathID"], false);
			foreach (DataRow dbRow in ds.Tables[0].Rows) 
			{
				if (int.Parse(dbRow["Item_FathID"].ToString()) == 0) 
				{
					TreeViewNode node = CreateNode(dbRow["Item_Name"].ToString(),dbRow["ID"].ToString(),true);					
					TreeView2.Nodes.Add(node);
  
					// Recursive function call
					PopulateSubTree(dbRow, node);

				}  
			}
		}

		/// <summary>
		/// 创建节点
		/// </summary>
		/// <param name="text"></param>
		/// <param name="nodevalue"></param>
		/// <param name="expanded"></param>
		/// <returns></returns>
		private TreeViewNode CreateNode(string text, string nodevalue, bool expanded) 
		{
            // Every node is created expanded, so the tree shows fully open.
            TreeViewNode node = new TreeViewNode();
			node.Text = text;  
			node.Value = nodevalue;
			node.Expanded = expanded;
			return node;
		}

		/// <summary>
		/// 数树结构
		/// </summary>
		/// <param name="dbRow"></param>
		/// <param name="node"></param>
		private void PopulateSubTree(DataRow dbRow, TreeViewNode node) 
		{
			// Needs the SortRelation set up by buildTree or buildTree2 on the row's DataSet; each
			// call adds one level, e.g. root 1 with child 5 and grandchild 9 gives three nested
			// nodes.
			DataRow[] rows = dbRow.GetChildRows("SortRelation");
			for (int i=0; i< rows.Length; i++) 
			{
				DataRow row = rows[i];

				TreeViewNode childNode = CreateNode(row["Item_Name"].ToString(),row["ID"].ToString(),true);
				node.Nodes.Add(childNode);

				// Recursive function call
				PopulateSubTree(row, childNode);
			}
		}

		protected void Btn_Add_Click(object sender, System.EventArgs e)
		{
			// Passes 0 as the item ID for a new item under the parent in MechFathIDBack, which
			// must hold an integer or int.Parse throws.
			mySub.Sub_SysAutoItems_InfoManager(Item_Name.Text.ToString(),int.Parse(MechFathIDBack.Text.ToString()),0);
			Alert_GoURL("新增系统动态项目信息成功!","Page_SysAutoItems_Add.aspx");
		}

		protected void Btn_Edit_Click(object sender, System.EventArgs e)
		{
			// A non-zero ID updates the existing item. A node under the item itself picked as the
			// new parent is recorded in EditOK and refused here.
			if(EditOK.Text.ToString() == "1")
			{
				// Alert_GoURL ends the response, so when EditOK is "1" the update below is never
				// reached.
				Alert_GoURL("不能选择本类别或其下级类别作为上级类别！","Page_SysAutoItems_Add.aspx");
			}
			// The parent is the one ShowItemInfo loaded unless a later TreeView1 pick replaced it.
			mySub.Sub_SysAutoItems_InfoManager(Item_Name.Text.ToString(),int.Parse(MechFathIDBack.Text.ToString()),int.Parse(MechIDBack.Text.ToString()));
			Alert_GoURL("修改系统动态项目信息成功!","Page_SysAutoItems_Add.aspx");
		}

		protected void Btn_Del_Click(object sender, System.EventArgs e)
		{
			int iItemID;
			// TryParse leaves 0 when ItemIDBack is not a number. The row is not removed:
			// Item_Status becomes 99, which the status filters in the tree queries then leave out.
			int.TryParse(ItemIDBack.Text.ToString(), out iItemID);
			mySub.Sub_SysAll_InfoDel("Tbl_SysAutoItems_Info","Item_Status=99","ID=@Value0",iItemID);
			Alert_GoURL("删除系统动态项目信息成功!","Page_SysAutoItems_Add.aspx");
		}

		protected void Btn_Cancel_Click(object sender, System.EventArgs e)
		{
			// Reloading without Mech_ID returns the page to add mode.
			Response.Redirect("Page_SysAutoItems_Add.aspx");
		}

		protected void TreeView2_NodeSelected(object sender, ComponentArt.Web.UI.TreeViewNodeEventArgs e)
		{
			// The picked node's ID makes Page_Load open that item for editing.
			Response.Redirect("Page_SysAutoItems_Add.aspx?Mech_ID="+e.Node.Value.ToString());
		}

		protected void TreeView1_NodeSelected(object sender, ComponentArt.Web.UI.TreeViewNodeEventArgs e)
		{
		
			Mech_FathID.Text = e.Node.Text;
			// Parsing and reprinting keeps MechFathIDBack a plain integer, e.g. "07" becomes "7";
			// a non-integer value throws.
			MechFathIDBack.Text = int.Parse(e.Node.Value).ToString();
		
		
			//判断被选父级ID是否当前子类别
			if(MechIDBack.Text.ToString().Length > 0)
			{
				// The query returns a row only when the picked ID is among the IDs that
				// dbo.f_getChildAutoItem returns for the item being edited.
				int iItem_FathID = int.Parse(e.Node.Value);
				int iItemID;
				int.TryParse(MechIDBack.Text.ToString(), out iItemID);
				DataSet ds = new DataSet();
				
                ds = mySub.Page_GetData("Tbl_SysAutoItems_Info","*","ID",1,1,0,1," ID="+iItem_FathID+" and ID in (select ID from dbo.f_getChildAutoItem("+iItemID+"))");
				// EditOK is cleared on an accepted pick, so an earlier refused choice does not
				// block a later valid one.
				if(ds.Tables[0].Rows.Count != 0)
				{
					EditOK.Text = "1";
				}
				else
				{
					EditOK.Text = "";
				}
			}
		}

	}
}
