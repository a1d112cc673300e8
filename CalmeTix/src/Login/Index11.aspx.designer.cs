namespace CalmeTix.Login
{
    public partial class Index11
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.TextBox User_Name;
        protected global::System.Web.UI.WebControls.TextBox User_Pass;
        protected global::System.Web.UI.WebControls.Button Btn_Log;
    }
}
