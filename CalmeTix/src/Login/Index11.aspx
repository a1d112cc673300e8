<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.Login.Index11" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= sSys_Title %></title>
    <script type="text/javascript">
        function checkform() {
            if (document.getElementById("User_Name").value == "") { alert("请输入用户名！"); return false; }
            if (document.getElementById("User_Pass").value == "") { alert("请输入密码！"); return false; }
            return true;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3><%= sSys_Title %></h3>
        <p>用户名：<asp:TextBox ID="User_Name" runat="server" /></p>
        <p>密　码：<asp:TextBox ID="User_Pass" runat="server" TextMode="Password" /></p>
        <asp:Button ID="Btn_Log" runat="server" Text="登录" OnClick="Btn_Log_Click" />
    </form>
</body>
</html>
