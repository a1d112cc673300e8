/*
 * Lets the signed-in user add and edit folder rows in Tbl_File_Info, using two trees built from
 * the same query. Picking a node in TreeView2 reloads the page with Mech_ID to edit that folder.
 * Picking one in TreeView1 sets the parent, putting its name in Mech_FathID and its ID in
 * MechFathIDBack. In edit mode, EditOK becomes "1" when that parent is among dbo.f_getChildFile's
 * results for the edited folder, and that stops Btn_Edit_Click from saving. Saves go through
 * Sub_File_InfoManager and end with a script alert and a redirect.
 */
using System;
using System.Data;

namespace CalmeTix.FileManage
{
    public class Page_FileFolder_Add : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.TextBox Empl_Code;
        protected ComponentArt.Web.UI.TreeView TreeView2;
        protected System.Web.UI.WebControls.TextBox File_SaveName;
        protected System.Web.UI.WebControls.TextBox Mech_FathID;
        protected ComponentArt.Web.UI.TreeView TreeView1;
        protected System.Web.UI.WebControls.TextBox MechFathIDBack;
        protected System.Web.UI.WebControls.TextBox MechIDBack;
        protected System.Web.UI.WebControls.TextBox EditOK;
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
            string username;
            string[] myArr_Field1;
            // This runs on every request, postbacks included, so sEmpl_Code and the Empl_Code box
            // hold the user code before any click or tree handler reads them. The code is the
            // login name up to the first underscore, e.g. "A12_xyz" gives "A12".
            username = User.Identity.Name.ToString();
            myArr_Field1 = username.Split('_');
            sEmpl_Code = myArr_Field1[0].ToString();
            Empl_Code.Text = sEmpl_Code.ToString();
            if (!this.Page.IsPostBack)
            {
                #region 左侧树目录
                // Both trees filter on Empl_Code.Text, so they must be built after it is set
                // above.
                BuildTree();
                BuildTree2();
                #endregion
                int iFile_ID = 1;

                // A non-empty Mech_ID selects edit mode for that folder; without it the page opens
                // for adding with only Btn_Add shown.
                if (Request["Mech_ID"] != null && Request["Mech_ID"].Length > 0)
                {
                    iFile_ID = int.Parse(mySub.GetRightPara(1, "Mech_ID"));
                    Btn_Edit.Visible = true;
                    // MechIDBack carries the edited ID across postbacks. Its being non-empty is
                    // how TreeView1_NodeSelected detects edit mode, and it supplies the ID for
                    // saving and deleting.
                    MechIDBack.Text = iFile_ID.ToString();
                    Btn_Add.Visible = false;
                    Btn_Edit.Visible = true;
                    Btn_Del.Visible = true;
                    Btn_Cancel.Visible = true;
                    ShowFolderInfo(iFile_ID);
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
        /// 显示文件夹信息
        /// </summary>
        /// <param name="File_ID">文件夹ID</param>
        void ShowFolderInfo(int File_ID)
        {
            // The first lookup also filters on the user code, so a folder that is missing or owned
            // by another user falls to the error branch.
            DataSet myDataSet = new DataSet();
            DataSet myDes = new DataSet();
            myDataSet = mySub.Page_GetData("Tbl_File_Info", "*", "ID", 1, 1, 0, 1, " ID=" + File_ID.ToString() + " and Empl_Code='" + sEmpl_Code.Replace("'", "''") + "'");
            if (myDataSet.Tables[0].Rows.Count != 0)
            {
                File_SaveName.Text = myDataSet.Tables[0].Rows[0]["File_SaveName"].ToString();
                MechFathIDBack.Text = myDataSet.Tables[0].Rows[0]["Fath_ID"].ToString();
                // The parent is looked up by Fath_ID alone; finding no row, as with a Fath_ID of
                // 0, marks a top-level folder.
                myDes = mySub.Page_GetData("Tbl_File_Info", "*", "ID", 1, 1, 0, 1, " ID=" + MechFathIDBack.Text.ToString());
                if (myDes.Tables[0].Rows.Count != 0)
                {
                    Mech_FathID.Text = myDes.Tables[0].Rows[0]["File_SaveName"].ToString();
                }
                else
                {
                    // A top-level folder gets a fixed label, a locked parent field, a disabled
                    // TreeView1 and no delete button, so it cannot be moved or deleted here.
                    Mech_FathID.Text = "根目录";
                    Mech_FathID.ReadOnly = true;
                    TreeView1.Enabled = false;
                    Btn_Del.Visible = false;
                }
            }
            else
            {
                Alert_GoURL("参数传输有误，请返回!", "Page_FileFolder_Add.aspx");
            }
        }

        /// <summary>
        /// Fills TreeView1, the parent picker, with the user's rows whose File_Type is 0 and
        /// File_Status is not 99, rooted at rows with Fath_ID 0.
        /// </summary>
        private void BuildTree()
        {
            DataSet myDataSet;
            // The relation below links Fath_ID to ID without creating constraints, so a row whose
            // parent is absent from the set raises no error and simply never appears under a root.
            myDataSet = mySub.Page_GetData("Tbl_File_Info", "*", "ID", 1000, 1, 0, 0, " File_Status!=99 and File_Type=0 and Empl_Code='" + Empl_Code.Text.ToString().Replace("'", "''") + "'");

            //here we add a relation to the DataSet
            myDataSet.Relations.Add("SortRelation", myDataSet.Tables[0].Columns["ID"], myDataSet.Tables[0].Columns["Fath_ID"], false);

            //Create the parent TreeView Nodes...
            foreach (DataRow row in myDataSet.Tables[0].Rows)
            {
                if (int.Parse(row["Fath_ID"].ToString()) == 0)
                {
                    //Create the parent Node
                    ComponentArt.Web.UI.TreeViewNode myTreeViewNode = CreateNode(row["File_SaveName"].ToString(), row["ID"].ToString(), true);
                    TreeView1.Nodes.Add(myTreeViewNode);

                    //Populate each subTree (recursive DataRow call)
                    PopulateSubTree(row, myTreeViewNode);
                }
            }
        }

        /// <summary>
        /// Builds the same tree into TreeView2, which chooses the folder to edit; each call has its
        /// own DataSet, so the shared relation name causes no clash.
        /// </summary>
        private void BuildTree2()
        {
            DataSet myDataSet;
            myDataSet = mySub.Page_GetData("Tbl_File_Info", "*", "ID", 1000, 1, 0, 0, " File_Status!=99 and File_Type=0 and Empl_Code='" + Empl_Code.Text.ToString().Replace("'", "''") + "'");

            //here we add a relation to the DataSet
            myDataSet.Relations.Add("SortRelation", myDataSet.Tables[0].Columns["ID"], myDataSet.Tables[0].Columns["Fath_ID"], false);

            //Create the parent TreeView Nodes...
            foreach (DataRow row in myDataSet.Tables[0].Rows)
            {
                if (int.Parse(row["Fath_ID"].ToString()) == 0)
                {
                    //Create the parent Node
                    ComponentArt.Web.UI.TreeViewNode myTreeViewNode = CreateNode(row["File_SaveName"].ToString(), row["ID"].ToString(), true);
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
            // Value keeps the row ID as text, and the NodeSelected handlers parse it back.
            myTreeViewNode.Value = nodevalue;
            myTreeViewNode.Expanded = expanded;
            return myTreeViewNode;
        }

        private void PopulateSubTree(DataRow dbRow, ComponentArt.Web.UI.TreeViewNode node)
        {
            // Call the GetChildRows to get the child rows of 
            //the current DataRow
            ComponentArt.Web.UI.TreeViewNode myNode;
            // Each child is attached and then its own children, depth first, starting collapsed.
            // Recursion begins only at roots, so rows whose Fath_ID values form a loop are never
            // reached.
            foreach (DataRow childRow in dbRow.GetChildRows("SortRelation"))
            {
                myNode = CreateNode(childRow["File_SaveName"].ToString(), childRow["ID"].ToString(), false);
                node.Nodes.Add(myNode);
                PopulateSubTree(childRow, myNode);
            }
        }

        /// <summary>
        /// Set in Page_Load on each request; ShowFolderInfo uses it to limit the lookup to the
        /// user's own folders.
        /// </summary>
        string sEmpl_Code = string.Empty;

        /// <summary>
        /// 提示信息，并且跳转页面
        /// </summary>
        /// <param name="alermStr">提示信息</param>
        /// <param name="goUrl">跳转页面</param>
        private void Alert_GoURL(string alermStr, string goUrl)
        {
            // Writes a script that shows the message and then navigates to goUrl. Response.End
            // then stops the request, so no code after a call to this method runs.
            Response.Write("<script language=\"JavaScript\">\r\n");
            Response.Write("<!--\r\n");
            Response.Write("//\r\n");
            Response.Write("alert (\"" + alermStr + "\");\r\n");
            Response.Write("window.location.href=\"" + goUrl + "\";\r\n");
            Response.Write("//-->\r\n");
            Response.Write("</script>\r\n");
            Response.End();
        }

        /// <summary>
        /// 添加
        /// </summary>
        protected void Btn_Add_Click(object sender, System.EventArgs e)
        {
            // The parent ID comes from MechFathIDBack, which stays empty in add mode until a
            // TreeView1 node is picked, and int.Parse throws on empty text. The name is passed
            // twice, and 0 goes where Btn_Edit_Click passes the edited ID.
            mySub.Sub_File_InfoManager(Empl_Code.Text.ToString(),
                int.Parse(MechFathIDBack.Text.ToString()), 0, "0.00M", File_SaveName.Text.ToString(),
                File_SaveName.Text.ToString(), 0);
            Alert_GoURL("新增文件夹成功!", "Page_FileFolder_Add.aspx");
        }

        protected void Btn_Edit_Click(object sender, System.EventArgs e)
        {
            // EditOK is "1" when the parent picked in TreeView1 failed the subtree check;
            // Alert_GoURL then ends the request, so the save below is skipped.
            if (EditOK.Text.ToString() == "1")
            {
                Alert_GoURL("上级文件夹不能是本文件夹或其下级文件夹！", "Page_FileFolder_Add.aspx");
            }
            mySub.Sub_File_InfoManager(Empl_Code.Text.ToString(),
                int.Parse(MechFathIDBack.Text.ToString()), 0, "0.00M", File_SaveName.Text.ToString(),
                File_SaveName.Text.ToString(), int.Parse(MechIDBack.Text.ToString()));
            Alert_GoURL("文件夹信息修改!", "Page_FileFolder_Add.aspx");
        }

        protected void Btn_Del_Click(object sender, System.EventArgs e)
        {
            Response.Redirect("Page_FileFolder_Del.aspx?Mech_ID=" + MechIDBack.Text.ToString());
        }

        protected void Btn_Cancel_Click(object sender, System.EventArgs e)
        {
            Response.Redirect("Page_FileFolder_Add.aspx");
        }

        protected void TreeView2_NodeSelected(object sender, ComponentArt.Web.UI.TreeViewNodeEventArgs e)
        {
            // Reloads with the node's ID as Mech_ID, which reopens the page in edit mode for that
            // folder.
            Response.Redirect("Page_FileFolder_Add.aspx?Mech_ID=" + e.Node.Value.ToString());
        }

        protected void TreeView1_NodeSelected(object sender, ComponentArt.Web.UI.TreeViewNodeEventArgs e)
        {
            // Shows the chosen parent's name and stores its ID; the int.Parse round trip throws if
            // the node value is not an integer.
            Mech_FathID.Text = e.Node.Text;
            MechFathIDBack.Text = int.Parse(e.Node.Value).ToString();
            if (MechIDBack.Text.ToString().Length > 0)//编辑模式
            {
                int iFile_ID = int.Parse(e.Node.Value);
                DataSet myDataSet = new DataSet();
                // A row comes back only if the chosen ID is among dbo.f_getChildFile's IDs for the
                // edited folder. For example, when editing 5 and picking 8, EditOK becomes "1" if
                // 8 is in that result.
                myDataSet = mySub.Page_GetData("Tbl_File_Info", "*", "ID", 1, 1, 0, 1, " ID=" + iFile_ID.ToString() + " and ID in (select ID from dbo.f_getChildFile(" + int.Parse(MechIDBack.Text.ToString()).ToString() + "))");
                if (myDataSet.Tables[0].Rows.Count != 0)
                {
                    EditOK.Text = "1";//不可编辑
                }
                else
                {
                    // Clearing the flag lets a later allowed pick replace a rejected one.
                    EditOK.Text = "";
                }
            }
        }

    }
}
