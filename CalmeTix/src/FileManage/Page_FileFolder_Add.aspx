<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.FileManage.Page_FileFolder_Add" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>文件夹设置</title>
    <script type="text/javascript" src="../Scripts/List.js"></script>
    <script type="text/javascript">
        function checkform() {
            if (document.getElementById("File_SaveName").value == "") { alert("请输入文件夹名称！"); return false; }
            if (document.getElementById("MechFathIDBack").value == "") { alert("请在树中选择上级文件夹！"); return false; }
            if (document.getElementById("EditOK").value == "1") { alert("上级文件夹不能是本文件夹或其下级文件夹！"); return false; }
            return true;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>文件夹设置</h3>
        <table>
            <tr>
                <td valign="top">
                    <table>
                        <tr><td>文件夹名称：</td><td><asp:TextBox ID="File_SaveName" runat="server" MaxLength="100" /></td></tr>
                        <tr><td valign="top">上级文件夹：</td><td><asp:TextBox ID="Mech_FathID" runat="server" />（在下面的树中选择）
                            <ComponentArt:TreeView ID="TreeView1" runat="server" OnNodeSelected="TreeView1_NodeSelected" /></td></tr>
                    </table>
                    <asp:TextBox ID="Empl_Code" runat="server" style="display:none" />
                    <asp:TextBox ID="MechFathIDBack" runat="server" style="display:none" />
                    <asp:TextBox ID="MechIDBack" runat="server" style="display:none" />
                    <asp:TextBox ID="EditOK" runat="server" style="display:none" />
                    <p>
                        <asp:Button ID="Btn_Add" runat="server" Text="新增" OnClick="Btn_Add_Click" />
                        <asp:Button ID="Btn_Edit" runat="server" Text="修改" OnClick="Btn_Edit_Click" />
                        <asp:Button ID="Btn_Del" runat="server" Text="删除" OnClick="Btn_Del_Click" />
                        <asp:Button ID="Btn_Cancel" runat="server" Text="取消" OnClick="Btn_Cancel_Click" />
                    </p>
                    <p><a href="Page_File_List.aspx">我的文件</a></p>
                </td>
                <td valign="top">
                    <p>点击文件夹进行编辑：</p>
                    <ComponentArt:TreeView ID="TreeView2" runat="server" OnNodeSelected="TreeView2_NodeSelected" />
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
