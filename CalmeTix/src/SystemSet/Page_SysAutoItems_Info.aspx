<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.SystemSet.Page_SysAutoItems_Info" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>项目类别列表</title>
    <script type="text/javascript" src="../Scripts/List.js"></script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>项目类别列表</h3>
        <table>
            <tr>
                <td valign="top">
                    <p>
                        类别名称：<asp:TextBox ID="Item_Name" runat="server" />
                        所属类别：<asp:TextBox ID="SMech_FathName" runat="server" />（从右侧类别树中选择）
                        <asp:Button ID="Btn_Search" runat="server" Text="查询" OnClick="Btn_Search_Click" />
                    </p>
                    <asp:Label ID="ShowInfo" runat="server" />
                    <p><asp:Button ID="Btn_Del" runat="server" Text="删除所选" OnClick="Btn_Del_Click" /></p>
                    <asp:TextBox ID="SMechFathIDBack" runat="server" style="display:none" />
                    <asp:TextBox ID="Del_IDList" runat="server" style="display:none" />
                </td>
                <td valign="top">
                    <ComponentArt:TreeView ID="TreeView1" runat="server" OnNodeSelected="TreeView1_NodeSelected" />
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
