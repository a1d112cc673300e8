<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.SystemSet.Page_RightsGroup_Add" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>权限组维护</title>
    <script type="text/javascript">
        function checkform() {
            if (document.getElementById("RGroup_Name").value == "") { alert("请输入权限组名称！"); return false; }
            return true;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>权限组维护</h3>
        <p>权限组名称：<asp:TextBox ID="RGroup_Name" runat="server" MaxLength="50" /></p>
        <asp:TextBox ID="RGroupIDBack" runat="server" style="display:none" />
        <p>
            <asp:Button ID="Btn_Add" runat="server" Text="新增" OnClick="Btn_Add_Click" />
            <asp:Button ID="Btn_Edit" runat="server" Text="修改" OnClick="Btn_Edit_Click" OnClientClick="return checkform()" />
            <asp:Button ID="Btn_Cancel" runat="server" Text="取消" OnClick="Btn_Cancel_Click" />
        </p>
    </form>
</body>
</html>
