namespace CalmeTix.SystemSet
{
    public partial class Page_SystemUser_List
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.Button Btn_Del;
        protected global::System.Web.UI.WebControls.Button Btn_Back;
        protected global::System.Web.UI.WebControls.TextBox Del_IDList;
        protected global::System.Web.UI.WebControls.TextBox SMechFathIDBack;
        protected global::System.Web.UI.WebControls.TextBox Empl_Code;
        protected global::System.Web.UI.WebControls.TextBox Empl_Name;
        protected global::System.Web.UI.WebControls.TextBox SMech_FathName;
        protected global::ComponentArt.Web.UI.TreeView TreeView1;
        protected global::System.Web.UI.WebControls.DropDownList RGroup_ID;
        protected global::System.Web.UI.WebControls.Button Btn_Search;
        protected global::System.Web.UI.WebControls.Label ShowInfo;
    }
}
