/*
 * Lets a signed-in employee upload a file into a folder record, and stores it on disk under the
 * employee's code and the upload day. The first GET works out the target folder id from the
 * Mech_ID query value, or else from the employee's root folder. It keeps that id and the employee
 * code in two text boxes so the upload postback can read them back. Upload_Click checks the code
 * as a single folder name and moves the upload under a generated name. It then records size,
 * relative path and original name through SubInfo and sends the browser back to this page.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

using Brettle.Web.NeatUpload;


namespace CalmeTix.FileManage
{
    public class Page_File_Add : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.TextBox MechIDBack;
        protected System.Web.UI.WebControls.TextBox Empl_Code;
        protected Brettle.Web.NeatUpload.InputFile AttachFile;
        protected System.Web.UI.WebControls.Button Upload;
        protected Brettle.Web.NeatUpload.ProgressBar pbProgressBar;

        private ObroLix.SubInfo mySub = new ObroLix.SubInfo();
        /// <summary>
        /// Concatenated directly in front of the employee folder, so the configured value needs its
        /// own trailing separator.
        /// </summary>
        protected string sFile_SavePath = ConfigurationSettings.AppSettings["File_SavePath"];
        private string sEmpl_Code = string.Empty;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // The login name is split on '_' and its first part is the employee code; the text
                // box keeps it for the postback, because this field starts empty on every request.
                string UsrName = User.Identity.Name.ToString();
                string[] arrUsrName = UsrName.Split('_');
                sEmpl_Code = arrUsrName[0].ToString();                
                Empl_Code.Text = sEmpl_Code.ToString();

                int iFath_ID = 0;
                if (Request["Mech_ID"] != null && Request["Mech_ID"].Length > 0)
                {
                    iFath_ID = Int32.Parse(mySub.GetRightPara(1, "Mech_ID"));
                }
                else
                {
                    iFath_ID = 0;
                }

                // Zero means no usable Mech_ID was given, so the employee's root folder is looked
                // up; if that is zero too, Alert_GoURL ends the response and MechIDBack is never
                // filled.
                if (iFath_ID == 0)
                {
                    iFath_ID = mySub.Sub_File_GetBootIDByCode(sEmpl_Code);
                }
                if (iFath_ID == 0)
                {
                    Alert_GoURL("您暂无文件管理功能", "/Main.aspx");
                }

                MechIDBack.Text = iFath_ID.ToString();
            }
        }

        protected void Upload_Click(object sender, EventArgs e)
        {
            // Disabled before any check, so an early return still renders the button disabled.
            Upload.Enabled = false;

            string sFileRealName = AttachFile.FileName;

            string beginExt = Path.GetExtension(sFileRealName); //上传文件的文件名后缀
            string sSavePath = string.Empty;
            // Only the extension survives from the client's name; the original name is kept only
            // in the database record.
            string finallyFileName = RandomFileName() + beginExt;   //组合后的随机数

            // The employee code comes back from a posted text box, so it must be one folder name:
            // not '.', '..', and no character that Path.GetInvalidFileNameChars lists, such as
            // separators.
            if (!IsSingleFolderName(Empl_Code.Text))
            {
                return;
            }

            // An empty or missing upload does nothing further.
            if (AttachFile.ContentLength > 0)
            {
                try
                {
                    //按日期保存上载的文件
                    string basePath = sFile_SavePath;
                    string sSaveDate = DateTime.Now.ToString("yyyyMMdd");
                    // Example: base "D:/Files/" and code "E01" give "D:/Files/E01/yyyyMMdd/";
                    // CreateDirectory makes any missing levels.
                    string fileBasePath = basePath + Empl_Code.Text.ToString() +"/"+ sSaveDate + "/";
                    if (!Directory.Exists(fileBasePath))
                    {
                        Directory.CreateDirectory(fileBasePath);
                    }

                    sSavePath = fileBasePath + finallyFileName;

                    // Overwrite replaces an existing file of the same generated name instead of
                    // failing.
                    AttachFile.MoveTo(sSavePath, MoveToOptions.Overwrite);

                    // Size is read back from disk after the move; the stored path is relative to
                    // sFile_SavePath, in the same code/date/name form.
                    string sFileSize = getFileSize(sSavePath);
                    mySub.Sub_File_InfoManager(Empl_Code.Text, Int32.Parse(MechIDBack.Text.ToString()), 1, sFileSize, Empl_Code.Text.ToString() + "/" + sSaveDate + "/"+ finallyFileName
                        , sFileRealName, 0);

                    // Returns to this page with the same folder id, so the next upload lands in
                    // the same folder.
                    Alert_GoURL("新增文件成功!", "Page_File_Add.aspx?Mech_ID=" + MechIDBack.Text.ToString());
                }
                catch (Exception except)
                {
                    throw except;
                }
            }
        }
        /// <summary>
        /// An empty string passes these checks.
        /// </summary>
        private static bool IsSingleFolderName(string name)
        {
            return name != null && name != "." && name != ".."
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
        protected string getFileSize(string fileaddress)
        {
            string ss;
            // Strips any '~' before checking; a missing file yields "0" rather than an error.
            ss = fileaddress.Replace("~", "");
            FileInfo fi = new FileInfo(ss);
            if (fi.Exists)
                return fi.Length.ToString();
            else return "0";
        }
        public string RandomFileName()
        {
            string msRtn = "";
            string ms1 = "";
            string ms2 = "";
            string ms3 = "";
            Random objRandom = new Random();

            // Random.Next excludes its upper bound, so ms1 is 'A' to 'Y', ms2 'a' to 'y' and ms3
            // 10000 to 999998.
            ms1 = ((char)objRandom.Next(65, 90)).ToString();
            ms2 = ((char)objRandom.Next(97, 122)).ToString();
            ms3 = objRandom.Next(10000, 999999).ToString();

            // Date and time parts are joined without padding, then the random pieces follow in a
            // fixed pattern that repeats ms1 three times and ms3 twice.
            msRtn = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString()
                + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString()
                + DateTime.Now.Millisecond.ToString() + ms1 + ms3 + ms2 + ms1 + ms3 + ms1;
            return msRtn;
        }
        /// <summary>
        /// Writes an alert and a client-side navigation, then Response.End stops the request, so no
        /// code after a call runs.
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
