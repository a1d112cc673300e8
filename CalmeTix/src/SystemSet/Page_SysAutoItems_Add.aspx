<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.SystemSet.Page_SysAutoItems_Add" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>项目类别设置</title>
    <script type="text/javascript" src="../Scripts/List.js"></script>
    <script type="text/javascript">
        function checkform() {
            if (document.getElementById("Item_Name").value == "") { alert("请输入类别名称！"); return false; }
            if (document.getElementById("MechFathIDBack").value == "") { alert("请在上级类别树中选择上级类别！"); return false; }
            if (document.getElementById("EditOK").value == "1") { alert("不能选择本类别或其下级类别作为上级类别！"); return false; }
            return true;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>项目类别设置</h3>
        <table>
            <tr>
                <td valign="top">
                    <p>选择要修改的类别：</p>
                    <ComponentArt:TreeView ID="TreeView2" runat="server" OnNodeSelected="TreeView2_NodeSelected" />
                </td>
                <td valign="top">
                    <table>
                        <tr><td>类别名称：</td><td><asp:TextBox ID="Item_Name" runat="server" /></td></tr>
                        <tr><td>上级类别：</td><td><asp:TextBox ID="Mech_FathID" runat="server" />（从右侧上级类别树中选择）</td></tr>
                    </table>
                    <p>
                        <asp:Button ID="Btn_Add" runat="server" Text="添加" OnClick="Btn_Add_Click" />
                        <asp:Button ID="Btn_Edit" runat="server" Text="修改" OnClick="Btn_Edit_Click" />
                        <asp:Button ID="Btn_Del" runat="server" Text="删除" OnClick="Btn_Del_Click" />
                        <asp:Button ID="Btn_Cancel" runat="server" Text="取消" OnClick="Btn_Cancel_Click" />
                    </p>
                    <asp:TextBox ID="ItemIDBack" runat="server" style="display:none" />
                    <asp:TextBox ID="MechFathIDBack" runat="server" style="display:none" />
                    <asp:TextBox ID="MechIDBack" runat="server" style="display:none" />
                    <asp:TextBox ID="EditOK" runat="server" style="display:none" />
                </td>
                <td valign="top">
                    <p>上级类别：</p>
                    <ComponentArt:TreeView ID="TreeView1" runat="server" OnNodeSelected="TreeView1_NodeSelected" />
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
