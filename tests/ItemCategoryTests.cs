/*
 * Drives the item-category pages through one logged-in Site per test instance. Categories are
 * added by choosing a parent in TreeView1 and opened for editing by choosing them in TreeView2.
 * IDs are read from name searches on the info page, where an empty result means the category is
 * gone. Tests cover re-parenting, the EditOK marker for refused parents, deletion, paging, and
 * search followed by deleting checked rows.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace CalmeTix.Tests
{
    /// <summary>Item categories: Page_SysAutoItems_Add and Page_SysAutoItems_Info.</summary>
    public class ItemCategoryTests
    {
        /// <summary>
        /// The root category; forms show this name as Mech_FathID for top-level categories, and the
        /// list shows it for SMech_FathID=1.
        /// </summary>
        private const string Root = "资料分类";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test logs in once and shares that
        /// session across its helpers.
        /// </summary>
        private readonly Site site = Site.LogIn();

        /// <summary>Adds a category under the parent tree node whose text contains parent.</summary>
        private void Add(string name, string parent = Root)
        {
            site.Get("/SystemSet/Page_SysAutoItems_Add.aspx");
            site.Select("TreeView1", parent);
            site.Click("Btn_Add", "Item_Name", name);
            Assert.Contains("新增系统动态项目信息成功!", site.Alerts);
        }

        /// <summary>Opens the category from the tree of items to edit.</summary>
        private void Open(string name)
        {
            site.Get("/SystemSet/Page_SysAutoItems_Add.aspx");
            site.Select("TreeView2", name);
            // Checking the name confirms the form loaded the category before later Fields reads.
            Assert.Equal(name, site.Fields()["Item_Name"]);
        }

        private string Id(string name)
        {
            // The name is escaped for the query because test names contain non-ASCII characters.
            site.Get("/SystemSet/Page_SysAutoItems_Info.aspx?page=1&SItems_Name=" + System.Uri.EscapeDataString(name));
            // Returns the first checkbox value of the search, or an empty string when no row
            // matches.
            return Regex.Match(site.Html, "type='checkbox' value='(\\d+)'").Groups[1].Value;
        }

        /// <summary>The list's rows, without the tree beside them.</summary>
        private string Rows()
        {
            // Singleline lets .*? cross line breaks, and the lazy match ends at the first
            // </table>, so only the first table of width 100% is returned.
            return Regex.Match(site.Html, "<table width='100%'.*?</table>", RegexOptions.Singleline).Value;
        }

        [Fact]
        public void AddUnderEachOtherAndEditInTheTree()
        {
            string a = Site.NewCode("类A"), b = Site.NewCode("类B");
            Add(a);
            Add(b, a);
            Open(b);
            // The form shows the parent by its name.
            Assert.Equal(a, site.Fields()["Mech_FathID"]);

            site.Select("TreeView1", Root);
            // Choosing the root first makes the edit move the category as well as rename it.
            site.Click("Btn_Edit", "Item_Name", b + "改");
            Assert.Contains("修改系统动态项目信息成功!", site.Alerts);
            Open(b + "改");
            // After the edit, the renamed category's parent is the root.
            Assert.Equal(Root, site.Fields()["Mech_FathID"]);
        }

        [Fact]
        public void PickingTheItemOrOneUnderItAsParentMarksTheEditRefused()
        {
            string a = Site.NewCode("类P"), b = Site.NewCode("类C");
            Add(a);
            Add(b, a);
            Open(a);
            // b is a's child, so choosing it marks the edit refused.
            site.Select("TreeView1", b);
            Assert.Equal("1", site.Fields()["EditOK"]);
            site.Select("TreeView1", a);
            Assert.Equal("1", site.Fields()["EditOK"]);
            // Choosing the root, which is above a, clears the mark.
            site.Select("TreeView1", Root);
            Assert.Equal("", site.Fields()["EditOK"]);
        }

        [Fact]
        public void DeleteFromItsPageButNotTheRoot()
        {
            string a = Site.NewCode("类D");
            Add(a);
            Open(a);
            site.Click("Btn_Del");
            Assert.Contains("删除系统动态项目信息成功!", site.Alerts);
            site.FollowScript();
            // After following the script, the deleted name is gone from the page.
            Assert.DoesNotContain(a, site.Html);

            Open(Root);
            Assert.DoesNotContain("Btn_Del", site.Html);
            // Accepts either ' or its &#39; encoding; the root's parent tree has no postback
            // links, so the root can't be moved.
            Assert.DoesNotMatch("__doPostBack\\((&#39;|')TreeView1", site.Html);
        }

        [Fact]
        public void TheListTurnsToItsNextPageWithinTheCategoryItShowsByName()
        {
            // Eleven categories are inserted directly so the list reaches a second page.
            for (int i = 0; i < 11; i++)
                new ObroLix.SubInfo().Sub_SysAutoItems_InfoManager(Site.NewCode("类N"), 1, 0);
            site.Get("/SystemSet/Page_SysAutoItems_Info.aspx");
            // The next-page href is HTML-decoded because the attribute writes & as &amp;.
            site.Get(System.Net.WebUtility.HtmlDecode(Regex.Match(site.Html, "<a href='([^']*)'>下一页</a>").Groups[1].Value));
            Assert.Contains("第2页", site.Html);
            Assert.Contains("type='checkbox'", Rows());

            site.Get("/SystemSet/Page_SysAutoItems_Info.aspx?page=1&SMech_FathID=1");
            // Filtering by parent ID 1 fills the parent-name box with the root's name.
            Assert.Equal(Root, site.Fields()["SMech_FathName"]);
        }

        [Fact]
        public void SearchByNameAndWithinACategoryThenDeleteCheckedBackOnTheList()
        {
            string a = Site.NewCode("类S"), b = Site.NewCode("类T"), c = Site.NewCode("类U");
            Add(a);
            Add(b, a);
            Add(c);
            string idA = Id(a), idB = Id(b);

            site.Get("/SystemSet/Page_SysAutoItems_Info.aspx");
            site.Click("Btn_Search", "Item_Name", b);
            // A name search for b also shows its parent a as a link, while c, elsewhere, is
            // absent.
            Assert.Contains(">&nbsp;" + a + "</a>", Rows());
            Assert.Contains(">&nbsp;" + b + "<", Rows());
            Assert.DoesNotContain(c, Rows());

            site.Select("TreeView1", a);
            // With a chosen as the category and the name cleared, the list shows what is under a.
            site.Click("Btn_Search", "Item_Name", "");
            Assert.Contains(b, Rows());
            Assert.DoesNotContain(c, Rows());

            // Both IDs are comma-wrapped, e.g. ",12,,13,".
            site.Click("Btn_Del", "Del_IDList", "," + idA + ",," + idB + ",");
            Assert.Contains("所选项目删除成功!", site.Alerts);
            site.FollowScript();
            Assert.EndsWith("/SystemSet/Page_SysAutoItems_Info.aspx", site.Url.AbsolutePath);
            Assert.Equal("", Id(a));
            Assert.Equal("", Id(b));
            // c was not checked, so it survives the delete.
            Assert.NotEqual("", Id(c));
        }
    }
}
