<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.SystemSet.Page_Mechanism_Add" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>机构维护</title>
    <script type="text/javascript" src="../Scripts/List.js"></script>
    <script type="text/javascript">
        function checkform() {
            if (document.getElementById("Mech_Code").value == "") { alert("请输入机构编码！"); return false; }
            if (document.getElementById("Mech_Name").value == "") { alert("请输入机构名称！"); return false; }
            if (document.getElementById("MechFathIDBack").value == "") { alert("请在树中选择上级机构！"); return false; }
            if (document.getElementById("EditOK").value == "1") { alert("上级机构不能是本机构或其下级机构！"); return false; }
            return true;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>机构维护</h3>
        <table>
            <tr>
                <td valign="top">
                    <table>
                        <tr><td>机构编码：</td><td><asp:TextBox ID="Mech_Code" runat="server" MaxLength="50" /></td></tr>
                        <tr><td>机构名称：</td><td><asp:TextBox ID="Mech_Name" runat="server" MaxLength="50" /></td></tr>
                        <tr><td valign="top">上级机构：</td><td><asp:TextBox ID="Mech_FathID" runat="server" />（在下面的树中选择）
                            <ComponentArt:TreeView ID="TreeView1" runat="server" OnNodeSelected="TreeView1_NodeSelected" /></td></tr>
                        <tr><td>机构地址：</td><td><asp:TextBox ID="Mech_Address" runat="server" MaxLength="500" /></td></tr>
                        <tr><td>负责人：</td><td><asp:TextBox ID="Mech_Manager" runat="server" MaxLength="50" /></td></tr>
                        <tr><td>联系电话：</td><td><asp:TextBox ID="Mech_Tel" runat="server" MaxLength="50" /></td></tr>
                        <tr><td>电子邮箱：</td><td><asp:TextBox ID="Mech_Mail" runat="server" MaxLength="50" /></td></tr>
                        <tr><td valign="top">备注：</td><td><textarea id="Mech_MarkInfo" runat="server" rows="4" cols="40"></textarea></td></tr>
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
                    <p>点击机构进行编辑：</p>
                    <ComponentArt:TreeView ID="TreeView2" runat="server" OnNodeSelected="TreeView2_NodeSelected" />
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
