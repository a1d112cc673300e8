<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.SystemSet.Page_RightsGroup_List" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>权限组列表</title>
    <script type="text/javascript" src="../Scripts/List.js"></script>
    <script type="text/javascript">
        // Opens the one checked group in Page_RightsGroup_Add.
        function editOne() {
            var ids = document.getElementById("Del_IDList").value.split(",").filter(function (s) { return s != ""; });
            if (ids.length != 1) { alert("请选择一个权限组！"); return; }
            window.location.href = "Page_RightsGroup_Add.aspx?Mech_ID=" + ids[0];
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>权限组列表</h3>
        <asp:Label ID="ShowInfo" runat="server" />
        <asp:TextBox ID="Del_IDList" runat="server" style="display:none" />
        <p>
            <input type="button" value="修改所选" onclick="editOne()" />
            <asp:Button ID="Btn_Del" runat="server" Text="删除所选" OnClick="Btn_Del_Click" />
        </p>
    </form>
</body>
</html>
