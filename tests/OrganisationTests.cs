/*
 * Drives the organisation pages through one logged-in Site per test instance. Organisations are
 * added under tree nodes found by their "[code]" text and located again by code search on the list
 * page. Editing goes through the add page with Mech_ID, and deletion either through a confirm page
 * or by posting checked IDs from the list. Tests cover editing, refused parents, the fixed root,
 * both delete modes, search scopes and paging.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace CalmeTix.Tests
{
    /// <summary>Organisations: Page_Mechanism_Add, Page_Mechanism_Del and Page_Mechanism_List.</summary>
    public class OrganisationTests
    {
        private readonly Site site = Site.LogIn();

        /// <summary>Adds an organisation under the tree node whose text contains parent, e.g. "[001]".</summary>
        private void Add(string code, string name, string parent = "[001]")
        {
            site.Get("/SystemSet/Page_Mechanism_Add.aspx");
            site.Select("TreeView1", parent);
            site.Click("Btn_Add", "Mech_Code", code, "Mech_Name", name);
            Assert.Contains("新增机构信息成功!", site.Alerts);
        }

        /// <summary>The list page's rows for a code search.</summary>
        private string Search(string code)
        {
            return site.Get("/SystemSet/Page_Mechanism_List.aspx?page=1&SMech_Code=" + code);
        }

        /// <summary>Whether the list shows a row of that name (the tree beside it shows every name).</summary>
        private bool Listed(string name)
        {
            // List rows end the name with "</div>", which separates them from the tree, where
            // every name also appears.
            return site.Html.Contains("&nbsp;" + name + "</div>");
        }

        private string Id(string code)
        {
            // The pattern ties a checkbox value to the cell whose link text is exactly the code,
            // so codes sharing a prefix don't match; it returns an empty string when there is no
            // row.
            return Regex.Match(Search(code), "value='(\\d+)'[^>]*><td[^>]*><div[^>]*>&nbsp;" + code + "</a>").Groups[1].Value;
        }

        /// <summary>Opens the organisation in Page_Mechanism_Add and returns the name of its parent.</summary>
        private string Parent(string code)
        {
            site.Get("/SystemSet/Page_Mechanism_Add.aspx?Mech_ID=" + Id(code));
            // The parent is shown by its name.
            return site.Fields()["Mech_FathID"];
        }

        [Fact]
        public void AddAndEdit()
        {
            string a = Site.NewCode("MA"), b = Site.NewCode("MB");
            Add(a, "机构" + a);
            // The parent is found through its bracketed code in the tree text.
            Add(b, "机构" + b, "[" + a + "]");
            Assert.Equal("机构" + a, Parent(b));

            site.Get("/SystemSet/Page_Mechanism_Add.aspx");
            site.Select("TreeView2", "[" + b + "]");
            Assert.Equal("机构" + b, site.Fields()["Mech_Name"]);
            // Moving b under [001] re-parents it to the organisation named 总公司, as the check below
            // shows.
            site.Select("TreeView1", "[001]");
            site.Click("Btn_Edit", "Mech_Name", "改名" + b, "Mech_Tel", "12345");
            Assert.Contains("机构信息修改成功!", site.Alerts);
            Assert.Contains("改名" + b, Search(b));
            Assert.Contains("12345", site.Html);
            Assert.Equal("总公司", Parent(b));
        }

        [Fact]
        public void EditRefusesAParentUnderItself()
        {
            string a = Site.NewCode("MA"), b = Site.NewCode("MB"), c = Site.NewCode("MC");
            Add(a, "机构" + a);
            Add(b, "机构" + b, "[" + a + "]");
            Add(c, "机构" + c, "[" + b + "]");
            site.Get("/SystemSet/Page_Mechanism_Add.aspx?Mech_ID=" + Id(a));
            foreach (string under in new[] { a, b, c })
            {
                // a itself, its child and its grandchild each set EditOK to 1.
                site.Select("TreeView1", "[" + under + "]");
                Assert.Equal("1", site.Fields()["EditOK"]);
            }
            site.Select("TreeView1", "[001]");
            Assert.Equal("", site.Fields()["EditOK"]);
            // Choosing [001] clears the mark and stores its ID, 1, as the parent to save.
            Assert.Equal("1", site.Fields()["MechFathIDBack"]);
        }

        [Fact]
        public void TheRootCannotBeMovedOrDeleted()
        {
            site.Get("/SystemSet/Page_Mechanism_Add.aspx?Mech_ID=1");
            // The root's parent shows a fixed root label, and the root has neither a tree postback
            // link nor a delete button.
            Assert.Equal("根目录", site.Fields()["Mech_FathID"]);
            Assert.DoesNotContain("__doPostBack('TreeView1'", site.Html);
            Assert.DoesNotContain("Btn_Del", site.Html);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("0")]
        public void DeleteWithOrWithoutSubOrganisations(string sonMechType)
        {
            string a = Site.NewCode("MA"), b = Site.NewCode("MB"), c = Site.NewCode("MC");
            Add(a, "机构" + a);
            // The "&" in b's name checks that the confirm page encodes it as &amp;.
            Add(b, "R&D" + b, "[" + a + "]");
            Add(c, "机构" + c, "[" + b + "]");
            site.Get("/SystemSet/Page_Mechanism_Add.aspx");
            site.Select("TreeView2", "[" + b + "]");
            site.Click("Btn_Del");
            Assert.Contains("/SystemSet/Page_Mechanism_Del.aspx", site.Url.AbsolutePath);
            Assert.Contains("&nbsp;R&amp;D" + b + "<", site.Html);
            site.Click("Btn_Del", "Son_MechType", sonMechType);
            Assert.Contains("机构信息删除成功!", site.Alerts);

            Assert.Equal("", Id(b));
            Assert.NotEqual("", Id(a));
            if (sonMechType == "1")
                Assert.Equal("", Id(c));
            else
                Assert.Equal("机构" + a, Parent(c));
        }

        [Fact]
        public void SearchAndDeleteChecked()
        {
            string a = Site.NewCode("MA"), b = Site.NewCode("MB"), c = Site.NewCode("MC");
            Add(a, "甲" + a);
            Add(b, "乙" + b, "[" + a + "]");
            Add(c, "丙" + c);
            // The IDs are gathered before the searches change the page.
            string idList = "," + Id(b) + ",," + Id(c) + ",";
            // an organisation under a second root
            string d = Site.NewCode("MD");
            // Saving with empty parent arguments creates a second top-level organisation, and d
            // goes under it.
            new ObroLix.SubInfo().Sub_Mech_InfoManager("R" + d, "另一根" + d, "", "", "", "", 0, "", 0);
            Add(d, "丁" + d, "[R" + d + "]");

            site.Get("/SystemSet/Page_Mechanism_List.aspx");
            site.Click("Btn_Search", "SMech_Code", b);
            Assert.True(Listed("乙" + b));
            Assert.False(Listed("甲" + a));
            site.Click("Btn_Search", "SMech_Code", d);
            // A code search also finds organisations under the second root.
            Assert.True(Listed("丁" + d));

            site.Click("Btn_Search", "SMech_Code", "", "SMech_Name", "丙" + c);
            Assert.True(Listed("丙" + c));
            Assert.False(Listed("乙" + b));

            site.Select("TreeView1", "[" + a + "]");
            // With a chosen in the tree and the name cleared, the list holds a and what is under
            // it, but not c.
            site.Click("Btn_Search", "SMech_Name", "");
            Assert.True(Listed("甲" + a));
            Assert.True(Listed("乙" + b));
            Assert.False(Listed("丙" + c));

            site.Click("Btn_Del", "Del_IDList", idList);
            Assert.Contains("所选项目删除成功!", site.Alerts);
            Assert.Equal("", Id(b));
            Assert.Equal("", Id(c));
            // a was not checked, so it survives while its child b is deleted.
            Assert.NotEqual("", Id(a));
        }

        [Fact]
        public void TurnsToThePagesOfTheWholeList()
        {
            string a = Site.NewCode("MP");
            // Eleven organisations share one name, so a name search returns exactly them.
            for (int i = 0; i < 11; i++)
                Add(a + "x" + i, "分页" + a + "页");
            site.Get("/SystemSet/Page_Mechanism_List.aspx");
            string next = Regex.Match(site.Html, "<a href='([^']*)'>下一页</a>").Groups[1].Value;
            site.Get(System.Net.WebUtility.HtmlDecode(next));
            Assert.Contains("第2页", site.Html);
            Assert.Matches("type='checkbox' value='\\d+'", site.Html);

            site.Click("Btn_Search", "SMech_Name", "分页" + a + "页");
            // The search reports eleven records in total.
            Assert.Contains("共11条记录", site.Html);
            next = Regex.Match(site.Html, "<a href='([^']*)'>下一页</a>").Groups[1].Value;
            site.Get(System.Net.WebUtility.HtmlDecode(next));
            // The second page holds a single row, so the first page held ten of the eleven.
            Assert.Single(Regex.Matches(site.Html, "type='checkbox'"));
        }
    }
}
