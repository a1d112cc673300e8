/*
 * Calls SubInfo directly against the database and reads results back through Page_GetData. As the
 * paging test shows, its arguments are the table, the columns, the key column, the page size, the
 * page number, a flag that adds a Total column, a descending flag and the where clause. Tests
 * cover adding and updating customers and their default address, activities, deleting a user,
 * reading back file names and types, and paging.
 */
using System.Data;
using ObroLix;
using Xunit;

namespace CalmeTix.Tests
{
    /// <summary>The SubInfo calls that no page makes, and the paging rules, against the started database.</summary>
    public class ObroLixTests
    {
        private readonly SubInfo sub = new SubInfo();

        private DataRow Row(string table, string where)
        {
            // Page size 1, page 1 and descending by ID give the newest matching row; no match
            // throws on Rows[0].
            return sub.Page_GetData(table, "*", "ID", 1, 1, 0, 1, where).Tables[0].Rows[0];
        }

        [Fact]
        public void CustomerIsAddedThenChangedAndOneAddressIsTheDefault()
        {
            string code = Site.NewCode("cust");
            sub.Sub_Custom_InfoManager(code, "客户甲", "1", "2", "a@b.c", "华东", 1, 0, "男", "", "读书", "1980-01-01", "公司", "备注", 0);
            // The last argument 0 adds a customer; passing the read ID at 453 updates that row
            // instead.
            int id = (int)Row("Tbl_Custom_Info", " Cust_Code='" + code + "'")["ID"];
            sub.Sub_Custom_InfoManager(code, "客户乙", "1", "2", "a@b.c", "华东", 1, 0, "男", "", "读书", "1980-01-01", "公司", "备注", id);
            Assert.Equal("客户乙", Row("Tbl_Custom_Info", " ID=" + id)["Cust_Name"]);

            sub.Sub_CustAddress_InfoManager(id, "一号路", "家", "甲", "1", 1, "", "", 0);
            sub.Sub_CustAddress_InfoManager(id, "二号路", "公司", "乙", "2", 1, "", "", 0);
            DataTable addresses = sub.Page_GetData("Tbl_CustAddress_Info", "*", "ID", 10, 1, 0, 0, " Cust_ID=" + id).Tables[0];
            // Both addresses were added with 1 as default; read in ascending ID order, the first
            // is now 0, so only the newer one stays the default.
            Assert.Equal(new[] { 0, 1 }, new[] { (int)addresses.Rows[0]["Cust_AddDefault"], (int)addresses.Rows[1]["Cust_AddDefault"] });
        }

        [Fact]
        public void ActivityIsAdded()
        {
            string code = Site.NewCode("hd");
            sub.Sub_HuoDong_InfoManager(code, "年会", "会议", "2026-01-01", "2026-01-02", "内容", ",1,", 0);
            Assert.Equal("年会", Row("Tbl_HuoDong_Info", " HD_Code='" + code + "'")["HD_Name"]);
        }

        [Fact]
        public void DeletedUserIsGoneFromItsGroupsList()
        {
            string code = Site.NewCode("del");
            sub.Sub_SysUser_InfoManager(code, "pw", "删除者", "", 1, 1, 0);
            int id = (int)Row("Tbl_SysUser_Info", " Empl_Code='" + code + "'")["ID"];
            // A new user's ID is added comma-wrapped to the member list of group 1.
            Assert.Contains("," + id + ",", (string)Row("Tbl_RightGroup_Info", " ID=1")["RGroup_EmplIDList"]);

            sub.Sub_SysUser_InfoDel(id);
            // Deleting keeps the row but sets Empl_Status to 99, and removes the ID from the group
            // list.
            Assert.Equal(99, Row("Tbl_SysUser_Info", " ID=" + id)["Empl_Status"]);
            Assert.DoesNotContain("," + id + ",", (string)Row("Tbl_RightGroup_Info", " ID=1")["RGroup_EmplIDList"]);
        }

        [Fact]
        public void FilesNamesAndTypeAreReadBack()
        {
            string name = Site.NewCode("file") + ".txt";
            sub.Sub_File_InfoManager("admin", 1, 1, "12", "admin/20260101/" + name, name, 0);
            int id = (int)Row("Tbl_File_Info", " File_RealName='" + name + "'")["ID"];
            // Flag 1 returns the real file name and flag 0 the stored path.
            Assert.Equal(name, sub.Sub_File_GetSaveNameByID(id, 1));
            Assert.Equal("admin/20260101/" + name, sub.Sub_File_GetSaveNameByID(id, 0));
            Assert.Equal(1, sub.Sub_File_GetFileTypeByID(id));
            // A user's root folder, found by user code, has type 0, while the uploaded file has
            // type 1.
            Assert.Equal(0, sub.Sub_File_GetFileTypeByID(sub.Sub_File_GetBootIDByCode("admin")));
            // An ID with no row gives a fixed fallback text instead of throwing.
            Assert.Equal("未知", sub.Sub_File_GetSaveNameByID(int.MaxValue, 1));
        }

        [Fact]
        public void PagingGivesTheMiddlePageTheTotalAndDescendingOrder()
        {
            string code = Site.NewCode("page");
            // Five activities share one code, so the where clause selects exactly them, in insert
            // order.
            for (int i = 1; i <= 5; i++)
                sub.Sub_HuoDong_InfoManager(code, "活动" + i, "", "", "", "", "", 0);
            string where = " HD_Code='" + code + "'";

            DataTable page = sub.Page_GetData("Tbl_HuoDong_Info", "HD_Name", "ID", 2, 2, 0, 0, where).Tables[0];
            // Page 2 of size 2 in ascending ID order covers rows 3 and 4 of the five.
            Assert.Equal(new object[] { "活动3", "活动4" }, new[] { page.Rows[0][0], page.Rows[1][0] });
            page = sub.Page_GetData("Tbl_HuoDong_Info", "HD_Name", "ID", 2, 1, 0, 1, where).Tables[0];
            // Descending, page 1 of size 2 starts from the newest: 5, then 4.
            Assert.Equal(new object[] { "活动5", "活动4" }, new[] { page.Rows[0][0], page.Rows[1][0] });
            // With the count flag set, Total is 5 whatever the page size.
            Assert.Equal(5, sub.Page_GetData("Tbl_HuoDong_Info", "*", "ID", 3, 1, 1, 1, where).Tables[0].Rows[0]["Total"]);
        }
    }
}
