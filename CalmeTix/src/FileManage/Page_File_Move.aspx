<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.FileManage.Page_File_Move" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>移动或复制</title>
    <script type="text/javascript">
        function checkform() {
            if (document.getElementById("MechFathIDBack").value == "") { alert("请在树中选择目标文件夹！"); return false; }
            return true;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>移动或复制</h3>
        <asp:Label ID="Lbl_FileShow" runat="server" />
        <p>目标文件夹：<asp:TextBox ID="Mech_FathID" runat="server" ReadOnly="true" />（在下面的树中选择）</p>
        <ComponentArt:TreeView ID="TreeView1" runat="server" OnNodeSelected="TreeView1_NodeSelected" />
        <p>
            <asp:RadioButton ID="RadioButton1" runat="server" GroupName="MoveType" Text="移动" />
            <asp:RadioButton ID="RadioButton2" runat="server" GroupName="MoveType" Text="复制" />
        </p>
        <asp:TextBox ID="Empl_Code" runat="server" style="display:none" />
        <asp:TextBox ID="File_ListString" runat="server" style="display:none" />
        <asp:TextBox ID="FathIDBack" runat="server" style="display:none" />
        <asp:TextBox ID="MechFathIDBack" runat="server" style="display:none" />
        <p>
            <asp:Button ID="Btn_Add" runat="server" Text="确定" OnClick="Btn_Add_Click" />
            <asp:Button ID="Btn_Cancel" runat="server" Text="取消" OnClick="Btn_Cancel_Click"
                OnClientClick="window.location.href='Page_File_List.aspx?Fath_ID=' + document.getElementById('FathIDBack').value; return false;" />
        </p>
    </form>
</body>
</html>
