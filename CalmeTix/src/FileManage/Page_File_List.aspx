<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalmeTix.FileManage.Page_File_List" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>我的文件</title>
    <script type="text/javascript" src="../Scripts/List.js"></script>
    <script type="text/javascript">
        // Del_IDList holds every checked row as ",id,"; folders remembers which of them are folders (type 0).
        var folders = ",";

        function checkOne(box, type) {
            var list = document.getElementById("Del_IDList");
            list.value = list.value.replace("," + box.value + ",", "");
            folders = folders.replace("," + box.value + ",", ",");
            if (box.checked) {
                list.value += "," + box.value + ",";
                if (type == 0) folders += box.value + ",";
            }
        }

        // A click on the row, beside its box, checks or unchecks the box; the "go up" rows have none.
        function pickrow(row, type) {
            var box = row.getElementsByTagName("input")[0];
            if (!box || (window.event && window.event.target == box)) return;
            box.checked = !box.checked;
            checkOne(box, type);
        }

        function checkShara() {
            if (folders == ",") { alert("请选择要共享的文件夹（只有文件夹可以共享）！"); return false; }
            return true;
        }

        function checkNoShara() {
            if (folders == ",") { alert("请选择要去共享的文件夹（只有文件夹可以共享）！"); return false; }
            return true;
        }

        function moveFiles() {
            var list = document.getElementById("Del_IDList").value;
            if (list == "") { alert("请选择要移动或复制的项目！"); return false; }
            window.location.href = "Page_File_Move.aspx?File_List=" + encodeURIComponent(list);
            return false;
        }

        // The rows come unchecked from the server: start with nothing picked, also after a search.
        window.onload = function () {
            var boxes = document.getElementsByTagName("input");
            for (var i = 0; i < boxes.length; i++) if (boxes[i].type == "checkbox") boxes[i].checked = false;
            document.getElementById("Del_IDList").value = "";
        };
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>我的文件</h3>
        <p>当前位置：<%= sFile_PathStr %></p>
        <p>文件名：<asp:TextBox ID="SFile_Name" runat="server" />
            <asp:Button ID="Btn_Search" runat="server" Text="查询" OnClick="Btn_Search_Click" /></p>
        <asp:Label ID="ShowInfo" runat="server" />
        <asp:TextBox ID="Del_IDList" runat="server" style="display:none" />
        <asp:TextBox ID="FathIDBack" runat="server" style="display:none" />
        <p>
            <asp:Button ID="Btn_Shara" runat="server" Text="共享" OnClick="Btn_Shara_Click" />
            <asp:Button ID="Btn_NoShara" runat="server" Text="取消共享" OnClick="Btn_NoShara_Click" />
            <asp:Button ID="Btn_Del" runat="server" Text="删除所选" OnClick="Btn_Del_Click" />
            <asp:Button ID="Btn_Back" runat="server" Text="返回上级" OnClick="Btn_Back_Click" />
        </p>
        <p>
            <a href="Page_File_Add.aspx?Mech_ID=<%= FathIDBack.Text %>">上传文件到此文件夹</a> |
            <a href="Page_FileFolder_Add.aspx">文件夹设置</a> |
            <a href="#" onclick="return moveFiles();">移动或复制所选</a>
        </p>
    </form>
</body>
</html>
