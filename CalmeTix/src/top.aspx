<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.top" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= sSys_Name %></title>
</head>
<body>
    <h2><%= sSys_Name %></h2>
</body>
</html>
