/*
 * Handles the login form: Page_Load attaches the client-side checkform() check to the login button
 * and reads the Sys_Title app setting for the markup. Btn_Log_Click passes the entered name and
 * password to SubInfo.User_Login. On one of three failure codes it shows the returned message in
 * an alert. Otherwise it treats the first returned element as the role-group ID, stores the
 * account in a cookie, and issues a forms-authentication ticket named account_groupID, which the
 * password page splits on '_'.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ObroLix;       //中间层的类
using System.Configuration;


namespace CalmeTix.Login
{
    public partial class Index11 : System.Web.UI.Page
    {
        #region 变量
        private SubInfo mySub = new SubInfo();                        //创建SubInfo这个类的对象
        /// <summary>
        /// Protected so the .aspx markup can render it, and filled on every request, postbacks
        /// included. If the Sys_Title key is absent, the ToString call on null throws.
        /// </summary>
        protected string sSys_Title = string.Empty;                   //系统的名称来源于WebConfig文件
        #endregion

        #region 页面加载事件:Page_Load
        protected void Page_Load(object sender, EventArgs e)
        {
            //注册点击按钮
            Btn_Log.Attributes.Add("OnClick", "return checkform()");

            //读取系统登录标题
            sSys_Title = ConfigurationSettings.AppSettings["Sys_Title"].ToString();


            if (!this.Page.IsPostBack)
            {

            }
        }
        #endregion


        #region 对话框
        /// <summary>
        /// 警报提示
        /// </summary>
        /// <param name="alermStr">警报的字符串</param>
        /// <param name="goUrl">警报确认后点击到达的地址</param>
        private void Alert_GoURL(string alermStr, string goUrl)
        {
            // Emits an inline script that alerts alermStr and then navigates to goUrl, both
            // inserted between double quotes as given; Response.End then stops the page so nothing
            // after it is rendered.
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

        #region 系统登录相关
        //系统登录
        protected void Btn_Log_Click(object sender, EventArgs e)
        {

            string sUsername = User_Name.Text.ToString();
            string sUserpass = User_Pass.Text.ToString();

            int iempl_RGroupID = 0;
            string[] sInfo;               //验证返回

            // sInfo[0] is either a status code or, on success, the role-group ID; for the failure
            // codes sInfo[1] holds the message to show.
            sInfo = mySub.User_Login(sUsername, sUserpass);



            // Only these three codes count as failure; any other first element is parsed as an
            // integer below, so a non-numeric value there throws FormatException.
            if (sInfo[0] == "usererror" || sInfo[0] == "pwderror" || sInfo[0] == "noacount")
            {
                string sMessages = sInfo[1];
                RegisterStartupScript("alerm", "<script>alert('" + sMessages + "')</script>");

            }
            else
            {

                // 记录登录账号
                Response.Cookies["NSUsername"].Value = User_Name.Text.ToString().PadLeft(6, '0');
                // The cookie value set above is the account left-padded with zeros to six
                // characters, so "42" is stored as "000042" and longer names are unchanged; it
                // lasts one year.
                Response.Cookies["NSUsername"].Expires = DateTime.Now.AddYears(1);
                sUsername = User_Name.Text.ToString();
                iempl_RGroupID = int.Parse(sInfo[0].ToString());
                // For example account "admin" in group 3 gives the ticket name "admin_3".
                string sName = sUsername.ToString() + "_" + iempl_RGroupID.ToString();

                // When the return target does not end with the Default page path, the
                // non-persistent ticket (false) is issued and the user is sent to ../Default.aspx
                // explicitly; otherwise RedirectFromLoginPage alone performs the redirect.
                if (!FormsAuthentication.GetRedirectUrl(sName, false).ToLower().EndsWith("../Default.aspx"))
                {
                    FormsAuthentication.RedirectFromLoginPage(sName.ToString(), false);
                    Response.Redirect("../Default.aspx");

                }
                else
                {
                    FormsAuthentication.RedirectFromLoginPage(sName.ToString(), false);
                }



            }
        }
        #endregion
    }
}
