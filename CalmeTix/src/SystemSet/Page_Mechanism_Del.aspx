<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.SystemSet.Page_Mechanism_Del" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>删除机构</title>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>删除机构</h3>
        <asp:Label ID="ShowInfo" runat="server" />
        <p>下级机构：
            <asp:DropDownList ID="Son_MechType" runat="server">
                <asp:ListItem Value="1" Text="连同所有下级机构一起删除" />
                <asp:ListItem Value="0" Text="只删除本机构，下级机构移到上级机构下" />
            </asp:DropDownList>
        </p>
        <asp:TextBox ID="MechIDBack" runat="server" style="display:none" />
        <p>
            <asp:Button ID="Btn_Del" runat="server" Text="删除" OnClick="Btn_Del_Click" />
            <asp:Button ID="Btn_Cancel" runat="server" Text="取消" OnClick="Btn_Cancel_Click" />
        </p>
    </form>
</body>
</html>
