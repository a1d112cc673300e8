/*
 * Lists the rows of Tbl_SysAutoItems_Info below the top level, with name and parent filters,
 * paging links and deletion of several rows, and shows all items as a tree for picking a parent.
 * Every request, postbacks included, first checks that the user's permission group owns a menu
 * entry for this page's URL. The first GET builds the tree and reads page, name and parent filters
 * from the query string. Btn_Search reruns the listing from the text boxes, and picking a tree
 * node only stores the parent name and id for the next search. Btn_Del marks the listed ids as
 * deleted through SubInfo and reloads the page.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;



namespace CalmeTix.SystemSet
{
    public class Page_SysAutoItems_Info : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Button Btn_Del;
        protected System.Web.UI.WebControls.Button Btn_Back;
        protected System.Web.UI.WebControls.TextBox Del_IDList;
        protected System.Web.UI.WebControls.TextBox SMechFathIDBack;
        protected System.Web.UI.WebControls.TextBox Item_Name;
        protected System.Web.UI.WebControls.TextBox SMech_FathName;
        protected ComponentArt.Web.UI.TreeView TreeView1;
        protected System.Web.UI.WebControls.Button Btn_Search;
        protected System.Web.UI.WebControls.Label ShowInfo;

        private ObroLix.SubInfo mySub = new ObroLix.SubInfo();
        /// <summary>
        /// Page size for both the listing query and the page-count arithmetic; it must be non-zero,
        /// since it divides the record total.
        /// </summary>
        protected Int32 iPage_Contain = Int32.Parse(ConfigurationSettings.AppSettings["Page_Contain"]);

        protected void Page_Load(object sender, EventArgs e)
        {
            //只有被授予本页菜单的权限组可以访问
            string[] theName = User.Identity.Name.ToString().Split('_');
            // The second '_' part of the login name is the permission group id; int.Parse keeps
            // the filter numeric and throws if that part is missing or not a number.
            DataSet myds = mySub.Page_GetData("Tbl_RightGroup_Info", "*", "ID", 1, 1, 0, 1, " RGroup_Status!=99 and ID=" + int.Parse(theName[1]).ToString());
            // A "0" is put before the stored menu id list, or used alone when no group row is
            // found, so the IN list below is never empty; for example a stored ",4,7" would become
            // "0,4,7".
            string rlist = myds.Tables[0].Rows.Count != 0 ? "0" + myds.Tables[0].Rows[0]["RGroup_RList"].ToString() : "0";
            // Access needs one of those menu ids to point at this page's path; single quotes are
            // doubled because the path is placed in SQL text.
            myds = mySub.Page_GetData("Tbl_SysMenu_Info", "ID", "ID", 1, 1, 0, 1, " ID in(" + rlist + ") and Menu_Url='" + Request.Url.AbsolutePath.Replace("'", "''") + "' and Menu_Status!=99");
            if (myds.Tables[0].Rows.Count == 0)
            {
                Alert_GoURL("您暂无权限访问该功能，请与管理员联系!", "/Main.aspx");
            }
            // Makes the delete button ask for confirmation in the browser before posting back.
            Btn_Del.Attributes.Add("OnClick", "return winconfirm()");
            if (!this.Page.IsPostBack)
            {
                // The tree and first listing are built only on the first GET; later postbacks rely
                // on the controls keeping their state.
                buildTree();
                Int32 IntPage = 1;
                string sSItems_Name = string.Empty;
                // -1 means no parent filter throughout this class.
                Int32 iSMech_FathID = -1;

                // The name and parent filters are read only when a Page value is present, as in
                // every pager link ShowItemInfo builds; those links write it as lowercase page,
                // which still matches because query string lookups ignore case.
                if (Request["Page"] != null && Request["Page"].Length > 0)
                {
                    IntPage = Int32.Parse(mySub.GetRightPara(1, "Page"));

                    if (Request["SItems_Name"] != null && Request["SItems_Name"].Length > 0)
                    {
                        sSItems_Name = mySub.GetRightPara(0, "SItems_Name");
                        Item_Name.Text = sSItems_Name.ToString();
                    }
                    else
                    {
                        Item_Name.Text = "";
                    }

                    if (Request["SMech_FathID"] != null && Request["SMech_FathID"].Length > 0)
                    {
                        iSMech_FathID = Int32.Parse(mySub.GetRightPara(1, "SMech_FathID"));
                        SMechFathIDBack.Text = iSMech_FathID.ToString();
                        SMech_FathName.Text = mySub.Sub_AutoItems_GetNameByID(iSMech_FathID);
                    }
                }

                ShowItemInfo(IntPage, sSItems_Name, iSMech_FathID);
            }
        }

        private void ShowItemInfo(Int32 IntPage, string sSItems_Name, Int32 iSMech_FathID)
        {
            // Carries the current filters into every pager link so paging keeps them; the name is
            // URL-encoded, and the parent id is left out when it is -1.
            string NowUrl = "&SItems_Name=" + Server.UrlEncode(sSItems_Name) + (iSMech_FathID != -1 ? "&SMech_FathID=" + iSMech_FathID.ToString() : "");

            // Btn_Del sets status 99 on deleted rows, and items with parent 0 are the tree roots,
            // so only undeleted items below a root are listed.
            string strWhere = " Item_Status!=99 and Item_FathID!=0";
            if (sSItems_Name.Length > 0) strWhere = strWhere + " and Item_Name like '%" + sSItems_Name.Replace("'", "''") + "%'";
            if (iSMech_FathID != -1)
            {
                // The parent filter keeps only ids returned by the database function
                // dbo.f_getChildAutoItem for that id.
                strWhere = strWhere + " and ID in(select ID from dbo.f_getChildAutoItem(" + iSMech_FathID.ToString() + "))";
            }

            System.Text.StringBuilder stbItemInfo = new System.Text.StringBuilder();
            stbItemInfo.Append("<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr>");
            stbItemInfo.Append("<td height='35' width='50px' background='../Images/List_bg.png' class='tbl_2line_br'><div align='center'><strong>选择</strong></div></td>");
            stbItemInfo.Append("<td height='35' background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>所属类别</strong></div></td>");
            stbItemInfo.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>项目名称</strong></div></td>");
            stbItemInfo.Append("<td background='../Images/List_bg.png' class='tbl_1line_b'><div align='left'>&nbsp;<strong>录入日期</strong></div></td>");
            DataSet dstItemData = new System.Data.DataSet();
            Int32 iItem_ID = 0;
            dstItemData = mySub.Page_GetData("Tbl_SysAutoItems_Info", "*", "ID", iPage_Contain, IntPage, 0, 1, strWhere);
            if (dstItemData.Tables[0].Rows.Count > 0)
            {
                for (Int32 iCount = 0; iCount < dstItemData.Tables[0].Rows.Count; iCount++)
                {
                    iItem_ID = Int32.Parse(dstItemData.Tables[0].Rows[iCount]["ID"].ToString());

                    if (iCount % 2 == 0) stbItemInfo.Append("<tr bgcolor='#ffffff' onclick='pickrow(this);' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#ffffff'\">");
                    else stbItemInfo.Append("<tr bgcolor='#dee5fa' onclick='pickrow(this);' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#dee5fa'\">");

                    // Each row's checkbox has the item id as its value and calls checkOne; Btn_Del
                    // reads the ids from Del_IDList, not from these inputs.
                    stbItemInfo.Append("<td height='30' width='50px' class='tbl_2line_br'><div align='center'><input name='User_IDCheck:" + iItem_ID.ToString() + "' type='checkbox' value='" + iItem_ID + "' onclick='javascript:checkOne(this);'>");
                    // The parent's name is fetched with a separate SubInfo call for each row.
                    stbItemInfo.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + mySub.Sub_AutoItems_GetNameByID(Int32.Parse(dstItemData.Tables[0].Rows[iCount]["Item_FathID"].ToString()))
                        + "</a></div></td>");
                    stbItemInfo.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + dstItemData.Tables[0].Rows[iCount]["Item_Name"].ToString() + "</div></td>");
                    stbItemInfo.Append("<td height='30' class='tbl_1line_b'><div align='left'>&nbsp;" + dstItemData.Tables[0].Rows[iCount]["Item_AddTime"].ToString() + "</div></td>");
                    stbItemInfo.Append("</tr>");
                }

                DataSet dstRecord = new System.Data.DataSet();
                Int32 iTotalData = 0;
                Int32 iTotalPage = 0;
                // A second query with the same filter gives the record count in the Total column
                // of its first row; if it returns no rows, the total stays 0.
                dstRecord = mySub.Page_GetData("Tbl_SysAutoItems_Info", "*", "ID", 3, 1, 1, 1, strWhere);
                if (dstRecord.Tables[0].Rows.Count != 0) iTotalData = Int32.Parse(dstRecord.Tables[0].Rows[0]["Total"].ToString());
                // Ceiling division: 45 records at 20 per page give 45 / 20 = 2, plus 1 for the
                // remainder, so 3 pages.
                if (iTotalData % iPage_Contain == 0) iTotalPage = iTotalData / iPage_Contain;
                else iTotalPage = iTotalData / iPage_Contain + 1;


                stbItemInfo.Append("<tr>");
                stbItemInfo.Append("<td height='30' colspan='4' bgcolor='#ffffff'>" +
                                       "<div align='right'>&nbsp;&nbsp;&nbsp;&nbsp;共" + iTotalData + "条记录&nbsp;&nbsp;&nbsp;&nbsp;");

                // Four pager cases: the first of several pages links only next and last; a single
                // page links nothing; the last page links only first and previous; any other page
                // links all four.
                if (IntPage == 1 && iTotalPage > 1)
                {
                    stbItemInfo.Append("第" + IntPage + "页/共" + iTotalPage + "页&nbsp;&nbsp;首页&nbsp;&nbsp;上一页&nbsp;&nbsp;<a href='?page=" + (IntPage + 1) + NowUrl + "'>下一页</a>&nbsp;&nbsp;" +
                                        "<a href='?page=" + iTotalPage + NowUrl + "'>尾页</a>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
                }
                else
                {
                    if (iTotalPage == 1)
                    {
                        stbItemInfo.Append("第" + IntPage + "页/共" + iTotalPage + "页&nbsp;&nbsp;首页&nbsp;&nbsp;上一页&nbsp;&nbsp;下一页&nbsp;&nbsp;尾页&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
                    }
                    else if (IntPage == iTotalPage && iTotalPage != 1)
                    {
                        stbItemInfo.Append("第" + IntPage + "页/共" + iTotalPage + "页&nbsp;&nbsp;<a href='?page=1" + NowUrl + "'>首页</a>&nbsp;&nbsp;<a href='?page=" + (IntPage - 1) + NowUrl + "'>上一页</a>&nbsp;&nbsp;" +
                                        "下一页&nbsp;&nbsp;尾页&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
                    }
                    else
                    {
                        stbItemInfo.Append("第" + IntPage + "页/共" + iTotalPage + "页&nbsp;&nbsp;<a href='?page=1" + NowUrl + "'>首页</a>&nbsp;&nbsp;<a href='?page=" + (IntPage - 1) + NowUrl + "'>上一页</a>&nbsp;&nbsp;" +
                                        "<a href='?page=" + (IntPage + 1) + NowUrl + "'>下一页</a>&nbsp;&nbsp;<a href='?page=" + iTotalPage + NowUrl + "'>尾页</a>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
                    }
                }

                stbItemInfo.Append("</div></td></tr></table>");
            }
            else
            {
                stbItemInfo.Append("<tr>");
                // Colspan 4 matches the four header columns.
                stbItemInfo.Append("<td height='30' colspan='4' bgcolor='#ffffff'><div align='center'>暂时没有相关记录!</div></td>");
                stbItemInfo.Append("</tr></table>");
            }

            ShowInfo.Text = stbItemInfo.ToString();
        }

        private void buildTree()
        {
            DataSet ds = new DataSet();
            // Loads every item whose status is not 99, roots and children together, to build the
            // whole tree in one pass.
            ds = mySub.Page_GetData("Tbl_SysAutoItems_Info", "*", "ID", 10000, 1, 0, 0, " Item_Status!=99");

            //创建一个数据关系
            ds.Relations.Add("SortRelation", ds.Tables[0].Columns["ID"],
                ds.Tables[0].Columns["Item_FathID"], false);

            // SortRelation links each row to the rows whose Item_FathID equals its ID; passing
            // false creates no constraints, so a row whose parent is absent raises no error but
            // never appears in the tree. Only rows with parent 0 start a branch, and the rest are
            // reached through PopulateSubTree.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                if (int.Parse(row["Item_FathID"].ToString()) == 0)
                {
                    ComponentArt.Web.UI.TreeViewNode node = CreateNode(row["Item_Name"].ToString(),
                        row["ID"].ToString(), true);
                    TreeView1.Nodes.Add(node);

                    PopulateSubTree(row, node);
                }
            }
        }

        /// <summary>
        /// Value holds the item id as text, which TreeView1_NodeSelected parses back.
        /// </summary>
        private ComponentArt.Web.UI.TreeViewNode CreateNode(string text, string nodevalue,
            bool expanded)
        {
            ComponentArt.Web.UI.TreeViewNode node;
            node = new ComponentArt.Web.UI.TreeViewNode();
            node.Text = text;
            node.Value = nodevalue;
            node.Expanded = expanded;
            return node;
        }

        /// <summary>
        /// Depth-first recursion along SortRelation; each node is created expanded, so the whole
        /// tree renders open.
        /// </summary>
        private void PopulateSubTree(DataRow dbRow, ComponentArt.Web.UI.TreeViewNode node)
        {
            foreach (DataRow row in dbRow.GetChildRows("SortRelation"))
            {
                ComponentArt.Web.UI.TreeViewNode newNode;
                newNode = CreateNode(row["Item_Name"].ToString(), row["ID"].ToString(),
                    true);
                node.Nodes.Add(newNode);

                PopulateSubTree(row, newNode);
            }
        }

        protected void Btn_Search_Click(object sender, EventArgs e)
        {
            Int32 iSMech_FathID = -1;
            // An empty hidden id becomes -1, meaning no parent filter; a search always starts
            // again at page 1.
            if (SMechFathIDBack.Text.ToString().Length < 1) iSMech_FathID = -1;
            else iSMech_FathID = Int32.Parse(SMechFathIDBack.Text.ToString());
            ShowItemInfo(1, Item_Name.Text.ToString(), iSMech_FathID);
        }
        protected void TreeView1_NodeSelected(object sender, ComponentArt.Web.UI.TreeViewNodeEventArgs e)
        {
            this.SMech_FathName.Text = e.Node.Text;
            // Parsing and formatting again keeps only a numeric id and throws on anything else;
            // the list is not refreshed until Btn_Search.
            SMechFathIDBack.Text = Int32.Parse(e.Node.Value).ToString();
        }
        protected void Btn_Del_Click(object sender, EventArgs e)
        {
            string sDelIDList = string.Empty;
            sDelIDList = Del_IDList.Text.ToString();
            // Example: a posted ",12,,15," keeps only digits and commas, the double comma shrinks
            // to one, and the padding gives "0,12,15,0". Replace runs one pass, so three commas in
            // a row still leave two; an empty list becomes "00".
            sDelIDList = System.Text.RegularExpressions.Regex.Replace(sDelIDList, "[^0-9,]", "");
            sDelIDList = sDelIDList.Replace(",,", ",");
            sDelIDList = "0" + sDelIDList + "0";

            // The id list goes in as the @Value0 parameter and is expanded by dbo.f_getIDList; the
            // arguments set Item_Status to 99 for the matched ids, which the listing then
            // excludes.
            mySub.Sub_SysAll_InfoDel("Tbl_SysAutoItems_Info", "Item_Status=99", "ID in(select ID from dbo.f_getIDList(@Value0))", sDelIDList);
            Alert_GoURL("所选项目删除成功!", "Page_SysAutoItems_Info.aspx");
        }
        /// <summary>
        /// When Page_Load denies access, this call ends the request, so the tree and listing code
        /// never runs for that user.
        /// </summary>
        private void Alert_GoURL(String alermStr, String goUrl)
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
    }
}
