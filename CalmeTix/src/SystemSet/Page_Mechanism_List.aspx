<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.SystemSet.Page_Mechanism_List" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>机构列表</title>
    <script type="text/javascript" src="../Scripts/List.js"></script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>机构列表</h3>
        <table>
            <tr>
                <td valign="top">
                    <p>机构编码：<asp:TextBox ID="SMech_Code" runat="server" />
                        机构名称：<asp:TextBox ID="SMech_Name" runat="server" />
                        所属机构：<asp:TextBox ID="SMech_FathName" runat="server" />（在右边的树中选择）
                        <asp:Button ID="Btn_Search" runat="server" Text="查询" OnClick="Btn_Search_Click" /></p>
                    <asp:Label ID="ShowInfo" runat="server" />
                    <asp:TextBox ID="SMechFathIDBack" runat="server" style="display:none" />
                    <asp:TextBox ID="Del_IDList" runat="server" style="display:none" />
                    <p><asp:Button ID="Btn_Del" runat="server" Text="删除所选" OnClick="Btn_Del_Click" /></p>
                </td>
                <td valign="top">
                    <ComponentArt:TreeView ID="TreeView1" runat="server" OnNodeSelected="TreeView1_NodeSelected" />
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
