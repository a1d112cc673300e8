<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.FileManage.Page_FileFolder_Del" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>删除文件夹</title>
    <script type="text/javascript">
        function winconfirm() {
            return confirm("确定要删除该文件夹及其下所有文件夹和文件吗？");
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>删除文件夹</h3>
        <asp:Label ID="ShowInfo" runat="server" />
        <asp:TextBox ID="MechIDBack" runat="server" style="display:none" />
        <p>
            <asp:Button ID="Btn_Del" runat="server" Text="删除" OnClick="Btn_Del_Click" />
            <asp:Button ID="Btn_Cancel" runat="server" Text="取消" OnClick="Btn_Cancel_Click" />
        </p>
    </form>
</body>
</html>
