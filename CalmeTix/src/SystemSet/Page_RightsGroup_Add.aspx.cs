/*
 * Adds or edits one Tbl_RightGroup_Info row, a rights group described only by its name. A Mech_ID
 * query value switches the page to edit mode: it loads the name, keeps the id in RGroupIDBack and
 * shows Btn_Edit instead of Btn_Add. Both buttons call Sub_RightGroup_InfoManager with the name,
 * passing 0 on the add path or the stored id on the edit path. Each then alerts and returns to the
 * empty add form.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace CalmeTix.SystemSet
{
    public class Page_RightsGroup_Add : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.TextBox RGroup_Name;
        protected System.Web.UI.WebControls.Button Btn_Add;
        protected System.Web.UI.WebControls.Button Btn_Edit;
        protected System.Web.UI.WebControls.TextBox RGroupIDBack;

        private ObroLix.SubInfo mySub = new ObroLix.SubInfo();
        
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The add button posts back only when the client checkform script returns true.
            Btn_Add.Attributes.Add("OnClick", "return checkform()");
            if (!this.Page.IsPostBack)
            {
                int iRGroup_ID = 0;
                // The group id arrives under the Mech_ID query key; without it the page stays in
                // add mode.
                if (Request["Mech_ID"] != null && Request["Mech_ID"].Length > 0)
                {
                    iRGroup_ID = int.Parse(mySub.GetRightPara(1, "Mech_ID"));
                    Btn_Edit.Visible = true;
                    RGroupIDBack.Text = iRGroup_ID.ToString();

                    Btn_Add.Visible = false;
                    Btn_Edit.Visible = true;

                    ShowRGroupInfo(iRGroup_ID);
                }
                else
                {
                    Btn_Edit.Visible = false;
                    Btn_Add.Visible = true;
                }
            }
        }
        private void ShowRGroupInfo(int iRGroup_ID)
        {
            DataSet ds = new DataSet();
            // Reads the single row with this ID. If no row exists, the user is sent back to the
            // add form with an error alert.
            ds = mySub.Page_GetData("Tbl_RightGroup_Info", "*", "ID", 1, 1, 0, 1, " ID=" + iRGroup_ID.ToString());
            if (ds.Tables[0].Rows.Count != 0)
            {
                RGroup_Name.Text = ds.Tables[0].Rows[0]["RGroup_Name"].ToString();
            }
            else
            {
                Alert_GoURL("参数传输有误，请返回!", "Page_RightsGroup_Add.aspx");
            }
        }
        protected void Btn_Add_Click(object sender, System.EventArgs e)
        {
            mySub.Sub_RightGroup_InfoManager(RGroup_Name.Text.ToString(), 0);
            Alert_GoURL("权限组信息新增成功！", "Page_RightsGroup_Add.aspx");
        }
        /// <summary>
        /// Response.End ends the request right after the script, so nothing a caller does after
        /// this call runs.
        /// </summary>
        private void Alert_GoURL(string alermStr, string goUrl)
        {
            Response.Write("<script language=\"JavaScript\">\r\n");
            Response.Write("<!--\r\n");
            Response.Write("//\r\n");
            Response.Write("alert (\"" + alermStr + "\");\r\n");
            Response.Write("window.location.href=\"" + goUrl + "\";\r\n");
            Response.Write("//-->\r\n");
            Response.Write("</script>\r\n");
            Response.End();
        }
        protected void Btn_Edit_Click(object sender, System.EventArgs e)
        {
            mySub.Sub_RightGroup_InfoManager(RGroup_Name.Text.ToString(), int.Parse(RGroupIDBack.Text.ToString()));
            Alert_GoURL("权限组信息修改成功！", "Page_RightsGroup_Add.aspx");
        }
        /// <summary>
        /// Redirecting without a query string drops Mech_ID, so the page reopens in add mode.
        /// </summary>
        protected void Btn_Cancel_Click(object sender, System.EventArgs e)
        {
            Response.Redirect("Page_RightsGroup_Add.aspx");
        }
    }
}
