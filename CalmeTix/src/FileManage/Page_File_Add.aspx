<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.FileManage.Page_File_Add" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>上传文件</title>
</head>
<body>
    <form id="Form1" runat="server" enctype="multipart/form-data">
        <h3>上传文件</h3>
        <p>文件：<Upload:InputFile ID="AttachFile" runat="server" /></p>
        <Upload:ProgressBar ID="pbProgressBar" runat="server" />
        <asp:TextBox ID="MechIDBack" runat="server" style="display:none" />
        <asp:TextBox ID="Empl_Code" runat="server" style="display:none" />
        <p><asp:Button ID="Upload" runat="server" Text="上传" OnClick="Upload_Click" /></p>
        <p><a href="Page_File_List.aspx?Fath_ID=<%= MechIDBack.Text %>">返回文件列表</a></p>
    </form>
</body>
</html>
