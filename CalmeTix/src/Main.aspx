<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>主页</title>
</head>
<body>
    <h3>系统设置</h3>
    <ul>
        <li><a href="SystemSet/Page_Mechanism_Add.aspx">机构设置</a> | <a href="SystemSet/Page_Mechanism_List.aspx">机构列表</a></li>
        <li><a href="SystemSet/Page_RightsGroup_Add.aspx">权限组设置</a> | <a href="SystemSet/Page_RightsGroup_List.aspx">权限组列表</a> | <a href="SystemSet/Page_RightsGroup_Set.aspx">权限分配</a></li>
        <li><a href="SystemSet/Page_SysMenu_Add.aspx">系统菜单</a></li>
        <li><a href="SystemSet/Page_SysAutoItems_Add.aspx">项目类别设置</a> | <a href="SystemSet/Page_SysAutoItems_Info.aspx">项目类别列表</a></li>
        <li><a href="SystemSet/Page_SystemUser_Add.aspx">用户设置</a> | <a href="SystemSet/Page_SystemUser_List.aspx">用户列表</a> | <a href="SystemSet/Page_SystemUser_EditPass.aspx">修改密码</a></li>
    </ul>
    <h3>文件管理</h3>
    <ul>
        <li><a href="FileManage/Page_File_List.aspx">我的文件</a> | <a href="FileManage/Page_FileFolder_Add.aspx">文件夹设置</a> | <a href="FileManage/Page_File_Add.aspx">上传文件</a></li>
    </ul>
    <form method="get" action="FileManage/Page_FileShara_List.aspx">
        查看共享文件夹，用户账号：<input type="text" name="Empl_Code" />
        <input type="submit" value="打开" />
    </form>
</body>
</html>
