<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.bottom" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= sSys_Title %></title>
</head>
<body>
    <%= sSys_Title %>&nbsp;&nbsp;机构：<asp:Label ID="Lab_DeptShow" runat="server" />&nbsp;&nbsp;用户：<asp:Label ID="Lab_UserShow" runat="server" />
</body>
</html>
