<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.SystemSet.Page_SystemUser_List" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>用户列表</title>
    <script type="text/javascript" src="../Scripts/List.js"></script>
    <script type="text/javascript">
        // The rows open no user: edit the one checked user on Page_SystemUser_Add.
        function edituser() {
            var ids = document.getElementById("Del_IDList").value.match(/\d+/g);
            if (ids == null || ids.length != 1) { alert("请选择一个用户！"); return false; }
            window.location.href = "Page_SystemUser_Add.aspx?Mech_ID=" + ids[0];
            return false;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>用户列表</h3>
        <table>
            <tr>
                <td valign="top">
                    <p>
                        登录账号：<asp:TextBox ID="Empl_Code" runat="server" />
                        用户姓名：<asp:TextBox ID="Empl_Name" runat="server" />
                    </p>
                    <p>
                        所在机构：<asp:TextBox ID="SMech_FathName" runat="server" />（从右侧机构树中选择）
                        权限组：<asp:DropDownList ID="RGroup_ID" runat="server" />
                        <asp:Button ID="Btn_Search" runat="server" Text="查询" OnClick="Btn_Search_Click" />
                    </p>
                    <asp:Label ID="ShowInfo" runat="server" />
                    <p>
                        <input type="button" value="修改" onclick="return edituser();" />
                        <asp:Button ID="Btn_Del" runat="server" Text="删除所选" OnClick="Btn_Del_Click" />
                    </p>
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
