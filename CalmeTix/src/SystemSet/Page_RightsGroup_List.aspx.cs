/*
 * Lists rights groups from Tbl_RightGroup_Info in a paged HTML table, each row showing the group
 * name and its members' names. Page_Load reads only a page number from the query string and calls
 * ShowRGroupInfo on the first request. Btn_Del_Click cleans the checked ids, passes them to
 * Sub_SysAll_InfoDel with RGroup_Status=99, and redirects back with an alert.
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
    public class Page_RightsGroup_List : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Button Btn_Del;
        protected System.Web.UI.WebControls.Button Btn_Back;
        protected System.Web.UI.WebControls.TextBox Del_IDList;
        protected System.Web.UI.WebControls.Label ShowInfo;

        private ObroLix.SubInfo mySub = new ObroLix.SubInfo();
        /// <summary>
        /// Rows per page from the Page_Contain app setting. ShowRGroupInfo divides by it to get the
        /// page count.
        /// </summary>
        protected int iPage_Contain = int.Parse(ConfigurationSettings.AppSettings["Page_Contain"]);
        
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Btn_Del posts back only when the client winconfirm script returns true.
            Btn_Del.Attributes.Add("OnClick", "return winconfirm()");
            if (!this.Page.IsPostBack)
            {
                int iPage = 1;

                if (Request["Page"] != null && Request["Page"].Length > 0)
                {
                    iPage = int.Parse(mySub.GetRightPara(1, "Page"));
                }

                ShowRGroupInfo(iPage);
            }
        }
        private void ShowRGroupInfo(int IntPage)
        {
            string sShortStr = string.Empty;
            // Hides groups with status 99, the status Btn_Del_Click passes for deletion. This page
            // has no search filters, so sShortStr stays empty and pager links carry only the page
            // number.
            string sWhereStr = " RGroup_Status!=99";

            System.Text.StringBuilder strb = new System.Text.StringBuilder();

            strb.Append("<table width='100%'  border='0' cellspacing='0' cellpadding='0'><tr>");
            strb.Append("<td height='35' width='50px' background='../Images/List_bg.png' class='tbl_2line_br'><div align='center'><strong>选择</strong></div></td>");
            strb.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>权限组名称</strong></div></td>");
            strb.Append("<td background='../Images/List_bg.png' class='tbl_1line_b'><div align='left'>&nbsp;<strong>用户列表</strong></div></td>");

            DataSet ds = new DataSet();
            int iID = 0;
            ds = mySub.Page_GetData("Tbl_RightGroup_Info", "*", "ID", iPage_Contain, IntPage, 0, 1, sWhereStr);
            if (ds.Tables[0].Rows.Count > 0)
            {
                string strID = string.Empty;
                string sEmplNameList = string.Empty;
                string[] arrEmplID;

                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    iID = int.Parse(ds.Tables[0].Rows[i]["ID"].ToString());

                    // A lone comma in RGroup_EmplIDList means the group has no users.
                    strID = ds.Tables[0].Rows[i]["RGroup_EmplIDList"].ToString();
                    if (strID == ",")
                    {
                        sEmplNameList = "暂无分配用户";
                    }
                    else
                    {
                        sEmplNameList = "";
                        // The list is wrapped in commas, so Split gives an empty first and last
                        // item, which the loop skips. For example, ,3,7, splits into empty, 3, 7,
                        // empty and looks up the names of 3 and 7, leaving a trailing comma after
                        // the last name. An empty string splits into one item and gives an empty
                        // name list.
                        arrEmplID = strID.Split(',');
                        for (int j = 1; j < arrEmplID.Length - 1; j++)
                        {
                            // Each name is HTML-encoded here because sEmplNameList is written into
                            // the cell without further encoding.
                            sEmplNameList = sEmplNameList + Server.HtmlEncode(mySub.Sub_Manager_GetNameByID(int.Parse(arrEmplID[j].ToString()))) + ",";
                        }
                    }

                    if (i % 2 == 0)
                        strb.Append("<tr bgcolor='#ffffff' onclick='pickrow(this);' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#ffffff'\">");
                    else
                        strb.Append("<tr bgcolor='#dee5fa' onclick='pickrow(this);' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#dee5fa'\">");
                    strb.Append("<td height='30' width='50px' class='tbl_2line_br'><div align='center'><input name='User_IDCheck:" + iID.ToString() + "' type='checkbox' value='" + iID + "' onclick='javascript:checkOne(this);'>");
                    strb.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(ds.Tables[0].Rows[i]["RGroup_Name"].ToString()) + "</a></div></td>");
                    strb.Append("<td height='30' class='tbl_1line_b'><div align='left'>&nbsp;" + sEmplNameList + "</div></td>");
                    strb.Append("</tr>");
                }

                DataSet dsPageTotal = new DataSet();
                int iTotal = 0;
                int iPageCount = 0;
                // A second call with the same filter returns a Total column in its first row,
                // which the pager uses. If no row comes back, the count stays 0.
                dsPageTotal = mySub.Page_GetData("Tbl_RightGroup_Info", "*", "ID", 3, 1, 1, 1, sWhereStr);
                if (dsPageTotal.Tables[0].Rows.Count != 0)
                    iTotal = int.Parse(dsPageTotal.Tables[0].Rows[0]["Total"].ToString());
                // Rounds up. With 10 per page, 25 groups gives 3 pages and 20 gives 2.
                if (iTotal % iPage_Contain == 0)
                    iPageCount = iTotal / iPage_Contain;
                else
                    iPageCount = iTotal / iPage_Contain + 1;

                strb.Append("<tr>");
                strb.Append("<td height='30' colspan='3' bgcolor='#ffffff'><div align='right'>&nbsp;&nbsp;&nbsp;&nbsp;共" + iTotal + "条记录&nbsp;&nbsp;&nbsp;&nbsp;");
                // On page 1 of several, only next and last are links. With a single page, none
                // are. On the last page, only first and previous are. Otherwise all four are
                // links.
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
                // An empty result shows one notice row and no pager.
                strb.Append("<tr>");
                strb.Append("<td height='30' colspan='3' bgcolor='#ffffff'><div align='center'>暂时没有相关记录!</div></td>");
                strb.Append("</tr></table>");
            }
            ShowInfo.Text = strb.ToString();
        }
        protected void Btn_Del_Click(object sender, System.EventArgs e)
        {
            string IDList = string.Empty;
            IDList = Del_IDList.Text.ToString();
            System.Text.StringBuilder sbID = new System.Text.StringBuilder();
            // Only digits and commas are kept from the text box.
            foreach (char ch in IDList)
            {
                if ((ch >= '0' && ch <= '9') || ch == ',')
                    sbID.Append(ch);
            }
            IDList = sbID.ToString();
            IDList = IDList.Replace(",,", ",");
            // Padding both ends with 0 puts a digit beside each outer comma. For example, ,4,9,
            // becomes 0,4,9,0, and an empty box becomes 00.
            IDList = "0" + IDList + "0";
            // The listing skips RGroup_Status 99, so groups passed here drop out of the table on
            // the next load.
            mySub.Sub_SysAll_InfoDel("Tbl_RightGroup_Info", "RGroup_Status=99", "ID in(select ID from dbo.f_getIDList(@Value0))", IDList);
            Alert_GoURL("所选项目删除成功!", "Page_RightsGroup_List.aspx");
        }
        /// <summary>
        /// Response.End stops the request after the script, so nothing after the call runs.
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
