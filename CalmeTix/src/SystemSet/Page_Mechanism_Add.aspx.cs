/*
 * Adds and edits Tbl_Mech_Info rows arranged as a tree through Mech_FathID, with no per-user
 * filter. TreeView2 picks a row to edit by reloading with Mech_ID. TreeView1 picks its parent,
 * filling Mech_FathID with the node label and MechFathIDBack with the ID. In edit mode, a parent
 * found in dbo.f_getChild for the edited row sets EditOK to "1", and that stops Btn_Edit_Click
 * before saving. Both buttons save through Sub_Mech_InfoManager and end with a script alert that
 * reloads this page.
 */
using System;
using System.Data;

namespace CalmeTix.SystemSet
{
    public class Page_Mechanism_Add : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected ComponentArt.Web.UI.TreeView TreeView2;
        protected System.Web.UI.WebControls.TextBox Mech_Code;
        protected System.Web.UI.WebControls.TextBox Mech_Name;
        protected System.Web.UI.WebControls.TextBox Mech_FathID;
        protected ComponentArt.Web.UI.TreeView TreeView1;
        protected System.Web.UI.WebControls.TextBox MechFathIDBack;
        protected System.Web.UI.WebControls.TextBox MechIDBack;
        protected System.Web.UI.WebControls.TextBox EditOK;
        protected System.Web.UI.WebControls.TextBox Mech_Address;
        protected System.Web.UI.WebControls.TextBox Mech_Manager;
        protected System.Web.UI.WebControls.TextBox Mech_Tel;
        protected System.Web.UI.WebControls.TextBox Mech_Mail;
        protected System.Web.UI.HtmlControls.HtmlTextArea Mech_MarkInfo;
        protected System.Web.UI.WebControls.Button Btn_Add;
        protected System.Web.UI.WebControls.Button Btn_Edit;
        protected System.Web.UI.WebControls.Button Btn_Del;
        protected System.Web.UI.WebControls.Button Btn_Cancel;

