/*
 * Drives the rights-group and system-menu admin pages through a logged-in Site, giving every added
 * row a fresh name from Site.NewCode. AddGroup, GroupId, AddUser and Grant are the shared steps. A
 * group's numeric ID is scraped from the option list of the rights-setting page. A user is created
 * in that group and its password reset, so a second Site can log in as it. Grant posts a menu list
 * and follows the redirect, so Checked reads the reopened page. The helpers leave site on the last
 * page they loaded, and the next call reads that page.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace CalmeTix.Tests
{
    /// <summary>Rights groups and menus: Page_RightsGroup_Add, _List, _Set and Page_SysMenu_Add.</summary>
    public class RightsGroupTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts with its own admin
        /// cookie session.
        /// </summary>
        private readonly Site site = Site.LogIn();

        /// <summary>Adds a group and returns its ID, read from the group list of Page_RightsGroup_Set.</summary>
        private string AddGroup(string name)
        {
            site.Get("/SystemSet/Page_RightsGroup_Add.aspx");
            site.Click("Btn_Add", "RGroup_Name", name);
            // Alerts parses the current Html, so it must be read before GroupId navigates away.
            Assert.Contains("权限组信息新增成功！", site.Alerts);
            return GroupId(name);
        }

        private string GroupId(string name)
        {
            site.Get("/SystemSet/Page_RightsGroup_Set.aspx");
            // Returns an empty string when no option has exactly this text, because a failed match
            // yields an empty group value. The name goes into the pattern as is, so it must hold
            // no regex metacharacters.
            return Regex.Match(site.Html, "<option value=\"(\\d+)\">" + name + "</option>").Groups[1].Value;
        }

        /// <summary>Adds a user of the group through Page_SystemUser_Add and returns its password after a reset.</summary>
        private string AddUser(string code, string groupId)
        {
            site.Get("/SystemSet/Page_SystemUser_Add.aspx");
            // The [001] organisation node is clicked first because Click posts the fields of
            // whatever page that tree postback returned.
            site.Select("TreeView1", "[001]");
            site.Click("Btn_Search", "Empl_Code", code, "Empl_Name", "用户" + code, "RGroup_ID", groupId);
            site.Get("/SystemSet/Page_SystemUser_List.aspx?page=1&SEmpl_Code=" + code);
            // The new user's row ID is taken from the first checkbox in the list filtered by its
            // code, then passed as Mech_ID to open its edit page.
            site.Get("/SystemSet/Page_SystemUser_Add.aspx?Mech_ID=" + Regex.Match(site.Html, "type='checkbox' value='(\\d+)'").Groups[1].Value);
            site.Click("Btn_RePass");
            // The new password is read from the reset message; \w+ stops at the closing font tag.
            return Regex.Match(site.Html, "密码已被重置为：<font color='#ff0000'>(\\w+)</font>").Groups[1].Value;
        }

        /// <summary>Grants the group the menus (as 3,12) on Page_RightsGroup_Set and reopens the page.</summary>
        private void Grant(string groupId, string menus)
        {
            site.Get("/SystemSet/Page_RightsGroup_Set.aspx");
            // Choosing the group is a postback of the RGroup_ID list with an empty argument and
            // the new value, so the page reloads with that group before Btn_Set. Btn_Set then
            // posts Del_IDList as comma-joined menu IDs, such as "3,12".
            site.PostBack("RGroup_ID", "", "RGroup_ID", groupId);
            site.Click("Btn_Set", "Del_IDList", menus);
            Assert.Contains("权限组权限设置成功!", site.Alerts);
            // Following the alert's redirect reopens the setting page, so Checked sees the saved
            // state rather than the post response.
            site.FollowScript();
        }

        private bool Checked(string menuId)
        {
            // Matches the exact markup written for a checked menu box: single quotes and a space
            // after checked. Other quoting or attribute order makes every call return false.
            return site.Html.Contains("name='User_IDCheck:" + menuId + "' type='checkbox' checked ");
        }

        [Fact]
        public void AddAndRename()
        {
            string name = Site.NewCode("权限组"), id = AddGroup(name);
            site.Get("/SystemSet/Page_RightsGroup_Add.aspx?Mech_ID=" + id);
            Assert.Equal(name, site.Fields()["RGroup_Name"]);
            site.Click("Btn_Edit", "RGroup_Name", "改名" + name);
            Assert.Contains("权限组信息修改成功！", site.Alerts);
            // A rename must keep the row: looking the group up under its new name returns the
            // original ID.
            Assert.Equal(id, GroupId("改名" + name));
        }

        [Fact]
        public void ListShowsMembersAndDeletesChecked()
        {
            string a = Site.NewCode("组甲"), b = Site.NewCode("组乙"), code = Site.NewCode("RU");
            string idA = AddGroup(a), idB = AddGroup(b);
            AddUser(code, idA);

            site.Get("/SystemSet/Page_RightsGroup_List.aspx");
            // Each list row pairs the group link with a member cell, where each member is written
            // as its name plus a comma. A group with no users shows the placeholder text instead.
            Assert.Contains("&nbsp;" + a + "</a></div></td><td height='30' class='tbl_1line_b'><div align='left'>&nbsp;用户" + code + ",</div>", site.Html);
            Assert.Contains("&nbsp;" + b + "</a></div></td><td height='30' class='tbl_1line_b'><div align='left'>&nbsp;暂无分配用户</div>", site.Html);

            // Del_IDList wraps each ID in commas, so IDs 7 and 8 give ",7,,8,", and both groups
            // are deleted in one post.
            site.Click("Btn_Del", "Del_IDList", "," + idA + ",," + idB + ",");
            Assert.Contains("所选项目删除成功!", site.Alerts);
            site.FollowScript();
            Assert.DoesNotContain(a, site.Html);
            Assert.DoesNotContain(b, site.Html);
        }

        [Fact]
        public void GrantsStayCheckedWhenTheReopenedPageIsSavedUnchanged()
        {
            string id = AddGroup(Site.NewCode("授权组"));
            Grant(id, "3,12");
            // Menu 13 is the ungranted control; it must stay unchecked.
            Assert.True(Checked("3") && Checked("12") && !Checked("13"));

            // Saving the reopened page unchanged posts whatever Del_IDList and checkbox values it
            // holds, and the grants must survive that round trip.
            site.Click("Btn_Set");
            Assert.Contains("权限组权限设置成功!", site.Alerts);
            site.FollowScript();
            Assert.True(Checked("3") && Checked("12") && !Checked("13"));
        }

        [Fact]
        public void MenuAddEditRefuseAMoveUnderItsOwnChildAndDelete()
        {
            // Because entry begins with cat, "]" + cat also appears in the entry node's text, and
            // Select takes the first matching link on the page.
            string cat = Site.NewCode("类别"), entry = cat + "项";
            site.Get("/SystemSet/Page_SysMenu_Add.aspx");
            site.Select("TreeView1", "]系统菜单");
            // The category is added under the root with Menu_Menu 0 and no URL. The entry below it
            // uses Menu_Menu 1 and a URL.
            site.Click("Btn_Add", "Menu_Order", "3", "Menu_Menu", "0", "Menu_No", "1", "Menu_NameNew", cat);
            Assert.Contains("新增系统菜单成功!", site.Alerts);
            site.FollowScript();
            site.Select("TreeView1", "]" + cat);
            site.Click("Btn_Add", "Menu_Order", "3", "Menu_Menu", "1", "Menu_No", "2", "Menu_NameNew", entry, "Menu_UrlNew", "/x.aspx");
            site.FollowScript();

            site.Select("TreeView2", "]" + entry);
            // Selecting in TreeView2 loads a node for editing; its parent field must name the
            // category.
            Assert.Equal(cat, site.Fields()["Mech_FathID"]);
            site.Click("Btn_Edit", "Menu_NameNew", entry + "改", "Menu_No", "5");
            Assert.Contains("系统菜单修改成功!", site.Alerts);
            site.FollowScript();
            Assert.Equal(entry + "改", site.Fields()["Menu_NameNew"]);
            // The tree shows order and number as [3_5] after the edit, so Menu_No changed from 2
            // to 5 while Menu_Order 3 stayed.
            Assert.Contains("[3_5]" + entry + "改", site.Html);

            site.Select("TreeView2", "]" + cat);
            site.Select("TreeView1", "]" + entry);
            // With the category loaded for editing, picking its own entry as the new parent sets
            // EditOK to 1. An unrelated node leaves it empty.
            Assert.Equal("1", site.Fields()["EditOK"]);
            site.Select("TreeView1", "]系统设置");
            Assert.Equal("", site.Fields()["EditOK"]);

            site.Click("Btn_Del");
            Assert.Contains("系统菜单删除成功!", site.Alerts);
            site.FollowScript();
            // Deleting the category also removes its entry from the page, since the entry's name
            // contains cat.
            Assert.DoesNotContain(cat, site.Html);
        }

        [Fact]
        public void MenuPageOpensOnlyToAGroupGrantedIt()
        {
            string id = AddGroup(Site.NewCode("无权组")), code = Site.NewCode("RN");
            // A separate Site logs in as the new user, while site stays the admin session that
            // later grants rights.
            Site user = Site.LogIn(code, AddUser(code, id));
            user.Get("/SystemSet/Page_SysMenu_Add.aspx");
            // Refusal comes as a single alert plus a redirect to Main.aspx with status 200; Send
            // would throw on any other status.
            Assert.Equal(new[] { "您暂无权限访问该功能，请与管理员联系!" }, user.Alerts);
            Assert.Contains("window.location.href=\"/Main.aspx\"", user.Html);
            user.Get("/SystemSet/Page_SysAutoItems_Info.aspx");
            Assert.Equal(new[] { "您暂无权限访问该功能，请与管理员联系!" }, user.Alerts);

            Grant(id, "3");
            // The grant takes effect for the already logged-in user, with no new log-in.
            user.Get("/SystemSet/Page_SysMenu_Add.aspx");
            Assert.Empty(user.Alerts);
            Assert.Contains("TreeView2", user.Html);
        }
    }
}
