/*
 * Confirms and then deletes one folder record of the signed-in employee. On first load, the
 * Mech_ID request value is read through mySub.GetRightPara and kept in the MechIDBack text box, so
 * the ID comes back with the form on postback. The matching folder row is then drawn as an HTML
 * table into ShowInfo, and the delete button is hidden when no row matches. Delete hands the kept
 * ID and the employee code to mySub.Sub_File_InfoDel, then alerts and moves to
 * Page_FileFolder_Add.aspx, while cancel goes back there with the same ID. sEmpl_Code is set in
 * Page_Load on every request, before either click handler reads it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace CalmeTix.FileManage
{
    public class Page_FileFolder_Del : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label ShowInfo;
        protected System.Web.UI.WebControls.TextBox MechIDBack;
        protected System.Web.UI.WebControls.Button Btn_Del;
        protected System.Web.UI.WebControls.Button Btn_Cancel;

        private ObroLix.SubInfo mySub = new ObroLix.SubInfo();
        private string sEmpl_Code = string.Empty;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Returning the result of winconfirm() from onclick means the button posts back only
            // when that function returns true.
            Btn_Del.Attributes.Add("OnClick", "return winconfirm()");
            // The employee code is the login name up to its first underscore: "E001_abc" gives
            // "E001", and a name without an underscore is used whole.
            sEmpl_Code = User.Identity.Name.ToString().Split('_')[0];
            Int32 IntFile_ID = 0;
            if (!this.Page.IsPostBack)
            {
                if (Request["Mech_ID"] != null && Request["Mech_ID"].Length > 0)
                {
                    // The check above only tests the raw request value. The number is parsed from
                    // what GetRightPara returns, and Int32.Parse throws if that is not an integer.
                    IntFile_ID = Int32.Parse(mySub.GetRightPara(1, "Mech_ID"));
                    MechIDBack.Text = IntFile_ID.ToString();
                    ShowFolderInfo(IntFile_ID);
                }
                else
                {
                    Alert_GoURL("参数传输有误，请返回!", "Page_FileFolder_Add.aspx");
                }
            }
        }

        /// <summary>
        /// Writes a script that shows the message and then loads goUrl. Response.End stops the page
        /// there, so no code after a call runs and nothing else is rendered. The message goes into
        /// a JavaScript string literal as it stands, so it must not contain double quotes or line
        /// breaks.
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

        private void ShowFolderInfo(Int32 File_ID)
        {
            System.Text.StringBuilder stbFileInfo = new System.Text.StringBuilder();
            stbFileInfo.Append("<table width='100%'  border='0' cellspacing='0' cellpadding='0'><tr>");
            stbFileInfo.Append("<td height='35' background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>文件夹名称</strong></div></td>");
            stbFileInfo.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>上级文件夹</strong></div></td>");
            stbFileInfo.Append("<td background='../Images/List_bg.png' class='tbl_1line_b'><div align='left'>&nbsp;<strong>创建时间</strong></div></td></tr>");

            // Asks for at most one Tbl_File_Info row with this ID, File_Type 0 and File_Status
            // other than 99, and owned by the current employee. Quotes in the employee code are
            // doubled to fit the SQL string literal.
            DataSet dstFile = mySub.Page_GetData("Tbl_File_Info", "*", "ID", 1, 1, 0, 1,
                " File_Status!=99 and File_Type=0 and ID=" + File_ID.ToString() + " and Empl_Code='" + sEmpl_Code.Replace("'", "''") + "'");
            if (dstFile.Tables[0].Rows.Count > 0)
            {
                DataRow rowFolder = dstFile.Tables[0].Rows[0];
                stbFileInfo.Append("<tr bgcolor='#dee5fa'>");
                stbFileInfo.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + HttpUtility.HtmlEncode(rowFolder["File_SaveName"].ToString()) + "</div></td>");
                // The parent folder's name is looked up from Fath_ID, and int.Parse throws if that
                // column is empty.
                stbFileInfo.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + HttpUtility.HtmlEncode(mySub.Sub_File_GetSaveNameByID(int.Parse(rowFolder["Fath_ID"].ToString()), 0)) + "</div></td>");
                stbFileInfo.Append("<td height='30' class='tbl_1line_b'><div align='left'>&nbsp;" + rowFolder["File_AddTime"].ToString() + "</div></td>");
                stbFileInfo.Append("</tr></table>");
            }
            else
            {
                stbFileInfo.Append("<tr>");
                stbFileInfo.Append("<td height='30' colspan='3' bgcolor='#ffffff'><div align='center'>暂时没有相关记录!</div></td>");
                stbFileInfo.Append("</tr></table>");
                // With no matching row there is nothing to delete, so the button is removed from
                // the page.
                Btn_Del.Visible = false;
            }

            ShowInfo.Text = stbFileInfo.ToString();
        }

        protected void Btn_Cancel_Click(object sender, EventArgs e)
        {
            Response.Redirect("Page_FileFolder_Add.aspx?Mech_ID=" + MechIDBack.Text.ToString());
        }

        protected void Btn_Del_Click(object sender, EventArgs e)
        {
            // The ID comes from the posted MechIDBack text, so Int32.Parse throws if it is empty.
            // Passing the employee code along with the ID ties the call to the current user.
            mySub.Sub_File_InfoDel(Int32.Parse(MechIDBack.Text.ToString()), sEmpl_Code);
            Alert_GoURL("文件夹删除成功!", "Page_FileFolder_Add.aspx");
        }
    }
}
