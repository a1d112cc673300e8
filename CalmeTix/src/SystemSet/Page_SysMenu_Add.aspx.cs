/*
 * Adds, edits and deletes system menu entries arranged as a tree, after checking on every request
 * that the user's rights group may open this page's URL. On first load TreeView2 lists all menus
 * for navigation, where picking a node reloads the page in edit mode for that menu, and TreeView1
 * acts as the parent picker. Edit mode keeps the edited ID in MechIDBack and the chosen parent in
 * MechFathIDBack. TreeView1_NodeSelected flags in EditOK a parent found under the edited menu, so
 * Btn_Edit_Click can refuse it. Each button handler calls the SubInfo helper and then redirects
 * through Alert_GoURL.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Caching;
using ComponentArt.Web.UI;


namespace CalmeTix.SystemSet
{
    public class Page_SysMenu_Add : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.WebControls.Button Button2;
        protected System.Web.UI.WebControls.Button Btn_Back;
        protected System.Web.UI.WebControls.TextBox Del_IDList;
        protected ComponentArt.Web.UI.TreeView TreeView2;
        protected System.Web.UI.WebControls.DropDownList Menu_Order;
        protected System.Web.UI.WebControls.DropDownList Menu_Menu;
        protected System.Web.UI.WebControls.TextBox Mech_FathID;
        protected ComponentArt.Web.UI.TreeView TreeView1;
        protected System.Web.UI.WebControls.TextBox MechFathIDBack;
        protected System.Web.UI.WebControls.TextBox MechIDBack;
        protected System.Web.UI.WebControls.TextBox EditOK;
        protected System.Web.UI.WebControls.TextBox Menu_No;
        protected System.Web.UI.WebControls.TextBox Menu_NameNew;
        protected System.Web.UI.WebControls.TextBox Menu_UrlNew;
        protected System.Web.UI.WebControls.Button Btn_Add;
        protected System.Web.UI.WebControls.Button Btn_Edit;
        protected System.Web.UI.WebControls.Button Btn_Del;
        protected System.Web.UI.WebControls.Button Btn_Cancel;

        ObroLix.SubInfo mySub = new ObroLix.SubInfo();
        #region  PageEvents
        protected void Page_Load(object sender, System.EventArgs e)
        {

            string theURLStr = Request.Url.AbsolutePath;
            string username = User.Identity.Name.ToString();
            int iRGroup_ID = 0;
            // The second '_'-separated part of the login name is parsed as the rights group ID, so
            // the name must contain a '_' followed by a number.
            string[] theName = username.Split('_');
            iRGroup_ID = int.Parse(theName[1].ToString());
            string rlist = string.Empty;
            System.Data.DataSet myds = new System.Data.DataSet();
            // The group is read only if its status is not 99.
            myds = mySub.Page_GetData("Tbl_RightGroup_Info", "*", "ID", 1, 1, 0, 1, " RGroup_Status!=99 and ID=" + iRGroup_ID.ToString());
            // The group's RGroup_RList is prefixed with 0 to form a list for the IN clause, so
            // ',4,9' becomes '0,4,9'; a missing group gives just '0'.
            if (myds.Tables[0].Rows.Count != 0)
            {
                //获取组权限字符串
                rlist = "0" + myds.Tables[0].Rows[0]["RGroup_RList"].ToString();
            }
            else
            {
                rlist = "0";
            }
            //获取指定权限
            myds = mySub.Page_GetData("Tbl_SysMenu_Info", "ID", "ID", 1, 1, 0, 1, " ID in(" + rlist + ") and Menu_Url='" + theURLStr.Replace("'", "''") + "' and Menu_Status!=99");
            // Access needs a menu whose ID is in the group list, whose Menu_Url equals this
            // request's path and whose status is not 99. This check sits outside the IsPostBack
            // test, so it runs on postbacks too, and when it fails Alert_GoURL ends the response
            // before any control is set up.
            if (myds.Tables[0].Rows.Count == 0)
            {
                //拒绝访问
                Alert_GoURL("您暂无权限访问该功能，请与管理员联系!", "/Main.aspx");
            }
            //添加删除、保存操作验证
            Btn_Add.Attributes.Add("OnClick", "return checkform()");
            // Add and Edit post back only when checkform() returns true, and Delete only when
            // winconfirm() does.
            Btn_Edit.Attributes.Add("OnClick", "return checkform()");
            Btn_Del.Attributes.Add("OnClick", "return winconfirm()");

            if (!IsPostBack)
            {
                // Both trees are built before ShowMenuInfo, which may then disable TreeView1 for a
                // top-level menu.
                buildTree2();
                buildTree();
                int Menu_ID = 1;
                // A non-empty Mech_ID switches to edit mode. The ID read through GetRightPara is
                // kept in MechIDBack for the Edit, Delete and node-selection handlers, Add is
                // hidden, and the form is filled from the stored row.
                if (Request["Mech_ID"] != null && Request["Mech_ID"].Length > 0)
                {
                    Menu_ID = int.Parse(mySub.GetRightPara(1, "Mech_ID").ToString());
                    Btn_Edit.Visible = true;
                    MechIDBack.Text = Menu_ID.ToString();
                    //更改保存按钮可见性
                    Btn_Add.Visible = false;
                    Btn_Edit.Visible = true;
                    Btn_Del.Visible = true;
                    ShowMenuInfo(Menu_ID);
                }
                else
                {
                    //初始化操作参数
                    Btn_Edit.Visible = false;
                    // Without Mech_ID the page is in add mode and MechIDBack stays empty, which
                    // also turns off the descendant check in TreeView1_NodeSelected.
                    Btn_Del.Visible = false;
                    Btn_Add.Visible = true;
                }
            }
        }
        #endregion

        #region  PublicFunction
        /// <summary>
        /// Loads one menu row and copies it into the form. Each drop-down has the item matching the
        /// stored value selected, and the text boxes receive the number, name, URL and parent ID.
        /// An ID with no row shows an error and redirects.
        /// </summary>
        private void ShowMenuInfo(int Menu_ID)
        {
            System.Data.DataSet myds = new System.Data.DataSet();
            System.Data.DataSet myds2 = new System.Data.DataSet();
            myds = mySub.Page_GetData("Tbl_SysMenu_Info", "*", "ID", 1, 1, 0, 1, " ID=" + Menu_ID.ToString());
            if (myds.Tables[0].Rows.Count != 0)
            {
                foreach (ListItem item in Menu_Order.Items)
                {
                    if (item.Value == myds.Tables[0].Rows[0]["Menu_Order"].ToString())
                    {
                        item.Selected = true;
                    }
                }

                foreach (ListItem item in Menu_Menu.Items)
                {
                    if (item.Value == myds.Tables[0].Rows[0]["Menu_Menu"].ToString())
                    {
                        item.Selected = true;
                    }
                }
                Menu_No.Text = myds.Tables[0].Rows[0]["Menu_No"].ToString();
                Menu_NameNew.Text = myds.Tables[0].Rows[0]["Menu_Name"].ToString();
                Menu_UrlNew.Text = myds.Tables[0].Rows[0]["Menu_Url"].ToString();
                MechFathIDBack.Text = myds.Tables[0].Rows[0]["Menu_Fath"].ToString();
                myds2 = mySub.Page_GetData("Tbl_SysMenu_Info", "*", "ID", 1, 1, 0, 1, " ID=" + MechFathIDBack.Text.ToString());
                // When the parent row exists, its name is shown and deletion is allowed. Otherwise
                // the menu is treated as top level and labelled as the root, and both its parent
                // picker and Delete are switched off, so a top-level menu cannot be moved or
                // deleted here.
                if (myds2.Tables[0].Rows.Count != 0)
                {
                    Mech_FathID.Text = myds2.Tables[0].Rows[0]["Menu_Name"].ToString();
                    Btn_Del.Visible = true;
                }
                else
                {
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
        /// Loads all menus not at status 99, ordered by Menu_Order then Menu_No, with the display
        /// name built in SQL as '[order_no]name'; order 2, number 5 and name 'Users' give
        /// '[2_5]Users'. Rows with Menu_Fath 0 become expanded roots, and PopulateSubTree adds
        /// their descendants.
        /// </summary>
        private void buildTree()
        {      
            //连接数据库
            System.Data.DataSet myds = new System.Data.DataSet();
            myds = mySub.Page_GetData("Tbl_SysMenu_Info", "ID,Menu_Order,Menu_Menu,Menu_Fath,'['+cast(Menu_Order as varchar(100))+'_'+cast(Menu_No as varchar(100))+']'+Menu_Name as Menu_Name,Menu_Url,Menu_Status,Menu_AddTime", "Menu_Order,Menu_No", 1000, 1, 0, 0, " Menu_Status!=99");
            //设置关联
            myds.Relations.Add("SortRelation", myds.Tables[0].Columns["ID"], myds.Tables[0].Columns["Menu_Fath"], false);
            foreach (DataRow row in myds.Tables[0].Rows)
            {
                //创建一个节点
                if (int.Parse(row["Menu_Fath"].ToString()) == 0)
                {
                    TreeViewNode node = CreateNode(row["Menu_Name"].ToString(), row["ID"].ToString(), true);
                    TreeView1.Nodes.Add(node);
                    PopulateSubTree(row, node);
                }
            }
        }

        /// <summary>
        /// Same query and tree shape as buildTree, but fills TreeView2, where a selection opens a
        /// menu for editing instead of picking a parent.
        /// </summary>
        private void buildTree2()
        {
            System.Data.DataSet myds = new System.Data.DataSet();
            //连接数据库
            myds = mySub.Page_GetData("Tbl_SysMenu_Info", "ID,Menu_Order,Menu_Menu,Menu_Fath,'['+cast(Menu_Order as varchar(100))+'_'+cast(Menu_No as varchar(100))+']'+Menu_Name as Menu_Name,Menu_Url,Menu_Status,Menu_AddTime", "Menu_Order,Menu_No", 1000, 1, 0, 0, " Menu_Status!=99");
            //设置关联
            myds.Relations.Add("SortRelation", myds.Tables[0].Columns["ID"], myds.Tables[0].Columns["Menu_Fath"], false);
            foreach (DataRow row in myds.Tables[0].Rows)
            {
                //创建一个节点
                if (int.Parse(row["Menu_Fath"].ToString()) == 0)
                {
                    TreeViewNode node = CreateNode(row["Menu_Name"].ToString(), row["ID"].ToString(), true);
                    TreeView2.Nodes.Add(node);
                    PopulateSubTree(row, node);
                }
            }
        }

        private TreeViewNode CreateNode(string text, string nodevalue, bool expanded)
        {
            TreeViewNode node = new TreeViewNode();
            node.Text = text;
            node.Value = nodevalue;
            node.Expanded = expanded;
            return node;
        }

        /// <summary>
        /// Adds a collapsed node for each child row found through the relation and recurses into
        /// it, so nesting follows Menu_Fath to any depth.
        /// </summary>
        private void PopulateSubTree(DataRow dbRow, TreeViewNode node)
        {
            //遍历此节点的所有子节点
            DataRow[] childRows;
            childRows = dbRow.GetChildRows("SortRelation");
            for (int i = 0; i < childRows.Length; i++)
            {
                DataRow childRow = childRows[i];
                //创建此节点的子节点
                TreeViewNode childNode = CreateNode(childRow["Menu_Name"].ToString(), childRow["ID"].ToString(), false);
                //新创建的节点即为父节点
                node.Nodes.Add(childNode);
                //递归调用
                PopulateSubTree(childRow, childNode);
            }
        }
            #endregion

        #region  Buttons
            
            //菜单添加
            protected void Btn_Add_Click(object sender, System.EventArgs e)
            {
                //添加信息
                mySub.Sub_SysMenu_InfoManager(int.Parse(Menu_Order.SelectedItem.Value.ToString()), int.Parse(Menu_Menu.SelectedItem.Value.ToString()), int.Parse(MechFathIDBack.Text.ToString()), int.Parse(Menu_No.Text.ToString()), Menu_NameNew.Text.ToString(), Menu_UrlNew.Text.ToString(), 0);
                // The call above passes 0 as its last argument where Btn_Edit_Click passes
                // MechIDBack. Every numeric field goes through int.Parse, so Menu_No and the
                // parent ID must hold numbers; afterwards the page reloads as an empty add form.
                Alert_GoURL("新增系统菜单成功!", "Page_SysMenu_Add.aspx");
            }

            /// <summary>
            /// Writes a script that alerts the message and navigates to goUrl, then ends the
            /// response so no code after the call runs.
            /// </summary>
            private void Alert_GoURL(string alermStr, string goUrl)
            {
                Response.Write("<script language=\"JavaScript\">\r\n");
                Response.Write("<!--\r\n");
                Response.Write("//\r\n");
                Response.Write("alert (\"" + alermStr + "\");\r\n");
                Response.Write("window.location.href=\"" + goUrl + "\";\r\n");
                Response.Write("//-->\r\n");
                Response.Write("</script>\r\n");
                Response.End();
            }

            protected void Btn_Edit_Click(object sender, System.EventArgs e)
            {
                // EditOK is '1' when the last parent picked in TreeView1 was found under this
                // menu; Alert_GoURL ends the response, so the update below does not run in that
                // case.
                if (EditOK.Text.ToString() == "1")
                {
                    Alert_GoURL("上级菜单不能是本菜单或其下级菜单！", "Page_SysMenu_Add.aspx");
                }
                //修改信息
                mySub.Sub_SysMenu_InfoManager(int.Parse(Menu_Order.SelectedItem.Value.ToString()), int.Parse(Menu_Menu.SelectedItem.Value.ToString()), int.Parse(MechFathIDBack.Text.ToString()), int.Parse(Menu_No.Text.ToString()), Menu_NameNew.Text.ToString(), Menu_UrlNew.Text.ToString(), int.Parse(MechIDBack.Text.ToString()));
                // Reloads in edit mode for the same menu so the saved values are shown.
                Alert_GoURL("系统菜单修改成功!", "Page_SysMenu_Add.aspx?Mech_ID=" + MechIDBack.Text.ToString());
            }

            //菜单删除
            protected void Btn_Del_Click(object sender, System.EventArgs e)
            {
                //删除信息
                mySub.Sub_SysMenu_InfoDel(int.Parse(MechIDBack.Text.ToString()));
                // Deletes the menu held in MechIDBack and returns to add mode.
                Alert_GoURL("系统菜单删除成功!", "Page_SysMenu_Add.aspx");
            }

            //操作取消
            protected void Btn_Cancel_Click(object sender, System.EventArgs e)
            {
                // Drops the query string, returning to an empty add form.
                Response.Redirect("Page_SysMenu_Add.aspx");
            }
        #endregion

     

            protected void TreeView2_NodeSelected(object sender, TreeViewNodeEventArgs e)
            {
                // Reopens the page in edit mode for the chosen menu.
                Response.Redirect("Page_SysMenu_Add.aspx?Mech_ID=" + e.Node.Value);
            }

            /// <summary>
            /// Stores the picked parent. In edit mode it then checks whether that ID is among those
            /// returned by dbo.f_getSysMenuChild for the edited menu. A match sets EditOK to '1'
            /// for Btn_Edit_Click to refuse, and any other pick clears it, so only the latest
            /// choice counts.
            /// </summary>
            protected void TreeView1_NodeSelected(object sender, TreeViewNodeEventArgs e)
            {
                Mech_FathID.Text = e.Node.Text;
                MechFathIDBack.Text = int.Parse(e.Node.Value).ToString();
                //判断是否在其父部门的子部门中
                if (MechIDBack.Text.ToString().Length > 0)
                {
                    int iMenu_FathID = int.Parse(e.Node.Value);
                    System.Data.DataSet myds = new System.Data.DataSet();
                    myds = mySub.Page_GetData("Tbl_SysMenu_Info", "*", "ID", 1, 1, 0, 1, " ID=" + iMenu_FathID.ToString() + " and ID in (select ID from dbo.f_getSysMenuChild(" + int.Parse(MechIDBack.Text.ToString()).ToString() + "))");
                    if (myds.Tables[0].Rows.Count != 0)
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
