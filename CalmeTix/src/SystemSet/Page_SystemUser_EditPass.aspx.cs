/*
 * Lets the signed-in user change their own password. Page_Load recovers the account from the
 * forms-authentication name by keeping the part before the first '_', the form account_groupID
 * built at login. Btn_Add_Click re-checks the old password through SubInfo.User_Login with that
 * account. Only when the result is not one of the three failure codes does it write the
 * Pass_NewAgain value through Sub_SysUser_EditPassWork and show a confirmation alert.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ObroLix;  //引用类



namespace CalmeTix.SystemSet
{
    /// <summary>
    /// 说明：系统用户管理-修改当前用户密码
    /// 时间：2013-07-03
    /// </summary>
    public partial class Page_SystemUser_EditPass : System.Web.UI.Page
    {
        #region 变量
        private SubInfo mySub = new SubInfo();                            //创建SubInfo这个类的对象
        private string sEmpl_CodeAll = string.Empty;               //员工完全编码
        #endregion

        #region 页面加载事件:Page_Load
        protected void Page_Load(object sender, EventArgs e)
        {

            Btn_Add.Attributes.Add("OnClick", "return checkform()");


            // Runs on every request, so sEmpl_CodeAll is set before the click handler uses it;
            // "admin_3" becomes "admin", and a name without '_' is kept whole.
            sEmpl_CodeAll = User.Identity.Name.ToString();       // 系统登录标识

            string[] aValue = sEmpl_CodeAll.Split('_');          // 解析操作员信息，‘_’分割
            sEmpl_CodeAll = aValue[0].ToString();


            if (!this.Page.IsPostBack)
            { }
        }
        #endregion

        protected void Btn_Add_Click(object sender, EventArgs e)
        {
            //验证旧密码是否正确
            string sUsername = sEmpl_CodeAll.ToString();
            string sUserpass = Pass_Old.Text.ToString();

            string[] sInfo;               //验证返回
            sInfo = mySub.User_Login(sUsername, sUserpass);


            // Any other first element means the old password matched, so the new password is
            // written.
            if (sInfo[0] == "usererror" || sInfo[0] == "pwderror" || sInfo[0] == "noacount")
            {
                string sMessages = sInfo[1];
                RegisterStartupScript("alerm", "<script>alert('" + sMessages + "')</script>");

            }
            else
            {
                //修改完毕提示

                mySub.Sub_SysUser_EditPassWork(sEmpl_CodeAll, Pass_NewAgain.Text.ToString());

                RegisterStartupScript("alerm", "<script>alert('密码修改成功，下次登录系统时生效！')</script>");

            }
        }

    }
}
