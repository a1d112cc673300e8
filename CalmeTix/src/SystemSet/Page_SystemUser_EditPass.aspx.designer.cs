namespace CalmeTix.SystemSet
{
    public partial class Page_SystemUser_EditPass
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.TextBox Del_IDList;
        protected global::System.Web.UI.WebControls.TextBox Pass_Old;
        protected global::System.Web.UI.WebControls.TextBox Pass_New;
        protected global::System.Web.UI.WebControls.TextBox Pass_NewAgain;
        protected global::System.Web.UI.WebControls.Button Btn_Add;
        protected global::System.Web.UI.WebControls.Button Btn_Cancel;
    }
}
