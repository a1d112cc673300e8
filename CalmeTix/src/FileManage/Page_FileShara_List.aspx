<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.FileManage.Page_FileShara_List" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>共享文件夹</title>
    <script type="text/javascript">
        // The rows call these; the shared view is read-only, so a pick does nothing.
        function checkOne(box, type) { }
        function pickrow(row, type) { }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>共享文件夹</h3>
        <p>当前位置：<%= sFile_PathStr %></p>
        <p>文件名：<asp:TextBox ID="SFile_Name" runat="server" />
            <asp:Button ID="Btn_Search" runat="server" Text="查询" OnClick="Btn_Search_Click" /></p>
        <asp:Label ID="ShowInfo" runat="server" />
        <asp:TextBox ID="FathIDBack" runat="server" style="display:none" />
        <asp:TextBox ID="EmplCodeBack" runat="server" style="display:none" />
        <p><asp:Button ID="Btn_Back" runat="server" Text="返回" OnClick="Btn_Back_Click" /></p>
    </form>
</body>
</html>
