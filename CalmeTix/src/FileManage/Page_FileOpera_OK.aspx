<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.FileManage.Page_FileOpera_OK" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>操作成功</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>操作成功</h3>
        <p><a href="Page_File_List.aspx">返回我的文件</a></p>
    </form>
</body>
</html>
