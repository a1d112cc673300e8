<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.SystemSet.Page_SysMenu_Add" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>菜单管理</title>
    <script type="text/javascript">
        function checkform() {
            if (!/^\d+$/.test(document.getElementById("Menu_No").value)) { alert("请输入数字序号！"); return false; }
            if (document.getElementById("Menu_NameNew").value == "") { alert("请输入菜单名称！"); return false; }
            if (document.getElementById("MechFathIDBack").value == "") { alert("请在树中选择上级菜单！"); return false; }
            if (document.getElementById("EditOK").value == "1") { alert("上级菜单不能是本菜单或其下级菜单！"); return false; }
            return true;
        }
        function winconfirm() {
            return confirm("确定要删除该菜单及其下级菜单吗？");
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>菜单管理</h3>
        <table>
            <tr>
                <td valign="top">
                    <table>
                        <tr><td>菜单分组：</td><td><asp:DropDownList ID="Menu_Order" runat="server">
                            <asp:ListItem Value="0">0</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem>
                            <asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem>
                            <asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem>
                            <asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem>
                            <asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem>
                        </asp:DropDownList></td></tr>
                        <tr><td>菜单类型：</td><td><asp:DropDownList ID="Menu_Menu" runat="server">
                            <asp:ListItem Value="0">类别</asp:ListItem><asp:ListItem Value="1">菜单项</asp:ListItem>
                        </asp:DropDownList></td></tr>
                        <tr><td>序号：</td><td><asp:TextBox ID="Menu_No" runat="server" MaxLength="9" /></td></tr>
                        <tr><td>菜单名称：</td><td><asp:TextBox ID="Menu_NameNew" runat="server" MaxLength="50" /></td></tr>
                        <tr><td>链接地址：</td><td><asp:TextBox ID="Menu_UrlNew" runat="server" MaxLength="500" /></td></tr>
                        <tr><td valign="top">上级菜单：</td><td><asp:TextBox ID="Mech_FathID" runat="server" />（在下面的树中选择）
                            <ComponentArt:TreeView ID="TreeView1" runat="server" OnNodeSelected="TreeView1_NodeSelected" /></td></tr>
                    </table>
                    <asp:TextBox ID="MechFathIDBack" runat="server" style="display:none" />
                    <asp:TextBox ID="MechIDBack" runat="server" style="display:none" />
                    <asp:TextBox ID="EditOK" runat="server" style="display:none" />
                    <p>
                        <asp:Button ID="Btn_Add" runat="server" Text="新增" OnClick="Btn_Add_Click" />
                        <asp:Button ID="Btn_Edit" runat="server" Text="修改" OnClick="Btn_Edit_Click" />
                        <asp:Button ID="Btn_Del" runat="server" Text="删除" OnClick="Btn_Del_Click" />
                        <asp:Button ID="Btn_Cancel" runat="server" Text="取消" OnClick="Btn_Cancel_Click" />
                    </p>
                </td>
                <td valign="top">
                    <p>点击菜单进行编辑：</p>
                    <ComponentArt:TreeView ID="TreeView2" runat="server" OnNodeSelected="TreeView2_NodeSelected" />
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
