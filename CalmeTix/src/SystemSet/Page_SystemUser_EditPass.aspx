<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.SystemSet.Page_SystemUser_EditPass" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>修改密码</title>
    <script type="text/javascript">
        function checkform() {
            if (document.getElementById("Pass_Old").value == "") { alert("请输入原密码！"); return false; }
            if (document.getElementById("Pass_New").value == "") { alert("请输入新密码！"); return false; }
            if (document.getElementById("Pass_NewAgain").value == "") { alert("请再次输入新密码！"); return false; }
            if (document.getElementById("Pass_New").value != document.getElementById("Pass_NewAgain").value) { alert("两次输入的新密码不一致！"); return false; }
            return true;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>修改密码</h3>
        <table>
            <tr><td>原密码：</td><td><asp:TextBox ID="Pass_Old" runat="server" TextMode="Password" /></td></tr>
            <tr><td>新密码：</td><td><asp:TextBox ID="Pass_New" runat="server" TextMode="Password" /></td></tr>
            <tr><td>确认新密码：</td><td><asp:TextBox ID="Pass_NewAgain" runat="server" TextMode="Password" /></td></tr>
        </table>
        <p>
            <asp:Button ID="Btn_Add" runat="server" Text="确定" OnClick="Btn_Add_Click" />
            <asp:Button ID="Btn_Cancel" runat="server" Text="取消" OnClientClick="document.getElementById('Form1').reset(); return false;" />
        </p>
    </form>
</body>
</html>
