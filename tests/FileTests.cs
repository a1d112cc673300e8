/*
 * Drives the file-store pages through a logged-in Site client, one scenario per test. Helpers
 * build folders by picking a parent in the folder tree and upload files by turning the loaded form
 * into multipart content. They then read folder IDs from the URL and file IDs from list rows in
 * the returned HTML. Later steps such as sharing, moving and deleting post those IDs comma-wrapped
 * in Del_IDList or File_List. Each test makes its own folders from Name, so its checks only see
 * what it created. One test also creates a second user and logs in with the password shown by a
 * reset.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace CalmeTix.Tests
{
    /// <summary>The file store (FileManage pages) as admin, and a second user's view of the shared folders.</summary>
    public class FileTests
    {
        /// <summary>
        /// Some later requests use bare page names such as "Page_File_Move.aspx" right after a page
        /// under this directory has been loaded.
        /// </summary>
        private const string Dir = "/FileManage/";

        private static string Name()
        {
            // The name is a Site.NewCode code with one Chinese character appended, so tree, list
            // and search checks all carry non-ASCII text.
            return Site.NewCode("fd") + "夹";
        }

        /// <summary>Adds a folder under the folder named parent (admin's root by default); returns its ID.</summary>
        private static int AddFolder(Site site, string name, string parent = "管理员")
        {
            site.Get(Dir + "Page_FileFolder_Add.aspx");
            // TreeView1 is the parent picker on this page, and parent is matched against the node
            // text.
            site.Select("TreeView1", parent);
            site.Click("Btn_Add", "File_SaveName", name);
            Assert.Contains("新增文件夹成功!", site.Alerts);
            // Follows the script the page returns after its alert, which lands back on a page that
            // shows the folder tree again.
            site.FollowScript();
            // Choosing the new folder in TreeView2 opens it for editing, and its ID then appears
            // in the URL query.
            site.Select("TreeView2", name);
            // When no Mech_ID is in the query, the group value is empty and int.Parse throws, so
            // the test fails here rather than later.
            return int.Parse(Regex.Match(site.Url.Query, "Mech_ID=(\\d+)").Groups[1].Value);
        }

        private static void Upload(Site site, int folder, string fileName, string text)
        {
            // Loading the page first is needed so that Fields returns this form's current inputs
            // for the multipart body.
            site.Get(Dir + "Page_File_Add.aspx?Mech_ID=" + folder);
            MultipartFormDataContent content = new MultipartFormDataContent();
            // Every field of the loaded form is copied, so the post carries the page's own state
            // together with the new parts.
            foreach (var field in site.Fields())
                content.Add(new StringContent(field.Value), field.Key);
            // The Upload field names the submit button, which is how a WebForms post says which
            // button was clicked.
            content.Add(new StringContent("x"), "Upload");
            // The file part is named AttachFile and carries fileName as its client file name; e.g.
            // "hello world" becomes 11 UTF-8 bytes.
            content.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(text)), "AttachFile", fileName);
            site.Post(null, content);
            Assert.Contains("新增文件成功!", site.Alerts);
        }

        /// <summary>The table row of the page that holds text, or null.</summary>
        private static string Row(Site site, string text)
        {
            // Splitting on "<tr" makes each piece run from one row start to the next, and the
            // first piece is whatever precedes any row. The first piece containing text wins, so
            // text appearing earlier on the page matches that earlier piece.
            foreach (string row in site.Html.Split(new[] { "<tr" }, StringSplitOptions.None))
                if (row.Contains(text))
                    return row;
            // Tests use a null result to assert that a row is absent.
            return null;
        }

        private static int IdIn(string row)
        {
            // Takes the first value='digits' in the row, which is the row's checkbox; e.g. "<input
            // type='checkbox' value='42'>" gives 42. A row without one makes int.Parse throw.
            return int.Parse(Regex.Match(row, "value='(\\d+)'").Groups[1].Value);
        }

        private static string List(Site site, int folder)
        {
            // Fath_ID picks the folder whose contents are listed; a later test passes 0 and finds
            // a folder made under admin's root.
            return site.Get(Dir + "Page_File_List.aspx?Fath_ID=" + folder);
        }

        [Fact]
        public void FolderAddRenameAndNotUnderItsOwnChild()
        {
            Site site = Site.LogIn();
            string a = Name(), b = Name(), renamed = Name();
            int idA = AddFolder(site, a);
            // b is created under a, so a has a child for the parent checks below.
            int idB = AddFolder(site, b, a);

            site.Get(Dir + "Page_FileFolder_Add.aspx?Mech_ID=" + idB);
            // The parent is shown by its name, not its ID.
            Assert.Equal(a, site.Fields()["Mech_FathID"]);
            site.Click("Btn_Edit", "File_SaveName", renamed);
            Assert.Contains("文件夹信息修改!", site.Alerts);
            site.FollowScript();
            // After the rename, the tree shows the new name and no longer shows the old one.
            Assert.Contains(renamed, site.Html);
            Assert.DoesNotContain(b, site.Html);

            // a folder below the edited one as its parent: EditOK 1, so checkform() refuses; another parent clears it
            site.Get(Dir + "Page_FileFolder_Add.aspx?Mech_ID=" + idA);
            // renamed is the former b, which sits below a.
            site.Select("TreeView1", renamed);
            Assert.Equal("1", site.Fields()["EditOK"]);
            // Choosing the folder itself is refused the same way as choosing a folder below it.
            site.Select("TreeView1", a);
            Assert.Equal("1", site.Fields()["EditOK"]);
            site.Select("TreeView1", "管理员");
            Assert.Equal("", site.Fields()["EditOK"]);
            // Cancel leaves edit mode and returns to the bare add page with no Mech_ID in the URL.
            site.Click("Btn_Cancel");
            Assert.EndsWith("Page_FileFolder_Add.aspx", site.Url.AbsolutePath);
        }

        [Fact]
        public void FolderDeleteTakesAllBelow()
        {
            Site site = Site.LogIn();
            string a = Name(), b = Name();
            int idA = AddFolder(site, a);
            int idB = AddFolder(site, b, a);
            // The file sits two levels down, so the delete must reach contents below a child
            // folder.
            Upload(site, idB, Site.NewCode("del") + ".txt", "x");

            site.Get(Dir + "Page_FileFolder_Add.aspx?Mech_ID=" + idA);
            // Delete on the edit page first opens a confirm page that names the folder.
            site.Click("Btn_Del");
            Assert.Contains("Page_FileFolder_Del.aspx", site.Url.AbsolutePath);
            Assert.Contains(a, site.Html);
            site.Click("Btn_Cancel");
            // Cancel on the confirm page returns to the edit page of the same folder.
            Assert.Contains("Mech_ID=" + idA, site.Url.Query);
            site.Get("Page_FileFolder_Del.aspx?Mech_ID=" + idA);
            site.Click("Btn_Del");
            Assert.Contains("文件夹删除成功!", site.Alerts);
            site.FollowScript();
            // The tree no longer shows the folder or its child.
            Assert.DoesNotContain(a, site.Html);
            Assert.DoesNotContain(b, site.Html);
            List(site, idB);
            // Listing the deleted child's ID shows the empty-list text, so its file is no longer
            // listed either.
            Assert.Contains("暂无文件", site.Html);
        }

        [Fact]
        public void UploadShowsNameAndSize()
        {
            Site site = Site.LogIn();
            int folder = AddFolder(site, Name());
            // The "<u>" prefix forces the pages to HTML-encode the name; shown is the encoded form
            // they should contain.
            string file = "<u>" + Site.NewCode("up") + ".txt", shown = WebUtility.HtmlEncode(file);
            Upload(site, folder, file, "hello world");
            List(site, folder);
            // "hello world" is 11 bytes in UTF-8, so the row shows 11 with the byte unit.
            Assert.Contains("11字节", Row(site, shown));
            site.Get("Page_File_Move.aspx?File_List=," + IdIn(Row(site, shown)) + ",");
            // The move page lists the chosen file's encoded name after a non-breaking space and
            // before the next tag.
            Assert.Contains("&nbsp;" + shown + "<", site.Html);
        }

        [Fact]
        public void ListSearchShareOnlyFoldersUnshareDeleteAndGoUp()
        {
            Site site = Site.LogIn();
            string folder = Name(), sub = Name(), file = Site.NewCode("li") + ".txt";
            int idF = AddFolder(site, folder);
            int idS = AddFolder(site, sub, folder);
            Upload(site, idF, file, "abc");

            site.Get(Dir + "Page_File_List.aspx");
            // The search finds the file from the unfiltered list, not only inside its folder.
            site.Click("Btn_Search", "SFile_Name", file);
            Assert.NotNull(Row(site, file));

            List(site, idF);
            int idFile = IdIn(Row(site, file));
            // Each ID is wrapped in commas, e.g. ",5,,9," for folder 5 and file 9; the share
            // button gets both a folder and a file.
            site.Click("Btn_Shara", "Del_IDList", "," + idS + ",," + idFile + ",");
            Assert.Contains("所选项目共享成功!", site.Alerts);
            site.FollowScript();
            // Only the folder gets the share icon; the file in the same selection does not.
            Assert.Contains("File_Shara.png", Row(site, sub));
            Assert.DoesNotContain("File_Shara.png", Row(site, file));
            site.Click("Btn_NoShara", "Del_IDList", "," + idS + ",");
            site.FollowScript();
            // Unsharing the folder removes its icon.
            Assert.DoesNotContain("File_Shara.png", Row(site, sub));

            site.Click("Btn_Del", "Del_IDList", "," + idFile + ",");
            Assert.Contains("所选项目删除成功!", site.Alerts);
            site.FollowScript();
            // Only the checked file is deleted; the unchecked subfolder stays.
            Assert.Null(Row(site, file));
            Assert.NotNull(Row(site, sub));

            List(site, idS);
            site.Click("Btn_Back");
            // Back from a subfolder's list returns to the list of its parent.
            Assert.Contains("Fath_ID=" + idF, site.Url.Query);
        }

        [Fact]
        public void OtherUserSeesOnlySharedFoldersAndTheirFiles()
        {
            Site admin = Site.LogIn();
            // The "<s>" prefix checks that the shared list encodes file names for the other user
            // too.
            string shared = Name(), hidden = Name(), file = "<s>" + Site.NewCode("sh") + ".txt";
            int idS = AddFolder(admin, shared);
            // This folder is never shared, so the other user must not see it.
            AddFolder(admin, hidden);
            Upload(admin, idS, file, "x");
            admin.Get(Dir + "Page_File_List.aspx");
            // Only the shared folder is shared; its file gets no mark of its own.
            admin.Click("Btn_Shara", "Del_IDList", "," + idS + ",");

            // a second user, with the password that a reset shows
            string code = Site.NewCode("fu");
            admin.Get("/SystemSet/Page_SystemUser_Add.aspx");
            admin.Select("TreeView1", "总公司");
            // This button is the one the user page uses to save the new user under the chosen
            // organisation node.
            admin.Click("Btn_Search", "Empl_Code", code, "Empl_Name", code);
            admin.Get("/SystemSet/Page_SystemUser_List.aspx?Page=1&SEmpl_Code=" + code);
            // Matching "&nbsp;code<" ties the row to the user's code cell, whose checkbox value is
            // the user ID.
            admin.Get("/SystemSet/Page_SystemUser_Add.aspx?Mech_ID=" + IdIn(Row(admin, "&nbsp;" + code + "<")));
            admin.Click("Btn_RePass");
            // The new password is read from the reset message as the word characters inside its
            // font tag.
            Site other = Site.LogIn(code, Regex.Match(admin.Html, "重置为：<font[^>]*>(\\w+)<").Groups[1].Value);

            // The other user views admin's shared items: the shared folder is listed and the
            // unshared one is not.
            other.Get("/FileManage/Page_FileShara_List.aspx?Empl_Code=admin");
            Assert.NotNull(Row(other, shared));
            Assert.Null(Row(other, hidden));
            other.Get("Page_FileShara_List.aspx?Empl_Code=admin&Fath_ID=" + idS);
            // Inside the shared folder, the other user sees its file with the name encoded.
            Assert.NotNull(Row(other, WebUtility.HtmlEncode(file)));

            // admin's folder neither opens nor changes on the other user's folder page
            other.Get("Page_FileFolder_Add.aspx?Mech_ID=" + idS);
            // Opening admin's folder for editing yields this parameter error as the only alert.
            Assert.Equal(new[] { "参数传输有误，请返回!" }, other.Alerts);
            other.FollowScript();
            other.Select("TreeView2", code);
            // The edit is posted from the other user's own tree node, but with MechIDBack set to
            // admin's folder ID and a new name.
            other.Click("Btn_Edit", "MechIDBack", idS.ToString(), "File_SaveName", "改" + shared);
            List(admin, 0);
            Assert.NotNull(Row(admin, shared));
            // Admin's root still lists the folder under its old name, so the forged edit changed
            // nothing.
            Assert.DoesNotContain("改" + shared, admin.Html);
        }

        [Fact]
        public void MoveFileAndCopyFolderWithItsContents()
        {
            Site site = Site.LogIn();
            string from = Name(), to = Name(), sub = Name(), file = Site.NewCode("mv") + ".txt", inner = Site.NewCode("in") + ".txt";
            int idFrom = AddFolder(site, from);
            int idTo = AddFolder(site, to);
            int idSub = AddFolder(site, sub, from);
            Upload(site, idFrom, file, "x");
            Upload(site, idSub, inner, "y");

            List(site, idFrom);
            // File_List takes comma-wrapped IDs; here it holds just the file.
            site.Get("Page_File_Move.aspx?File_List=," + IdIn(Row(site, file)) + ",");
            Assert.Contains(file, site.Html);
            site.Select("TreeView1", to);
            // With no MoveType given, the default choice moves the file.
            site.Click("Btn_Add");
            Assert.Contains("文件移动操作成功!", site.Alerts);
            site.FollowScript();
            List(site, idFrom);
            Assert.Null(Row(site, file));
            List(site, idTo);
            // The file has left the source folder and appears in the target.
            Assert.NotNull(Row(site, file));

            // copy: the folder stays, a copy with its file appears in the target
            site.Get("Page_File_Move.aspx?File_List=," + idSub + ",");
            site.Select("TreeView1", to);
            // Choosing RadioButton2 for MoveType copies the folder instead of moving it.
            site.Click("Btn_Add", "MoveType", "RadioButton2");
            List(site, idFrom);
            // The source still holds the subfolder with its original ID.
            Assert.Equal(idSub, IdIn(Row(site, sub)));
            List(site, idTo);
            int copy = IdIn(Row(site, sub));
            // The target holds a row of the same name with a new ID, which is the copy.
            Assert.NotEqual(idSub, copy);
            List(site, copy);
            // The copy contains the inner file, so copying takes the folder's contents along.
            Assert.NotNull(Row(site, inner));
        }

        [Fact]
        public void MoveWithNoFileListOpensWithOkDisabled()
        {
            Site site = Site.LogIn();
            site.Get(Dir + "Page_File_Move.aspx");
            Assert.Matches("<input[^>]*name=\"Btn_Add\"[^>]*disabled", site.Html);
            // A bare comma is an empty list; like no query at all, it renders the OK button
            // disabled.
            site.Get(Dir + "Page_File_Move.aspx?File_List=,");
            Assert.Matches("<input[^>]*name=\"Btn_Add\"[^>]*disabled", site.Html);
        }

        [Fact]
        public void UploadWithNoRootFolderSendsTheUserToTheMainPage()
        {
            string code = Site.NewCode("nr");
            // The user is created directly through SubInfo, without going through the pages.
            ObroLix.SubInfo sub = new ObroLix.SubInfo();
            sub.Sub_SysUser_InfoManager(code, "pw", code, "", 1, 1, 0);
            // Sets File_Status=99 on the Tbl_File_Info rows whose Empl_Code is the new code,
            // leaving the user with no usable root folder.
            sub.Sub_SysAll_InfoDel("Tbl_File_Info", "File_Status=99", "Empl_Code=@Value0", code);
            Site site = Site.LogIn(code, "pw");
            site.Get(Dir + "Page_File_Add.aspx");
            Assert.Equal(new[] { "您暂无文件管理功能" }, site.Alerts);
            // Besides that alert, the page sends the browser to the main page by script.
            Assert.Contains("window.location.href=\"/Main.aspx\"", site.Html);
        }
    }
}
