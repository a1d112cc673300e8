<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.SystemSet.Page_SystemUser_Add" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>用户维护</title>
    <script type="text/javascript">
        function checkform() {
            if (document.getElementById("Empl_Code").value == "") { alert("请输入登录账号！"); return false; }
            if (document.getElementById("Empl_Name").value == "") { alert("请输入用户姓名！"); return false; }
            if (document.getElementById("SMechFathIDBack").value == "") { alert("请在机构树中选择所在机构！"); return false; }
            return true;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>用户维护</h3>
        <table>
            <tr>
                <td valign="top">
                    <table>
                        <tr><td>登录账号：</td><td><asp:TextBox ID="Empl_Code" runat="server" /></td></tr>
                        <tr><td>用户姓名：</td><td><asp:TextBox ID="Empl_Name" runat="server" /></td></tr>
                        <tr><td>用户职位：</td><td><asp:TextBox ID="Empl_Position" runat="server" /></td></tr>
                        <tr><td>所在机构：</td><td><asp:TextBox ID="SMech_FathName" runat="server" />（从右侧机构树中选择）</td></tr>
                        <tr><td>权限组：</td><td><asp:DropDownList ID="RGroup_ID" runat="server" /></td></tr>
                    </table>
                    <p>
                        <asp:Button ID="Btn_Search" runat="server" Text="添加" OnClick="Btn_Search_Click" />
                        <asp:Button ID="Btn_Edit" runat="server" Text="修改" OnClick="Btn_Edit_Click" />
                        <asp:Button ID="Btn_RePass" runat="server" Text="重置密码" OnClick="Btn_RePass_Click" />
                        <asp:Button ID="Btn_Cancel" runat="server" Text="取消" OnClick="Btn_Cancel_Click" />
                    </p>
                    <p><asp:Label ID="Lab_Show" runat="server" /></p>
                    <asp:TextBox ID="SMechFathIDBack" runat="server" style="display:none" />
                    <asp:TextBox ID="UserIDBack" runat="server" style="display:none" />
                </td>
                <td valign="top">
                    <ComponentArt:TreeView ID="TreeView1" runat="server" OnNodeSelected="TreeView1_NodeSelected" />
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
