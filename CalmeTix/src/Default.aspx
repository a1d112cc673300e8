<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix._Default" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Frameset//EN" "http://www.w3.org/TR/html4/frameset.dtd">
<html>
<head>
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
    <title><%= sSys_Title %></title>
</head>
<frameset rows="60,*,30">
    <frame src="top.aspx" name="topFrame" />
    <frame src="Main.aspx" name="mainFrame" />
    <frame src="bottom.aspx" name="bottomFrame" />
</frameset>
</html>
