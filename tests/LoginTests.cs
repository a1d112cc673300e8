/*
 * Checks login outcomes through Site.LogIn: a good admin login reaches the frame page, while a
 * wrong password, an unknown code and a stopped account each get their own first alert.
 */
using ObroLix;
using Xunit;

namespace CalmeTix.Tests
{
    public class LoginTests
    {
        [Fact]
        public void GoodLogInOpensTheFramesWithTheUsersOrganisationAndName()
        {
            Site site = Site.LogIn();
            Assert.EndsWith("/Default.aspx", site.Url.AbsolutePath);
            // The frame page refers to the bottom frame, which shows the user's organisation and
            // name.
            Assert.Contains("bottom.aspx", site.Html);
            site.Get("/bottom.aspx");
            Assert.Contains("总公司", site.Html);
            Assert.Contains("管理员", site.Html);
        }

        [Fact]
        public void WrongPasswordUnknownCodeAndStoppedAccountEachGetTheirReason()
        {
            Assert.Equal("对不起，你所输入的密码错误！", Site.LogIn("admin", "wrong").Alerts[0]);
            Assert.Equal("对不起，你所输入的用户名不存在！", Site.LogIn(Site.NewCode("nobody"), "x").Alerts[0]);

            // The code contains an apostrophe, so the login lookup must handle a quote in the user
            // code.
            string code = Site.NewCode("o'stop");
            SubInfo sub = new SubInfo();
            sub.Sub_SysUser_InfoManager(code, "pw", "停用者", "", 1, 1, 0);
            // Setting Empl_Status=1 on the new user stops the account.
            sub.Sub_SysAll_InfoDel("Tbl_SysUser_Info", "Empl_Status=1", "Empl_Code=@Value0", code);
            Site site = Site.LogIn(code, "pw");
            Assert.Equal("对不起，你的帐号已经被停用，请与管理员取得联系！", site.Alerts[0]);
            Assert.EndsWith("/Login/Index11.aspx", site.Url.AbsolutePath);
        }
    }
}
