/*
 * Fills two labels with the signed-in user's department name and display name. On the first GET
 * the employee code is taken from the first '_' part of the login name, and the system title is
 * read from configuration into sSys_Title. The user row found by that code supplies the values
 * passed to SubInfo's name lookups.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace CalmeTix
{
    public class bottom : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Label Lab_DeptShow;
        protected System.Web.UI.WebControls.Label Lab_UserShow;

        private ObroLix.SubInfo mySub = new ObroLix.SubInfo();
        protected string sSys_Title = string.Empty;
        private string sEmpl_Code = string.Empty;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                string UsrName = User.Identity.Name.ToString();
                string[] arrUsrName = UsrName.Split('_');
                sEmpl_Code = arrUsrName[0].ToString ();

                sSys_Title = ConfigurationSettings.AppSettings["Sys_Name"].ToString();

                //获取用户数据
                DataSet user_DataSet = new DataSet();
                // Single quotes in the code are doubled because it is placed in SQL text; when no
                // user matches, both labels keep their markup values.
                user_DataSet = mySub.Page_GetData("Tbl_SysUser_Info", "*", "ID", 1, 1, 0, 1, 
                    " Empl_Code='" + sEmpl_Code.Replace("'", "''") + "'");
                if (user_DataSet.Tables[0].Rows.Count != 0)
                {
                    // Empl_MethID is parsed as Int32, so a null or non-numeric value throws here.
                    Lab_DeptShow.Text = Server.HtmlEncode(mySub.Sub_Mech_GetNameByID(Int32.Parse(user_DataSet.Tables[0].Rows[0]["Empl_MethID"].ToString())));
                    Lab_UserShow.Text = mySub.Sub_Manager_GetNameByCode(user_DataSet.Tables[0].Rows[0]["Empl_Code"].ToString());
                }
            }
        }
    }
}
