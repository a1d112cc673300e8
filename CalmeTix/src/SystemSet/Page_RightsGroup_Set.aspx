<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.SystemSet.Page_RightsGroup_Set" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>权限设置</title>
    <script type="text/javascript">
        // Del_IDList holds the checked menu IDs as 1,12 (the format of RGroup_RList).
        function checkOne(box) {
            var ids = [];
            var boxes = document.getElementsByTagName("input");
            for (var i = 0; i < boxes.length; i++) {
                if (boxes[i].type == "checkbox" && boxes[i].name.indexOf("User_IDCheck:") == 0 && boxes[i].checked) ids.push(boxes[i].value);
            }
            document.getElementById("Del_IDList").value = ids.join(",");
        }
        function checkform() {
            if (document.getElementById("RGroupIDBack").value == "") { alert("请选择权限组！"); return false; }
            return true;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>权限设置</h3>
        <p>权限组：<asp:DropDownList ID="RGroup_ID" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RGroup_ID_SelectedIndexChanged" /></p>
        <%= sMenu_List %>
        <asp:TextBox ID="Del_IDList" runat="server" style="display:none" />
        <asp:TextBox ID="RGroupIDBack" runat="server" style="display:none" />
        <p><asp:Button ID="Btn_Set" runat="server" Text="保存" OnClick="Btn_Set_Click" /></p>
    </form>
</body>
</html>
