/*
 * Moves a set of the signed-in user's files and folders under a folder picked from a tree. On
 * first load Page_Load reads the selected IDs from the File_List parameter, ShowFileInfo renders
 * them into Lbl_FileShow and buildTree fills TreeView1 with the user's other folders. The ID list,
 * employee code and chosen target travel between requests in the page's TextBox controls. Picking
 * a node stores the target ID in MechFathIDBack, and Btn_Add_Click sends the list, the target and
 * a flag from the radio buttons to Sub_File_MoveManage before showing an alert and redirecting.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Web.SessionState;
using System.IO;
using System.Web.Caching;



using ComponentArt.Web.UI;

namespace CalmeTix.FileManage
{
    public class Page_File_Move : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.TextBox Empl_Code;
        protected System.Web.UI.WebControls.TextBox File_ListString;
        protected System.Web.UI.WebControls.TextBox FathIDBack;
        protected System.Web.UI.WebControls.Label Lbl_FileShow;
        protected System.Web.UI.WebControls.TextBox Mech_FathID;
        protected ComponentArt.Web.UI.TreeView TreeView1;
        protected System.Web.UI.WebControls.TextBox MechFathIDBack;
        protected System.Web.UI.WebControls.TextBox MechIDBack;
        protected System.Web.UI.WebControls.TextBox EditOK;
        protected System.Web.UI.WebControls.RadioButton RadioButton1;
        protected System.Web.UI.WebControls.RadioButton RadioButton2;
        protected System.Web.UI.WebControls.Button Btn_Add;
        protected System.Web.UI.WebControls.Button Btn_Cancel;

        /// <summary>
        /// Helper whose Page_GetData calls return a DataSet read through Tables[0], and which also
        /// carries out the move itself.
        /// </summary>
        ObroLix.SubInfo mySub = new ObroLix.SubInfo();
        private string sEmpl_Code = string.Empty;
        /// <summary>
        /// Set by ShowFileInfo to the Fath_ID of the last row it lists, so it stays 0 when no rows
        /// come back; Page_Load then copies it into FathIDBack.
        /// </summary>
        protected int iFath_ID = 0; 
        protected void Page_Load(object sender, System.EventArgs e)
        {

            // The result of the client-side checkform() decides whether the button posts back; a
            // false result cancels the move before the server sees it.
            Btn_Add.Attributes.Add("OnClick", "return checkform()");

            if (!IsPostBack)
            {
                //首次打开时缺省选中移动
                RadioButton1.Checked = true;
                
                string username = User.Identity.Name.ToString();
                // The login name is split on '_' and its first part is taken as the employee code,
                // which buildTree later uses to limit the tree to this user's folders.
                string[] theName = username.Split('_');
                sEmpl_Code = theName[0].ToString();
                Empl_Code.Text = sEmpl_Code.ToString();


                String sIDList = string.Empty;
                String sFileList = string.Empty;

                // Without at least one digit in File_List there is nothing to move, so the tree is
                // not built and the button is disabled instead.
                if (Request["File_List"] != null && System.Text.RegularExpressions.Regex.IsMatch(Request["File_List"], "[0-9]"))
                {
                  sIDList = mySub.GetRightPara(0, "File_List");
                  // Only digits and commas survive. sFileList keeps this form for buildTree, while
                  // the copy for ShowFileInfo has doubled commas collapsed and a 0 added at each
                  // end, so ',12,,7,' becomes ',12,7,' and then '0,12,7,0', a list the IN clause
                  // can read.
                  sIDList = System.Text.RegularExpressions.Regex.Replace(sIDList, "[^0-9,]", "");
                  sFileList = sIDList;
                  sIDList = sIDList.Replace(",,", ",");
                  sIDList = "0" + sIDList + "0";
            
                  // ShowFileInfo must run before FathIDBack is filled, because it is what sets
                  // iFath_ID.
                  ShowFileInfo(sIDList);
                  File_ListString.Text = sFileList;
                  FathIDBack.Text = iFath_ID.ToString();
                  //添加函数
                  buildTree();
                }
                else 
                {
                    this.Btn_Add.Enabled = false;
                }

            }
        }

        /// <summary>
        /// Builds an HTML table with one row per selected item, showing its HTML-encoded real name
        /// and a folder or file icon, and places it in Lbl_FileShow; with no matching rows only the
        /// header and a blank closing row appear.
        /// </summary>
        private void ShowFileInfo(string sFile_List)
        {
            System.Text.StringBuilder strHtml = new System.Text.StringBuilder();
            strHtml.Append("<table width='100%'  border='0' cellspacing='0' cellpadding='0'><tr>");
            strHtml.Append("<td height='35' background='../Images/List_bg.png' class='tbl_2line_br'><div align='center'><strong>文件名</strong></div></td>");
            strHtml.Append("<td background='../Images/List_bg.png' class='tbl_1line_b'><div align='left'>&nbsp;<strong>类型</strong></div></td></tr>");
            System.Data.DataSet myds = new System.Data.DataSet();
            myds = mySub.Page_GetData(
            "Tbl_File_Info", "*", "File_Type,ID", 11, 1, 0, 1,
            " ID in(" + sFile_List + ")");
            if (myds.Tables[0].Rows.Count != 0)
            {
                int i_File_Type = 0;
                string str_File_Type = "文件夹";

                //形成本地信息
                for (int i = 0; i < myds.Tables[0].Rows.Count; i++)
                {
                   i_File_Type = int.Parse(myds.Tables[0].Rows[i]["File_Type"].ToString());
                   iFath_ID = int.Parse(myds.Tables[0].Rows[i]["Fath_ID"].ToString());

                   if (i_File_Type == 0)
                   {
                      //文件夹
                      str_File_Type = "<img src='../Images/FileFlode.png' border='0'>";
                   }
                   else
                   {
                      //文件
                      str_File_Type = "<img src='../Images/File.png' border='0'>";
                   }

                   // Even rows are white and odd rows light blue, and each row restores its own
                   // colour when the hover highlight ends.
                   if (i % 2 == 0)
                        strHtml.Append("<tr bgcolor='#ffffff'style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#ffffff'\">");
                   else
                        strHtml.Append("<tr bgcolor='#dee5fa'style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#dee5fa'\">");
                   strHtml.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(myds.Tables[0].Rows[i]["File_RealName"].ToString()) + "</div></td>");
                   strHtml.Append("<td height='30' class='tbl_1line_b'><div align='left'>&nbsp;" + str_File_Type.ToString() + "</div></td>");
                   strHtml.Append("</tr>");
                }

            }

            strHtml.Append("<tr><td>&nbsp;</td></tr></table>");
            Lbl_FileShow.Text = strHtml.ToString();
        }

        #region  PublicFunction
        //构建Tree
        private void buildTree()
        { 
    
            //连接数据库
            string sIDList = string.Empty;
            // Reads the stripped list saved by Page_Load, collapses doubled commas and drops the
            // first and last character, so ',12,7,' becomes '12,7'; the trimmed list is written
            // back, so Btn_Add_Click posts it without the outer commas.
            sIDList = File_ListString.Text.ToString();
            sIDList = sIDList.Replace(",,", ",");
            sIDList = sIDList.Substring(1, sIDList.Length - 2);
            File_ListString.Text = sIDList.ToString();

            System.Data.DataSet myds = new System.Data.DataSet();
            // Only folders (File_Type 0) owned by this employee and not at status 99 are loaded.
            // The selected items and anything directly under them are left out, so a folder cannot
            // be picked as a target inside itself.
            myds = mySub.Page_GetData("Tbl_File_Info", "*", "ID", 1000, 1, 0, 0, " ID not in(" + sIDList.ToString() + ") and File_Status!=99 and File_Type=0 and Empl_Code='" + Empl_Code.Text.ToString().Replace("'", "''") + "' and Fath_ID not in(" + sIDList.ToString() + ")");
            //设置关联
            myds.Relations.Add("SortRelation", myds.Tables[0].Columns["ID"], myds.Tables[0].Columns["Fath_ID"], false);
            // The relation links each row to the rows whose Fath_ID equals its ID and is created
            // without constraints, so rows whose parent was filtered out are allowed; since only
            // Fath_ID 0 rows start a branch, such rows never reach the tree.
            foreach (DataRow row in myds.Tables[0].Rows)
            {
                //创建一个节点
                if (int.Parse(row["Fath_ID"].ToString()) == 0)
                {
                    // Top-level folders start expanded, while the nodes PopulateSubTree adds start
                    // collapsed.
                    TreeViewNode node = CreateNode(row["File_SaveName"].ToString(), row["ID"].ToString(), true);
                    TreeView1.Nodes.Add(node);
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
        /// Walks the relation depth first, adding a node for every child row and recursing into it,
        /// so the tree's depth follows the stored parent links.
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
                TreeViewNode childNode = CreateNode(childRow["File_SaveName"].ToString(), childRow["ID"].ToString(), false);
                //新创建的节点即为父节点
                node.Nodes.Add(childNode);
                //递归调用
                PopulateSubTree(childRow, childNode);
            }
        }

        #endregion
        protected void Btn_Add_Click(object sender, System.EventArgs e)
        {
            // RadioButton1, checked by default on first load, sends flag 1; any other choice sends
            // 2.
            int iMoveFlag = 1;
            if (RadioButton1.Checked)
                iMoveFlag = 1;
            else
                iMoveFlag = 2;

            // The posted list is stripped to digits and commas again before use. int.Parse on
            // MechFathIDBack needs a node to have been chosen so that the box holds a number.
            string sFileList = System.Text.RegularExpressions.Regex.Replace(File_ListString.Text.ToString(), "[^0-9,]", "");
            mySub.Sub_File_MoveManage(sFileList, int.Parse(MechFathIDBack.Text.ToString()), iMoveFlag);


            Alert_GoURL("文件移动操作成功!", "Page_FileOpera_OK.aspx");

        }

        protected void Btn_Cancel_Click(object sender, System.EventArgs e)
        {

        }
        /// <summary>
        /// Writes a script that shows the message and then navigates to goUrl, and ends the
        /// response so nothing after the call runs or renders.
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

        /// <summary>
        /// Shows the chosen folder's name and stores its ID as the move target; int.Parse makes a
        /// non-numeric node value fail here rather than at the move.
        /// </summary>
        protected void TreeView1_NodeSelected(object sender, TreeViewNodeEventArgs e)
        {
            Mech_FathID.Text = e.Node.Text;
            MechFathIDBack.Text = int.Parse(e.Node.Value).ToString();
        }
    }
}