        private ObroLix.SubInfo mySub = new ObroLix.SubInfo();

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // A false return from the client-side checkform or winconfirm keeps the click from
            // posting back.
            Btn_Add.Attributes.Add("OnClick", "return checkform()");
            Btn_Edit.Attributes.Add("OnClick", "return checkform()");
            Btn_Del.Attributes.Add("OnClick", "return winconfirm()");
            if (!this.Page.IsPostBack)
            {
                // Both trees run the same query and are built only on the first request, not on
                // postbacks.
                BuildTree();
                BuildTree2();

                int iMech_ID = 1;

                // A non-empty Mech_ID selects edit mode; without it the page opens for adding with
                // only Btn_Add visible.
                if (Request["Mech_ID"] != null && Request["Mech_ID"].Length > 0)
                {
                    // int.Parse throws when GetRightPara's result is not an integer.
                    iMech_ID = int.Parse(mySub.GetRightPara(1, "Mech_ID"));
                    Btn_Edit.Visible = true;
                    // A non-empty MechIDBack marks edit mode for TreeView1_NodeSelected and
                    // supplies the ID to save or delete.
                    MechIDBack.Text = iMech_ID.ToString();
                    Btn_Add.Visible = false;
                    Btn_Edit.Visible = true;
                    Btn_Del.Visible = true;
                    Btn_Cancel.Visible = true;
                    ShowMechInfo(iMech_ID);
                }
                else
                {
                    Btn_Edit.Visible = false;
                    Btn_Del.Visible = false;
                    Btn_Add.Visible = true;
                    Btn_Cancel.Visible = false;
                }
            }
        }

        /// <summary>
        /// 显示机构信息
        /// </summary>
        /// <param name="Mech_ID">机构ID</param>
        void ShowMechInfo(int Mech_ID)
        {
            DataSet myDataSet = new DataSet();
            DataSet myDes = new DataSet();
            // The row is fetched by ID alone. An unknown ID falls to the error branch, which sends
            // the user to Page_Mechanism_List.aspx rather than back to this page.
            myDataSet = mySub.Page_GetData("Tbl_Mech_Info", "*", "Mech_AddTime", 1, 1, 0, 1, " ID=" + Mech_ID.ToString());
            if (myDataSet.Tables[0].Rows.Count != 0)
            {
                Mech_Code.Text = myDataSet.Tables[0].Rows[0]["Mech_Code"].ToString();
                Mech_Name.Text = myDataSet.Tables[0].Rows[0]["Mech_Name"].ToString();
                Mech_Mail.Text = myDataSet.Tables[0].Rows[0]["Mech_Mail"].ToString();
                Mech_Manager.Text = myDataSet.Tables[0].Rows[0]["Mech_Manager"].ToString();
                Mech_Tel.Text = myDataSet.Tables[0].Rows[0]["Mech_Tel"].ToString();
                Mech_Address.Text = myDataSet.Tables[0].Rows[0]["Mech_Address"].ToString();
                Mech_MarkInfo.Value = myDataSet.Tables[0].Rows[0]["Mech_MarkInfo"].ToString();
                // The stored parent ID is kept, so an edit saved without picking a new parent
                // keeps the current one.
                MechFathIDBack.Text = myDataSet.Tables[0].Rows[0]["Mech_FathID"].ToString();
                // No row for the parent ID, as with Mech_FathID 0, means a top-level row.
                myDes = mySub.Page_GetData("Tbl_Mech_Info", "*", "ID", 1, 1, 0, 1, " ID=" + MechFathIDBack.Text.ToString());
                if (myDes.Tables[0].Rows.Count != 0)
                {
                    Mech_FathID.Text = myDes.Tables[0].Rows[0]["Mech_Name"].ToString();
                }
                else
                {
                    // A top-level row gets a fixed label, a locked parent field, a disabled
                    // TreeView1 and no delete button, so it can be edited but not moved or deleted
                    // here.
                    Mech_FathID.Text = "根目录";
                    Mech_FathID.ReadOnly = true;
                    TreeView1.Enabled = false;
                    Btn_Del.Visible = false;
                }
            }
            else
            {
                Alert_GoURL("参数传输有误，请返回!", "Page_Mechanism_List.aspx");
            }
        }

        /// <summary>
        /// Fills TreeView1, the parent picker, with every row whose Mech_Status is not 99, rooted
        /// at rows with Mech_FathID 0.
        /// </summary>
        private void BuildTree()
        {
            DataSet myDataSet;
            // The relation below ties Mech_FathID to ID without constraints, so an orphaned row
            // raises no error and just never appears under a root.
            myDataSet = mySub.Page_GetData("Tbl_Mech_Info", "*", "ID", 1000, 1, 0, 0, " Mech_Status!=99");

            //here we add a relation to the DataSet
            myDataSet.Relations.Add("SortRelation", myDataSet.Tables[0].Columns["ID"], myDataSet.Tables[0].Columns["Mech_FathID"], false);

            //Create the parent TreeView Nodes...
            foreach (DataRow row in myDataSet.Tables[0].Rows)
            {
                if (int.Parse(row["Mech_FathID"].ToString()) == 0)
                {
                    //Create the parent Node
                    ComponentArt.Web.UI.TreeViewNode myTreeViewNode = CreateNode("[" + row["Mech_Code"].ToString() + "]" + row["Mech_Name"].ToString(), row["ID"].ToString(), true);
                    // Labels read "[Mech_Code]Mech_Name", e.g. code 01 and name Sales give
                    // "[01]Sales". TreeView1_NodeSelected copies this whole label into
                    // Mech_FathID.
                    TreeView1.Nodes.Add(myTreeViewNode);

                    //Populate each subTree (recursive DataRow call)
                    PopulateSubTree(row, myTreeViewNode);
                }
            }
        }

        /// <summary>
        /// Same tree for TreeView2, which chooses the row to edit; a separate DataSet means the
        /// repeated relation name causes no clash.
        /// </summary>
        private void BuildTree2()
        {
            DataSet myDataSet;
            myDataSet = mySub.Page_GetData("Tbl_Mech_Info", "*", "ID", 1000, 1, 0, 0, " Mech_Status!=99");

            //here we add a relation to the DataSet
            myDataSet.Relations.Add("SortRelation", myDataSet.Tables[0].Columns["ID"], myDataSet.Tables[0].Columns["Mech_FathID"], false);

            //Create the parent TreeView Nodes...
            foreach (DataRow row in myDataSet.Tables[0].Rows)
            {
                if (int.Parse(row["Mech_FathID"].ToString()) == 0)
                {
                    //Create the parent Node
                    ComponentArt.Web.UI.TreeViewNode myTreeViewNode = CreateNode("[" + row["Mech_Code"].ToString() + "]" + row["Mech_Name"].ToString(), row["ID"].ToString(), true);
                    TreeView2.Nodes.Add(myTreeViewNode);

                    //Populate each subTree (recursive DataRow call)
                    PopulateSubTree(row, myTreeViewNode);
                }
            }
        }

        private ComponentArt.Web.UI.TreeViewNode CreateNode(string text, string nodevalue, bool expanded)
        {
            ComponentArt.Web.UI.TreeViewNode myTreeViewNode = new ComponentArt.Web.UI.TreeViewNode();
            myTreeViewNode.Text = text;
            // Value holds the row ID as text, parsed back by the NodeSelected handlers.
            myTreeViewNode.Value = nodevalue;
            myTreeViewNode.Expanded = expanded;
            return myTreeViewNode;
        }

        private void PopulateSubTree(DataRow dbRow, ComponentArt.Web.UI.TreeViewNode node)
        {
            // Call the GetChildRows to get the child rows of 
            //the current DataRow
            ComponentArt.Web.UI.TreeViewNode myNode;
            // Recursion attaches each child and then its descendants, all expanded. It starts only
            // from roots, so rows caught in a Mech_FathID loop are never reached.
            foreach (DataRow childRow in dbRow.GetChildRows("SortRelation"))
            {
                myNode = CreateNode("[" + childRow["Mech_Code"].ToString() + "]" + childRow["Mech_Name"].ToString(), childRow["ID"].ToString(), true);
                node.Nodes.Add(myNode);
                PopulateSubTree(childRow, myNode);
            }
        }

        protected void TreeView1_NodeSelected(object sender, ComponentArt.Web.UI.TreeViewNodeEventArgs e)
        {
            Mech_FathID.Text = e.Node.Text;
            // Stores the picked parent ID; int.Parse throws if the node value is not an integer.
            MechFathIDBack.Text = int.Parse(e.Node.Value).ToString();
            // MechIDBack is filled only when the page opened in edit mode.
            if (MechIDBack.Text.ToString().Length > 0)//编辑模式
            {
                int iMech_ID = int.Parse(e.Node.Value);
                DataSet myDataSet = new DataSet();
                // A row returns only when the picked ID is among dbo.f_getChild's IDs for the
                // edited row. For example, when editing 3 and picking 7, EditOK becomes "1" if 7
                // is in that result.
                myDataSet = mySub.Page_GetData("Tbl_Mech_Info", "*", "ID", 1, 1, 0, 1, " ID=" + iMech_ID.ToString() + " and ID in (select ID from dbo.f_getChild(" + int.Parse(MechIDBack.Text.ToString()).ToString() + "))");
                if (myDataSet.Tables[0].Rows.Count != 0)
                {
                    EditOK.Text = "1";//不可编辑
                }
                else
                {
                    // Cleared so a later allowed pick replaces a rejected one.
                    EditOK.Text = "";
                }
            }
        }

        /// <summary>
        /// 添加
        /// </summary>
        protected void Btn_Add_Click(object sender, System.EventArgs e)
        {
            // Passes 0 as the last argument where Btn_Edit_Click passes the edited ID. In add mode
            // MechFathIDBack is empty until a TreeView1 node is picked, and int.Parse throws on
            // empty text.
            mySub.Sub_Mech_InfoManager(Mech_Code.Text.ToString(),
                Mech_Name.Text.ToString(), Mech_Address.Text.ToString(), Mech_Manager.Text.ToString(),
                Mech_Tel.Text.ToString(), Mech_Mail.Text.ToString(), int.Parse(MechFathIDBack.Text.ToString()),
                Mech_MarkInfo.Value.ToString(), 0);
            Alert_GoURL("新增机构信息成功!", "Page_Mechanism_Add.aspx");
        }

        /// <summary>
        /// 提示信息，并且跳转页面
        /// </summary>
        /// <param name="alermStr">提示信息</param>
        /// <param name="goUrl">跳转页面</param>
        private void Alert_GoURL(string alermStr, string goUrl)
        {
            // Writes an alert-then-navigate script and calls Response.End, which stops the
            // request, so code after a call never runs.
            Response.Write("<script language=\"JavaScript\">\r\n");
            Response.Write("<!--\r\n");
            Response.Write("//\r\n");
            Response.Write("alert (\"" + alermStr + "\");\r\n");
            Response.Write("window.location.href=\"" + goUrl + "\";\r\n");
            Response.Write("//-->\r\n");
            Response.Write("</script>\r\n");
            Response.End();
        }

        protected void Btn_Cancel_Click(object sender, System.EventArgs e)
        {
            // Reloading without Mech_ID drops edit mode.
            Response.Redirect("Page_Mechanism_Add.aspx");
        }


        protected void Btn_Edit_Click(object sender, System.EventArgs e)
        {
            // When EditOK is "1", Alert_GoURL ends the request and the save below does not happen.
            if (EditOK.Text.ToString() == "1")
            {
                Alert_GoURL("上级机构不能是本机构或其下级机构！", "Page_Mechanism_Add.aspx");
            }
            mySub.Sub_Mech_InfoManager(Mech_Code.Text.ToString(),
                Mech_Name.Text.ToString(), Mech_Address.Text.ToString(), Mech_Manager.Text.ToString(),
                Mech_Tel.Text.ToString(), Mech_Mail.Text.ToString(), int.Parse(MechFathIDBack.Text.ToString()),
                Mech_MarkInfo.Value.ToString(), int.Parse(MechIDBack.Text.ToString()));
            Alert_GoURL("机构信息修改成功!", "Page_Mechanism_Add.aspx");
        }

        protected void TreeView2_NodeSelected(object sender, ComponentArt.Web.UI.TreeViewNodeEventArgs e)
        {
            // Reopens the page in edit mode for the selected row.
            Response.Redirect("Page_Mechanism_Add.aspx?Mech_ID=" + e.Node.Value.ToString());
        }

        protected void Btn_Del_Click(object sender, System.EventArgs e)
        {
            // Deletion happens on Page_Mechanism_Del.aspx, given the edited ID.
            Response.Redirect("Page_Mechanism_Del.aspx?Mech_ID=" + MechIDBack.Text.ToString());
        }
    }
}
