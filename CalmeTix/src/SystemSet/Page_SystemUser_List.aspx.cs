/*
 * Lists system users with search, paging and status-based deletion. On the first request it builds
 * the organisation tree and the role-group dropdown, then restores the page number and search
 * criteria from the query string written into the pager links and renders that page. ShowUserInfo
 * turns the criteria into a SQL filter, fetches one page and a total count through
 * SubInfo.Page_GetData, and writes the whole table with checkboxes and pager links as HTML into
 * the ShowInfo label. A tree click stores the chosen organisation in text boxes that
 * Btn_Search_Click reads. Btn_Del_Click sends the IDs collected in Del_IDList with the assignment
 * Empl_Status=99, the status every query here filters out.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;         //字符类型
using ObroLix;  //引用类


namespace CalmeTix.SystemSet
{
    /// <summary>
    /// 说明：系统用户管理-选择用户
    /// 时间：2013.04.18
    /// </summary>
    public partial class Page_SystemUser_List : System.Web.UI.Page
    {
        #region 
        SubInfo mySub = new SubInfo();                            //创建SubInfo这个类的对象
        /// <summary>
        /// Rows per page from the Page_Contain app setting; int.Parse throws if it is missing or
        /// not numeric, and it is also the divisor for the page count, so zero would throw
        /// DivideByZeroException.
        /// </summary>
        protected int iPage_Contain = int.Parse(ConfigurationSettings.AppSettings["Page_Contain"]);    //分页 
        #endregion

        #region 页面加载事件:Page_Load
        protected void Page_Load(object sender, EventArgs e)
        {            
            //点击其它表示删除
            Btn_Del.Attributes.Add("OnClick", "return winconfirm()");

            // All loading happens only on the first request; postbacks are handled by the search,
            // delete and tree events.
            if (!this.Page.IsPostBack)
            {
                //构建机构树
                buildTree();

                //绑定所有角色
                BindRGroup();
                
                //返回的页数//当前显示页数
                int intPage = 1;
                //传递回来的查询条件
                string sEmpl_Code = string.Empty;
                string sEmpl_Name = string.Empty;
                // -1 means no filter for either ID: ShowUserInfo then adds no condition and leaves
                // the parameter out of the pager links.
                int iSMech_FathID = -1;
                int iRGroup_ID = -1;
                //接受查询时传递过来的值
                if (Request["Page"] != null && Request["Page"].Length > 0)
                {
                    //显示页数
                    intPage = int.Parse(mySub.GetRightPara(1, "Page"));  
                    //用户账号
                    if (Request["SEmpl_Code"] != null && Request["SEmpl_Code"].Length > 0)
                    {
                        // Criteria are restored only when a Page parameter is present, as in pager
                        // links; the query string lookup ignores case, so the lowercase page=
                        // links match. Text boxes are refilled so a later Search keeps the same
                        // criteria.
                        sEmpl_Code = mySub.GetRightPara(0, "SEmpl_Code");  
                        Empl_Code.Text = sEmpl_Code.ToString(); 
                    }
                    else
                    {
                        Empl_Code.Text = "";
                    }

                    //用户名称
                    if (Request["SEmpl_Name"] != null && Request["SEmpl_Name"].Length > 0)
                    {
                        sEmpl_Name = mySub.GetRightPara(0, "SEmpl_Name");  
                        Empl_Name.Text = sEmpl_Name.ToString(); 
                    }
                    else
                    {
                        Empl_Name.Text = "";
                    }

                    //所属机构ID
                    if (Request["SMech_FathID"] != null && Request["SMech_FathID"].Length > 0)
                    {
                        // Restores both the stored ID and the displayed organisation name, just as
                        // a tree click would.
                        iSMech_FathID = int.Parse(mySub.GetRightPara(1, "SMech_FathID"));  
                        SMechFathIDBack.Text = iSMech_FathID.ToString();
                        SMech_FathName.Text = mySub.Sub_Mech_GetNameByID(iSMech_FathID);
                    }

                    //所属权限组
                    if (Request["RGroup_ID"] != null && Request["RGroup_ID"].Length > 0)
                    {
                        iRGroup_ID = int.Parse(mySub.GetRightPara(1, "RGroup_ID"));
                    }
                    else
                    {
                        iRGroup_ID = -1;
                    }

                    // Selects the matching dropdown item; for -1 that is the placeholder
                    // BindRGroup adds first, so BindRGroup must run before this loop.
                    foreach (ListItem li in RGroup_ID.Items)
                    {
                        if (li.Value == iRGroup_ID.ToString())
                        {
                            li.Selected = true;
                        }
                    }
                }

                //显示信息
                ShowUserInfo(intPage, sEmpl_Code, sEmpl_Name, iSMech_FathID, iRGroup_ID);
            }


        }
        #endregion

        #region 绑定权限组
        /// <summary>
        /// Fills the role-group dropdown with groups whose status is not 99, fetched as page 1 with
        /// a page size of 10000. The "-1" placeholder comes first, so Btn_Search_Click reads -1
        /// when no group is chosen.
        /// </summary>
        private void BindRGroup()
        {
            DataSet dsAll = new DataSet();
            dsAll = mySub.Page_GetData("Tbl_RightGroup_Info", "*", "ID", 10000, 1, 0, 0, " RGroup_Status!=99");

            RGroup_ID.Items.Clear();
            RGroup_ID.Items.Add(new ListItem("=请选择权限组=", "-1"));

            if (dsAll.Tables[0].Rows.Count != 0)
            {
                for (int j = 0; j < dsAll.Tables[0].Rows.Count; j++)
                {
                    RGroup_ID.Items.Add(new ListItem(dsAll.Tables[0].Rows[j]["RGroup_Name"].ToString(), dsAll.Tables[0].Rows[j]["ID"].ToString()));
                }
            }
        }
        #endregion

        #region 显示系统用户信息
        /// <summary>
        /// 说明：显示系统用户信息
        /// 时间：2013.04.18
        /// </summary>
        /// <param name="IntPage">当前显示页数</param>
        /// <param name="sSEmpl_Code">用户账号查询条件</param>
        /// <param name="sSEmpl_Name">用户名称查询条件</param>
        /// <param name="iSMech_FathID">机构ID查询条件</param>
        /// <param name="iRGroup_ID">权限组ID查询条件</param>
        private void ShowUserInfo(int IntPage, string sSEmpl_Code, string sSEmpl_Name, int iSMech_FathID, int iRGroup_ID)
        {                 
            #region 一: 获取参数

            #region 传递给自己的当前页面参数           
            string strpara;   //创建一个字符传递参数时候使用
            // Appended after page=N in every pager link so paging keeps the search; text criteria
            // are URL-encoded and apostrophes become %27. For example code "a b", an empty name
            // and organisation 5 give "&SEmpl_Code=a+b&SEmpl_Name=&SMech_FathID=5".
            strpara = "&SEmpl_Code=" + Server.UrlEncode(sSEmpl_Code).Replace("'", "%27") + "&SEmpl_Name=" + Server.UrlEncode(sSEmpl_Name).Replace("'", "%27") + (iSMech_FathID != -1 ? "&SMech_FathID=" + iSMech_FathID.ToString() : "") + (iRGroup_ID != -1 ? "&RGroup_ID=" + iRGroup_ID.ToString() : "");

            //构建查询条件
            string sWhere = " Empl_Status!=99";      //传递给sql语句的sWhere
            // Text filters are substring LIKE matches with single quotes doubled, so O'Neil
            // becomes like '%O''Neil%'.
            if (sSEmpl_Code.Length > 0) sWhere = sWhere + " and Empl_Code like '%" + sSEmpl_Code.Replace("'", "''") + "%'";
            if (sSEmpl_Name.Length > 0) sWhere = sWhere + " and Empl_Name like '%" + sSEmpl_Name.Replace("'", "''") + "%'";
            // Matches users in the chosen organisation itself or in any ID that dbo.f_getChild
            // returns for it.
            if (iSMech_FathID != -1) sWhere = sWhere + " and (Empl_MethID=" + iSMech_FathID.ToString() + " or Empl_MethID in(select ID from dbo.f_getChild(" + iSMech_FathID.ToString() + ")))"; 
            if (iRGroup_ID != -1) sWhere = sWhere + " and Empl_RGroupID=" + iRGroup_ID.ToString(); 

            #endregion
            #endregion

            #region 二:数据选择


            #region 拼接字符串

            StringBuilder ReStr = new StringBuilder();

            // The header has six columns, which the colspan='6' of the pager and empty-message
            // rows must match.
            ReStr.Append("<table width='100%'  border='0' cellspacing='0' cellpadding='0'><tr>");

            ReStr.Append("<td height='35' width='50px' background='../Images/List_bg.png' class='tbl_2line_br'><div align='center'><strong>选择</strong></div></td>");
            ReStr.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>登录账号</strong></div></td>"); 
            ReStr.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>用户姓名</strong></div></td>"); 
            ReStr.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>用户职位</strong></div></td>");
            ReStr.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>所在机构</strong></div></td>"); 
            ReStr.Append("<td background='../Images/List_bg.png' class='tbl_1line_b'><div align='left'>&nbsp;<strong>所在权限组</strong></div></td>");

            #region 获取数据
            DataSet dsPage = new DataSet();                  //查询出的系统用户基本信息
            int iUser_ID;                                         //记录ID

            // Page IntPage of iPage_Contain rows, ordered by Empl_AddTime, under the filter built
            // above.
            dsPage = mySub.Page_GetData("Tbl_SysUser_Info", "*", "Empl_AddTime", iPage_Contain, IntPage, 0, 1, sWhere);

            //循环仼何并输出内容
            if (dsPage.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsPage.Tables[0].Rows.Count; i++)
                {
                    //数据项的ID值
                    iUser_ID = int.Parse(dsPage.Tables[0].Rows[i]["ID"].ToString());

                    //判断决定是否换色
                    if (i % 2 == 0)
                        ReStr.Append("<tr bgcolor='#ffffff' onclick='pickrow(this);' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#ffffff'\">");
                    else
                        ReStr.Append("<tr bgcolor='#dee5fa' onclick='pickrow(this);' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#dee5fa'\">");

                    // Rows alternate white for even i and blue for odd i; each checkbox's value is
                    // the record ID.
                    ReStr.Append("<td height='30' class='tbl_2line_br'><div align='center'><input name='User_IDCheck:" + iUser_ID.ToString() + "' type='checkbox' value='" + iUser_ID + "' onclick='javascript:checkOne(this);'>");

                    //输出用户基本信息
                    ReStr.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(dsPage.Tables[0].Rows[i]["Empl_Code"].ToString()) + "</a></div></td>");
                    ReStr.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(dsPage.Tables[0].Rows[i]["Empl_Name"].ToString()) + "</div></td>");
                    ReStr.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(dsPage.Tables[0].Rows[i]["Empl_Position"].ToString()) + "</div></td>");
                    // Organisation and group names are looked up per row with one SubInfo call
                    // each, so a page of N rows makes 2N extra calls, and int.Parse throws if a
                    // stored ID is not numeric.
                    ReStr.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(mySub.Sub_Mech_GetNameByID(int.Parse(dsPage.Tables[0].Rows[i]["Empl_MethID"].ToString())).ToString()) + "</div></td>");
                    ReStr.Append("<td height='30' class='tbl_1line_b'><div align='left'>&nbsp;" + Server.HtmlEncode(mySub.Sub_RGroup_GetNameByID(int.Parse(dsPage.Tables[0].Rows[i]["Empl_RGroupID"].ToString())).ToString()) + "</div></td>");
                    
                    ReStr.Append("</tr>");
                }

                #region 分页相关
                DataSet dsPageCount = new DataSet();                  //查询出的系统用户基本信息的计数
                int iTotal = 0;                                     //总记录数
                int iPageCount = 0;                                     //总页数      确认总页数有多少页

                //注意：: 在总记录是页面容量的整数倍的时候，分页小于应该有的分页几页
                dsPageCount = mySub.Page_GetData("Tbl_SysUser_Info", "*", "Empl_AddTime", 3, 1, 1, 1, sWhere);
                // The count query returns a Total column in its first row; if it returns no rows,
                // iTotal stays 0.
                if (dsPageCount.Tables[0].Rows.Count != 0) iTotal = int.Parse(dsPageCount.Tables[0].Rows[0]["Total"].ToString());
                // Rounds up: 25 records at 10 per page gives 25/10=2 with remainder 5, so 3 pages,
                // while 20 records give exactly 2.
                if (iTotal % iPage_Contain == 0) iPageCount = iTotal / iPage_Contain; else iPageCount = iTotal / iPage_Contain + 1;
                #endregion

                #region 翻页按钮 首页 上一页 下一页 尾页
                ReStr.Append("<tr>");
                ReStr.Append("<td height='30' colspan='6' bgcolor='#ffffff'><div align='right'>&nbsp;&nbsp;&nbsp;&nbsp;共" + iTotal + "条记录&nbsp;&nbsp;&nbsp;&nbsp;");

                // Four cases: page 1 of several links only next and last; a single page links
                // nothing; the last of several links only first and previous; any other page links
                // all four. For page 2 of 3 the links go to pages 1, 1, 3 and 3.
                if (IntPage == 1 && iPageCount > 1)
                    ReStr.Append("第" + IntPage + "页/共" + iPageCount + "页&nbsp;&nbsp;首页&nbsp;&nbsp;上一页&nbsp;&nbsp;<a href='?page=" + (IntPage + 1) + strpara + "'>下一页</a>&nbsp;&nbsp;<a href='?page=" + iPageCount + strpara + "'>尾页</a>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
                else if (iPageCount == 1)
                    ReStr.Append("第" + IntPage + "页/共" + iPageCount + "页&nbsp;&nbsp;首页&nbsp;&nbsp;上一页&nbsp;&nbsp;下一页&nbsp;&nbsp;尾页&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
                else if (IntPage == iPageCount && iPageCount != 1)
                    ReStr.Append("第" + IntPage + "页/共" + iPageCount + "页&nbsp;&nbsp;<a href='?page=1" + strpara + "'>首页</a>&nbsp;&nbsp;<a href='?page=" + (IntPage - 1).ToString() + strpara + "'>上一页</a>&nbsp;&nbsp;下一页&nbsp;&nbsp;尾页&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
                else
                    ReStr.Append("第" + IntPage + "页/共" + iPageCount + "页&nbsp;&nbsp;<a href='?page=1" + strpara + "'>首页</a>&nbsp;&nbsp;<a href='?page=" + (IntPage - 1).ToString() + strpara + "'>上一页</a>&nbsp;&nbsp;<a href='?page=" + (IntPage + 1).ToString() + strpara + "'>下一页</a>&nbsp;&nbsp;<a href='?page=" + iPageCount + strpara + "'>尾页</a>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");

                ReStr.Append("</div></td></tr></table>");
                #endregion
            }
            else
            {
                // No rows: a single message row spanning the six columns, with no pager.
                ReStr.Append("<tr>");
                ReStr.Append("<td height='30' colspan='6' bgcolor='#ffffff'><div align='center'>暂时没有符合条件的记录!</div></td>");
                ReStr.Append("</tr></table>");
            }



            #endregion
            #endregion

            // The label receives the whole table as markup in one assignment.
            ShowInfo.Text = ReStr.ToString();                     //显示HTML信息

            #endregion
        }
        #endregion


        #region 机构树相关（构建树，转换成可用的树型）

        //构建机构树
        private void buildTree()
        {
          //从数据表中获取机构树列表
            DataSet TreeDataSet = new DataSet();
            // Loads up to 1000 organisations whose status is not 99 into one table. The relation
            // links ID to Mech_FathID so GetChildRows can find children. The false argument
            // creates no constraints, so a row whose parent is absent is accepted but never
            // reached from a root.
            TreeDataSet=mySub.Page_GetData("Tbl_Mech_Info", "*", "ID", 1000, 1, 0, 0, " Mech_Status!=99");
            
            //加入一个数据关系
            TreeDataSet.Relations.Add("SortRelation", TreeDataSet.Tables[0].Columns["ID"], TreeDataSet.Tables[0].Columns["Mech_FathID"], false);

            //将数据加载到树（TreeView）控件
            foreach (DataRow parentRow in TreeDataSet.Tables[0].Rows)
            {
                // Roots are rows whose Mech_FathID is 0; each node shows "[code]name" and carries
                // the ID as its value.
                if (int.Parse(parentRow["Mech_FathID"].ToString()) == 0)
                {
                    ComponentArt.Web.UI.TreeViewNode node = CreateNode("["+parentRow["Mech_Code"].ToString()+"]" +parentRow["Mech_Name"].ToString(), parentRow["ID"].ToString(),true);
                    TreeView1.Nodes.Add(node);
                    PopulateSubTree(parentRow, node);
                }
            }
        }

        //创建节点
        private ComponentArt.Web.UI.TreeViewNode CreateNode(string text, string nodevalue, bool expanded)
        {
            ComponentArt.Web.UI.TreeViewNode node = new ComponentArt.Web.UI.TreeViewNode();
            node.Text = text;
            node.Value = nodevalue;
            node.Expanded = expanded;
            return node;
        }

        //添加子节点
        private void PopulateSubTree(DataRow dbRow, ComponentArt.Web.UI.TreeViewNode node)
        {
            // Adds children depth-first through the relation; the parent links must form a tree,
            // because a cycle would recurse without end.
            foreach (DataRow childRow in dbRow.GetChildRows("SortRelation"))
            {
                ComponentArt.Web.UI.TreeViewNode childNode = CreateNode("[" + childRow["Mech_Code"].ToString() + "]" + childRow["Mech_Name"].ToString(), childRow["ID"].ToString(), true);
                node.Nodes.Add(childNode);
                PopulateSubTree(childRow, childNode);
            }
        }


        //点击子节点//调用继承此事件
        protected void TreeView1_NodeSelected(object sender, ComponentArt.Web.UI.TreeViewNodeEventArgs e)
        {
            // Keeps the node label for display and the ID in SMechFathIDBack; parsing the value
            // means a non-numeric value throws here.
            SMech_FathName.Text = e.Node.Text;
            SMechFathIDBack.Text = int.Parse(e.Node.Value).ToString();
        }

        #endregion



        #region 查询
        /// <summary>
        /// Always shows page 1 of the new search. An empty SMechFathIDBack means no organisation
        /// filter (-1), and the dropdown placeholder gives -1 for the group.
        /// </summary>
        protected void Btn_Search_Click(object sender, EventArgs e)
        {
            //如果没有点击树节点
            int intSMech_FathID=0;
            if (SMechFathIDBack.Text.ToString().Length > 0)
                intSMech_FathID = int.Parse(SMechFathIDBack.Text.ToString());
            else
                intSMech_FathID =-1;

            //调用显示函数
            ShowUserInfo(1, Empl_Code.Text.ToString(), Empl_Name.Text.ToString(), intSMech_FathID, int.Parse(RGroup_ID.SelectedItem.Value.ToString()));
        }
        #endregion

        #region 删除系统用户
        protected void Btn_Del_Click(object sender, EventArgs e)
        {
            //将所有ID保存
            string IDs = string.Empty;
            IDs = Del_IDList.Text.ToString(); //ID1,,ID2,,ID3,
            // Everything except digits and commas is dropped before the list reaches the database
            // call.
            IDs = new string(IDs.Where(ch => char.IsDigit(ch) || ch == ',').ToArray()); //只保留数字和逗号
            IDs = IDs.Replace(",,", ",");     //ID1,ID2,ID3,
            // For example "12,,7,," becomes "12,7," after the replace and then "012,7,0"; an empty
            // list becomes "00".
            IDs = "0" + IDs + "0";            //0,ID1,ID2,ID3,0,

            //调用删除函数
            mySub.Sub_SysAll_InfoDel("Tbl_SysUser_Info", "Empl_Status=99", "ID in(select ID from dbo.f_getIDList(@Value0))", IDs);//机构树删除
            //跳到成功页面
            Alert_GoURL("所选项目删除成功!", "Page_SystemUser_List.aspx");
        }
        #endregion

        #region 对话框

        //成功后跳转
        private void Alert_GoURL(string alermStr, string goUrl)
        {
            // Writes an alert followed by navigation to goUrl, then Response.End stops the page so
            // the list is not rendered on this response.
            Response.Write("<script language=\"JavaScript\">\r\n");
            Response.Write("<!--\r\n");
            Response.Write("//\r\n");
            Response.Write("alert (\"" + alermStr + "\");\r\n");
            Response.Write("window.location.href=\"" + goUrl + "\";\r\n");
            Response.Write("//-->\r\n");
            Response.Write("</script>\r\n");
            Response.End();
        }
        #endregion


    }
}
