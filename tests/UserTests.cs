/*
 * Exercises the system-user pages as the default admin. Users are added under the [001]
 * organisation node and found by code in the filtered list. Passwords are reset, and a second Site
 * logs in as the user to check which password works. Add, Id and Reset chain through the shared
 * site's current page, so Reset goes through the list page before opening the user. One test
 * writes users through a data class instead of the pages.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace CalmeTix.Tests
{
    /// <summary>Users: Page_SystemUser_Add, Page_SystemUser_List and Page_SystemUser_EditPass.</summary>
    public class UserTests
    {
        private readonly Site site = Site.LogIn();

        /// <summary>Adds a user in the root organisation and the group (the first of the list by default).</summary>
        private void Add(string code, string name, string group = null)
        {
            site.Get("/SystemSet/Page_SystemUser_Add.aspx");
            site.Select("TreeView1", "[001]");
            // Without a group, the RGroup_ID value already on the form after the tree click is
            // posted: the selected option, or else the first.
            site.Click("Btn_Search", "Empl_Code", code, "Empl_Name", name, "Empl_Position", "职员", "RGroup_ID", group ?? site.Fields()["RGroup_ID"]);
        }

        private string Id(string code)
        {
            site.Get("/SystemSet/Page_SystemUser_List.aspx?page=1&SEmpl_Code=" + code);
            // Returns "" when the filtered list shows no checkbox, and the first row's ID
            // otherwise.
            return Regex.Match(site.Html, "type='checkbox' value='(\\d+)'").Groups[1].Value;
        }

        /// <summary>Resets the user's password on its page and returns the new one.</summary>
        private string Reset(string code)
        {
            // Id leaves site on the list page, and this Get replaces it with the user's edit page.
            site.Get("/SystemSet/Page_SystemUser_Add.aspx?Mech_ID=" + Id(code));
            site.Click("Btn_RePass");
            return Regex.Match(site.Html, "密码已被重置为：<font color='#ff0000'>(\\w+)</font>").Groups[1].Value;
        }

        [Fact]
        public void AddEditResetAndLogInWithTheNewPassword()
        {
            string code = Site.NewCode("UA");
            Add(code, "用户" + code);
            // The add alert carries a six-character initial password, taken by an anchored match;
            // log-in success is judged by landing on Default.aspx.
            string first = Regex.Match(site.Alerts[0], "^新增系统操作人员信息成功!初始密码为：(\\w{6})$").Groups[1].Value;
            Assert.EndsWith("/Default.aspx", Site.LogIn(code, first).Url.AbsolutePath);

            string pass = Reset(code);
            Assert.Equal(6, pass.Length);

            site.Get("/SystemSet/Page_SystemUser_Add.aspx?Mech_ID=" + Id(code));
            Assert.Equal("用户" + code, site.Fields()["Empl_Name"]);
            // The parent field must show the name of the [001] node chosen in Add.
            Assert.Equal("总公司", site.Fields()["SMech_FathName"]);
            site.Click("Btn_Edit", "Empl_Position", "经理");
            Assert.Contains("系统操作员信息修改成功!", site.Alerts);
            // Id reloads the filtered list, whose Html is then searched for the new position.
            Id(code);
            Assert.Contains("经理", site.Html);

            // the edit leaves the reset password alone
            Site user = Site.LogIn(code, pass);
            Assert.EndsWith("/Default.aspx", user.Url.AbsolutePath);
        }

        [Fact]
        public void ACodeThatALiveUserHasIsRefused()
        {
            string code = Site.NewCode("UA");
            Add(code, "用户" + code);
            // Reusing a live code must be refused, and the second name must never reach the list.
            Add(code, "另一个");
            Assert.Contains("用户编码已存在，请换一个编码", site.Alerts);
            Assert.DoesNotContain("另一个", site.Get("/SystemSet/Page_SystemUser_List.aspx?page=1&SEmpl_Code=" + code));

            string other = Site.NewCode("UA");
            Add(other, "用户" + other);
            site.Get("/SystemSet/Page_SystemUser_Add.aspx?Mech_ID=" + Id(other));
            // Editing another user to a taken code is refused the same way.
            site.Click("Btn_Edit", "Empl_Code", code);
            Assert.Contains("用户编码已存在，请换一个编码", site.Alerts);
        }

        [Fact]
        public void TheWholeListTurnsToItsNextPage()
        {
            for (int i = 0; i < 11; i++)
                new ObroLix.SubInfo().Sub_SysUser_InfoManager(Site.NewCode("UN"), "pw", "翻页", "", 1, 1, 0);
            site.Get("/SystemSet/Page_SystemUser_List.aspx");
            // The next-page href is single-quoted and entity-encoded, so it is decoded before Get.
            site.Get(System.Net.WebUtility.HtmlDecode(Regex.Match(site.Html, "<a href='([^']*)'>下一页</a>").Groups[1].Value));
            Assert.Contains("第2页", site.Html);
            Assert.Contains("type='checkbox'", site.Html);
        }

        [Fact]
        public void ChangeOnesOwnPasswordRefusingAWrongOldOne()
        {
            string code = Site.NewCode("UP");
            Add(code, "用户" + code);
            string pass = Reset(code);

            Site user = Site.LogIn(code, pass);
            user.Get("/SystemSet/Page_SystemUser_EditPass.aspx");
            user.Click("Btn_Add", "Pass_Old", "wrong", "Pass_New", "neu1", "Pass_NewAgain", "neu1");
            Assert.Equal("对不起，你所输入的密码错误！", user.Alerts[0]);
            // A refused change must leave the new password unusable; the failed log-in shows as
            // the same wrong-password alert.
            Assert.Equal("对不起，你所输入的密码错误！", Site.LogIn(code, "neu1").Alerts[0]);

            // The same user session retries with the correct old password.
            user.Click("Btn_Add", "Pass_Old", pass, "Pass_New", "neu1", "Pass_NewAgain", "neu1");
            Assert.Equal("密码修改成功，下次登录系统时生效！", user.Alerts[0]);
            Assert.EndsWith("/Default.aspx", Site.LogIn(code, "neu1").Url.AbsolutePath);
        }

        [Fact]
        public void SearchByCodeNameOrganisationAndGroupThenDeleteChecked()
        {
            string tag = Site.NewCode("US"), a = tag + "a", b = tag + "b";
            Add(a, "甲" + tag);
            Add(b, "乙" + tag);
            string idA = Id(a), idB = Id(b);

            site.Get("/SystemSet/Page_SystemUser_List.aspx");
            site.Click("Btn_Search", "Empl_Code", a);
            Assert.Contains(">&nbsp;" + a + "<", site.Html);
            Assert.DoesNotContain(b, site.Html);

            // Empl_Code is cleared so that only the name filters.
            site.Click("Btn_Search", "Empl_Code", "", "Empl_Name", "乙" + tag);
            Assert.Contains(b, site.Html);
            Assert.DoesNotContain(a, site.Html);

            // The tree postback already carries tag as Empl_Code. The search then adds RGroup_ID 1
            // and expects exactly the two users, who were added with the form's default group.
            site.Select("TreeView1", "[001]", "Empl_Code", tag);
            site.Click("Btn_Search", "Empl_Code", tag, "Empl_Name", "", "RGroup_ID", "1");
            Assert.Contains("共2条记录", site.Html);

            // IDs are wrapped in commas, as ",5,,6,", to delete both in one post.
            site.Click("Btn_Del", "Del_IDList", "," + idA + ",," + idB + ",");
            Assert.Contains("所选项目删除成功!", site.Alerts);
            site.FollowScript();
            Assert.EndsWith("/Page_SystemUser_List.aspx", site.Url.AbsolutePath);
            // Id(tag) must be empty, which also relies on the code filter matching tag as part of
            // "a" and "b" codes.
            Assert.Equal("", Id(tag));
        }

        [Fact]
        public void DeletedUsersLeaveTheirGroupsMemberList()
        {
            string tag = Site.NewCode("UG");
            site.Get("/SystemSet/Page_RightsGroup_Add.aspx");
            site.Click("Btn_Add", "RGroup_Name", "组" + tag);
            site.Get("/SystemSet/Page_RightsGroup_Set.aspx");
            // The group is created inline, and its ID is read from the options of the
            // rights-setting page.
            string group = Regex.Match(site.Html, "<option value=\"(\\d+)\">组" + tag + "</option>").Groups[1].Value;
            Add(tag + "a", "甲" + tag, group);
            Add(tag + "b", "乙" + tag, group);
            string idA = Id(tag + "a"), idB = Id(tag + "b");

            site.Get("/SystemSet/Page_SystemUser_List.aspx");
            site.Click("Btn_Del", "Del_IDList", "," + idA + ",");
            site.Get("/SystemSet/Page_RightsGroup_List.aspx");
            // After one member is deleted, the group's member cell must hold only the other,
            // followed by a comma; Matches allows any td attributes.
            Assert.Matches("组" + tag + "</a></div></td><td[^>]*><div align='left'>&nbsp;乙" + tag + ",<", site.Html);

            site.Get("/SystemSet/Page_SystemUser_List.aspx");
            site.Click("Btn_Del", "Del_IDList", "," + idB + ",");
            site.Get("/SystemSet/Page_RightsGroup_List.aspx");
            // With both members gone, the cell shows the placeholder text instead of names.
            Assert.Contains("组" + tag + "</a></div></td><td height='30' class='tbl_1line_b'><div align='left'>&nbsp;暂无分配用户<", site.Html);
        }
    }
}
