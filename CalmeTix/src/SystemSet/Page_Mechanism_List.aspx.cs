/*
 * Lists Tbl_Mech_Info rows in a paged HTML table and builds a ComponentArt tree of the same rows
 * for picking a parent to search under. On the first request Page_Load builds the tree, restores
 * the code, name and parent filters that pager links carry in the query string, and calls
 * ShowMechInfo. Later postbacks go through the search, tree-select or delete handlers instead. The
 * node picked in the tree reaches Btn_Search_Click through the SMechFathIDBack text box, and -1 in
 * place of a parent id means no parent filter. Deletion hands the checked ids to mySub, then
 * answers with a script alert that redirects back to this page.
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

using Brettle.Web.NeatUpload;
using ComponentArt.Web.UI;

namespace CalmeTix.SystemSet
{
    public class Page_Mechanism_List : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Button Btn_Del;
        protected System.Web.UI.WebControls.Button Btn_Back;
        protected System.Web.UI.WebControls.TextBox Del_IDList;
        protected System.Web.UI.WebControls.TextBox SMechFathIDBack;
        protected System.Web.UI.WebControls.TextBox SMech_Code;
        protected System.Web.UI.WebControls.TextBox SMech_Name;
        protected System.Web.UI.WebControls.TextBox SMech_FathName;
        protected ComponentArt.Web.UI.TreeView TreeView1;
        protected System.Web.UI.WebControls.Button Btn_Search;
        protected System.Web.UI.WebControls.Label ShowInfo;

        /// <summary>
        /// Every data read and write on this page goes through this single helper instance.
        /// </summary>
        private ObroLix.SubInfo mySub = new ObroLix.SubInfo();
        /// <summary>
        /// Rows per page, read from the Page_Contain app setting when the page object is built. A
        /// missing or non-numeric setting makes int.Parse throw at that point. ShowMechInfo divides
        /// by this value to get the page count.
        /// </summary>
        protected int iPage_Contain = int.Parse(ConfigurationSettings.AppSettings["Page_Contain"]);
        
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Returning false from the onclick script stops the button's postback, so
            // Btn_Del_Click runs only when winconfirm returns true.
            Btn_Del.Attributes.Add("OnClick", "return winconfirm()");
            // The tree and the list are built only on the first request; postbacks leave the work
            // to the button and tree handlers.
            if (!this.Page.IsPostBack)
            {
                buildTree();

                int iPage = 1;

                string sSMech_Code = string.Empty;
                string sSMech_Name = string.Empty;
                // -1 stands for no parent filter. With it, ShowMechInfo leaves out the f_getChild
                // clause and omits SMech_FathID from pager links.
                int iSMech_FathID = -1;

                // Filters are read only when a Page value is present, which is the form the pager
                // links from ShowMechInfo take. A plain first visit shows page 1 with no filters.
                if (Request["Page"] != null && Request["Page"].Length > 0)
                {
                    iPage = int.Parse(mySub.GetRightPara(1, "Page"));

                    if (Request["SMech_Code"] != null && Request["SMech_Code"].Length > 0)
                    {
                        sSMech_Code = mySub.GetRightPara(0, "SMech_Code");
                        SMech_Code.Text = sSMech_Code.ToString();
                    }
                    else
                    {
                        SMech_Code.Text = "";
                    }
                    if (Request["SMech_Name"] != null && Request["SMech_Name"].Length > 0)
                    {
                        sSMech_Name = mySub.GetRightPara(0, "SMech_Name");
                        SMech_Name.Text = sSMech_Name.ToString();
                    }
                    else
                    {
                        SMech_Name.Text = "";
                    }
                    // The parent id is echoed into SMechFathIDBack so a later search keeps the
                    // same parent, and its name is looked up for display.
                    if (Request["SMech_FathID"] != null && Request["SMech_FathID"].Length > 0)
                    {
                        iSMech_FathID = int.Parse(mySub.GetRightPara(1, "SMech_FathID"));
                        SMechFathIDBack.Text = iSMech_FathID.ToString();
                        SMech_FathName.Text = mySub.Sub_Mech_GetNameByID(iSMech_FathID);
                    }
                }

                ShowMechInfo(iPage, sSMech_Code, sSMech_Name, iSMech_FathID);
            }
        }
        private void buildTree()
        {
            DataSet dsSort = new DataSet();
            // Rows not carrying status 99 are read in one call so the whole hierarchy can be
            // linked in memory.
            dsSort = mySub.Page_GetData("Tbl_Mech_Info", "*", "ID", 1000, 1, 0, 0, " Mech_Status!=99");
            // Links each row's ID to its children's Mech_FathID. With createConstraints false no
            // keys are enforced, so a row whose parent is absent does not make Add fail. That row
            // simply never appears under any root.
            dsSort.Relations.Add("SortRelation", dsSort.Tables[0].Columns["ID"], dsSort.Tables[0].Columns["Mech_FathID"], false);
            foreach (DataRow SortRow in dsSort.Tables[0].Rows)
            {
                // Rows with Mech_FathID 0 are the roots; every other row reached from them is
                // attached by PopulateSubTree.
                if (int.Parse(SortRow["Mech_FathID"].ToString()) == 0)
                {
                    TreeViewNode parentNode = CreateNode("[" + SortRow["Mech_Code"].ToString() + "]" + SortRow["Mech_Name"].ToString(), SortRow["ID"].ToString(), true);
                    TreeView1.Nodes.Add(parentNode);
                    PopulateSubTree(SortRow, parentNode);
                }
            }
        }
        private TreeViewNode CreateNode(string text, string nodevalue, bool expanded)
        {
            TreeViewNode newNode = new TreeViewNode();
            newNode.Text = text;
            newNode.Value = nodevalue;
            newNode.Expanded = expanded;
            return (newNode);
        }
        /// <summary>
        /// Works depth-first: each child node is added and filled before the next sibling is taken.
        /// Example: A (ID 1, Mech_FathID 0), B (ID 2, Mech_FathID 1) and C (ID 3, Mech_FathID 2)
        /// give the chain A &gt; B &gt; C.
        /// </summary>
        private void PopulateSubTree(DataRow dbRow, TreeViewNode node)
        {
            DataRow[] childRows = dbRow.GetChildRows("SortRelation");

            for (int i = 0; i < childRows.Length; i++)
            {
                DataRow child = childRows[i];
                // The node text shows code and name as [code]name, and the value holds the row ID
                // that TreeView1_NodeSelected later parses.
                TreeViewNode childTreeNode = CreateNode("[" + child["Mech_Code"].ToString() + "]" + child["Mech_Name"].ToString(), child["ID"].ToString(), true);
                node.Nodes.Add(childTreeNode);
                PopulateSubTree(child, childTreeNode);
            }
        }
        /// <summary>
        /// Builds one page of the list into ShowInfo. The where clause always hides status 99 rows
        /// and root rows (Mech_FathID 0). Code and name add LIKE filters, and a parent other than
        /// -1 limits IDs to what dbo.f_getChild returns for it.
        /// </summary>
        private void ShowMechInfo(int IntPage, string sSMech_Code, string sSMech_Name, int iSMech_FathID)
        {
            // Repeats the current filters, URL-encoded, on every pager link so the next page shows
            // the same result set.
            string sShortStr = "&SMech_Code=" + Server.UrlEncode(sSMech_Code) + "&SMech_Name=" + Server.UrlEncode(sSMech_Name) + (iSMech_FathID != -1 ? "&SMech_FathID=" + iSMech_FathID.ToString() : "");
            string sWhereStr = " Mech_Status!=99 and Mech_FathID!=0";
            if (sSMech_Code.Length > 0)
                sWhereStr = sWhereStr + " and Mech_Code like '%" + sSMech_Code.Replace("'", "''") + "%'";
            if (sSMech_Name.Length > 0)
                sWhereStr = sWhereStr + " and Mech_Name like '%" + sSMech_Name.Replace("'", "''") + "%'";
            if (iSMech_FathID != -1)
                sWhereStr = sWhereStr + " and ID in(select ID from dbo.f_getChild(" + iSMech_FathID.ToString() + "))";

            System.Text.StringBuilder strb = new System.Text.StringBuilder();

            strb.Append("<table width='100%'  border='0' cellspacing='0' cellpadding='0'><tr>");
            strb.Append("<td height='35' width='50px' background='../Images/List_bg.png' class='tbl_2line_br'><div align='center'><strong>选择</strong></div></td>");
            strb.Append("<td height='35' background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>机构编码</strong></div></td>");
            strb.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>机构名称</strong></div></td>");
            strb.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>负责人</strong></div></td>");
            strb.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>联系电话</strong></div></td>");
            strb.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>机构地址</strong></div></td>");
            strb.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>电子邮箱</strong></div></td>");
            strb.Append("<td background='../Images/List_bg.png' class='tbl_1line_b'><div align='left'>&nbsp;<strong>备注</strong></div></td>");

            DataSet ds = new DataSet();
            int iID = 0;
            // The same where clause feeds both this fetch and the total count below, so the rows
            // and the count always follow the same filters.
            ds = mySub.Page_GetData("Tbl_Mech_Info", "*", "Mech_AddTime", iPage_Contain, IntPage, 0, 1, sWhereStr);
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    iID = int.Parse(ds.Tables[0].Rows[i]["ID"].ToString());
                    // Even rows are white and odd rows blue, and each row restores its own colour
                    // on mouse out.
                    if (i % 2 == 0)
                        strb.Append("<tr bgcolor='#ffffff' onclick='pickrow(this);' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#ffffff'\">");
                    else
                        strb.Append("<tr bgcolor='#dee5fa' onclick='pickrow(this);' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#dee5fa'\">");
                    // Each checkbox's name suffix and value both carry the row ID.
                    strb.Append("<td height='30' class='tbl_2line_br'><div align='center'><input name='User_IDCheck:" + iID.ToString() + "' type='checkbox' value='" + iID + "' onclick='javascript:checkOne(this);'>");
                    strb.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(ds.Tables[0].Rows[i]["Mech_Code"].ToString()) + "</a></div></td>");
                    strb.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(ds.Tables[0].Rows[i]["Mech_Name"].ToString()) + "</div></td>");
                    strb.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(ds.Tables[0].Rows[i]["Mech_Manager"].ToString()) + "</div></td>");
                    strb.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(ds.Tables[0].Rows[i]["Mech_Tel"].ToString()) + "</div></td>");
                    strb.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(ds.Tables[0].Rows[i]["Mech_Address"].ToString()) + "</div></td>");
                    strb.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(ds.Tables[0].Rows[i]["Mech_Mail"].ToString()) + "</div></td>");
                    strb.Append("<td height='30' class='tbl_1line_b'><div align='left'>&nbsp;" + Server.HtmlEncode(ds.Tables[0].Rows[i]["Mech_MarkInfo"].ToString()) + "</div></td>");
                    strb.Append("</tr>");
                }
                DataSet dsPageTotal = new DataSet();
                int iTotal = 0;
                int iPageCount = 0;
                // A second call with the same filter returns a Total column in its first row,
                // which the pager uses as the record count. If no row comes back, iTotal stays 0.
                dsPageTotal = mySub.Page_GetData("Tbl_Mech_Info", "*", "Mech_AddTime", 3, 1, 1, 1, sWhereStr);
                if (dsPageTotal.Tables[0].Rows.Count != 0)
                    iTotal = int.Parse(dsPageTotal.Tables[0].Rows[0]["Total"].ToString());
                // Rounds up. With 10 rows per page, 25 rows gives 25 / 10 + 1 = 3 pages, and 20
                // rows gives exactly 2.
                if (iTotal % iPage_Contain == 0)
                    iPageCount = iTotal / iPage_Contain;
                else
                    iPageCount = iTotal / iPage_Contain + 1;

                strb.Append("<tr>");
                strb.Append("<td height='30' colspan='8' bgcolor='#ffffff'><div align='right'>&nbsp;&nbsp;&nbsp;&nbsp;共" + iTotal + "条记录&nbsp;&nbsp;&nbsp;&nbsp;");
                // There are four pager cases. On page 1 of several, only next and last are links.
                // With a single page, nothing is a link. On the last page, only first and previous
                // are links. Otherwise all four are links.
                if (IntPage == 1 && iPageCount > 1)
                {
                    strb.Append("第" + IntPage + "页/共" + iPageCount + "页&nbsp;&nbsp;首页&nbsp;&nbsp;上一页&nbsp;&nbsp;" + "<a href='?page=" + (IntPage + 1) + sShortStr + "'>下一页</a>&nbsp;&nbsp;" + "<a href='?page=" + iPageCount + sShortStr + "'>尾页</a>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
                }
                else
                {
                    if (iPageCount == 1)
                    {
                        strb.Append("第" + IntPage + "页/共" + iPageCount + "页&nbsp;&nbsp;首页&nbsp;&nbsp;上一页&nbsp;&nbsp;下一页&nbsp;&nbsp;尾页&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
                    }
                    else
                    {
                        if (IntPage == iPageCount && iPageCount != 1)
                        {
                            strb.Append("第" + IntPage + "页/共" + iPageCount + "页&nbsp;&nbsp;<a href='?page=1" + sShortStr + "'>首页</a>&nbsp;&nbsp;" + "<a href='?page=" + (IntPage - 1) + sShortStr + "'>上一页</a>&nbsp;&nbsp;下一页&nbsp;&nbsp;尾页&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
                        }
                        else
                        {
                            strb.Append("第" + IntPage + "页/共" + iPageCount + "页&nbsp;&nbsp;<a href='?page=1" + sShortStr + "'>首页</a>&nbsp;&nbsp;" + "<a href='?page=" + (IntPage - 1) + sShortStr + "'>上一页</a>&nbsp;&nbsp;" + "<a href='?page=" + (IntPage + 1) + sShortStr + "'>下一页</a>&nbsp;&nbsp;" + "<a href='?page=" + iPageCount + sShortStr + "'>尾页</a>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
                        }
                    }
                }
                strb.Append("</div></td></tr></table>");
            }
            else
            {
                // An empty result shows one notice row and leaves out both the record count and
                // the pager.
                strb.Append("<tr>");
                strb.Append("<td height='30' colspan='8' bgcolor='#ffffff'><div align='center'>暂时没有相关记录!</div></td>");
                strb.Append("</tr></table>");
            }
            ShowInfo.Text = strb.ToString();
        }

        /// <summary>
        /// Stores the picked node's caption and ID for the next search. int.Parse followed by
        /// ToString keeps only a valid integer and throws on anything else.
        /// </summary>
        protected void TreeView1_NodeSelected(object sender, ComponentArt.Web.UI.TreeViewNodeEventArgs e)
        {
            SMech_FathName.Text = e.Node.Text;
            SMechFathIDBack.Text = int.Parse(e.Node.Value).ToString();
        }
        /// <summary>
        /// An empty SMechFathIDBack maps to -1, meaning no parent filter. A search always restarts
        /// at page 1 and does not rebuild the tree.
        /// </summary>
        protected void Btn_Search_Click(object sender, System.EventArgs e)
        {
            int iSMech_FathID = 0;
            if (SMechFathIDBack.Text.ToString().Length > 0)
                iSMech_FathID = int.Parse(SMechFathIDBack.Text.ToString());
            else
                iSMech_FathID = -1;
            ShowMechInfo(1, SMech_Code.Text.ToString(), SMech_Name.Text.ToString(), iSMech_FathID);
        }
        protected void Btn_Del_Click(object sender, System.EventArgs e)
        {
            string IDList = string.Empty;
            IDList = Del_IDList.Text.ToString();
            System.Text.StringBuilder sbID = new System.Text.StringBuilder();
            // Only digits and commas are kept, so no other characters from the text box reach the
            // id list.
            foreach (char ch in IDList)
            {
                if ((ch >= '0' && ch <= '9') || ch == ',')
                    sbID.Append(ch);
            }
            IDList = sbID.ToString();
            // Replace makes one left-to-right pass, turning each pair of commas into one.
            IDList = IDList.Replace(",,", ",");
            // Padding both ends with 0 puts a digit beside each outer comma. For example, ,12,5,
            // becomes 0,12,5,0, and an empty box becomes 00.
            IDList = "0" + IDList + "0";
            // Passes Mech_Status=99 with an ID filter built from the cleaned list. The tree and
            // the list both skip status 99, so rows given that status drop out of both.
            mySub.Sub_SysAll_InfoDel("Tbl_Mech_Info", "Mech_Status=99", "ID in(select ID from dbo.f_getIDList(@Value0))", IDList);
            Alert_GoURL("所选项目删除成功!", "Page_Mechanism_List.aspx");
        }
        /// <summary>
        /// Writes an alert and a redirect script, then calls Response.End, which ends the request.
        /// Code after a call to this method never runs, and no page markup follows the script.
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
    }
}
