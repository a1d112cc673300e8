/*
 * On the first request, reads the Sys_Name setting into a field the page can render. It then takes
 * the user code from the login name and looks up that user's name, position and Empl_MethID in
 * Tbl_SysUser_Info. Only sSys_Name outlives the handler; the looked-up values stay in locals.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;

namespace CalmeTix
{
	public class top : System.Web.UI.Page
	{
		private ObroLix.SubInfo mySub = new ObroLix.SubInfo();

        protected string sSys_Name = string.Empty;

        protected void Page_Load(object sender, System.EventArgs e)
        {
			string username;
			string Empl_Code, Empl_Name, Empl_Position;
            int Mech_ID;

            string[] myArr_Field1;
            if (!this.Page.IsPostBack)
            {
				DataSet myDataSet = new DataSet();

				username = User.Identity.Name.ToString();
				Empl_Code = "";
				Empl_Name = "";
				Empl_Position = "";
                sSys_Name = System.Configuration.ConfigurationSettings.AppSettings["Sys_Name"].ToString();
                Mech_ID = 0;

				// The code is the text before the first underscore; a name with no underscore is
				// used whole.
				myArr_Field1 = username.Split('_');
				Empl_Code = myArr_Field1[0].ToString();

				myDataSet = mySub.Page_GetData("Tbl_SysUser_Info", "*", "ID", 1, 1, 0, 1, " Empl_Status!=99 and Empl_Code='" + Empl_Code.ToString().Replace("'", "''") + "'");
				if (myDataSet.Tables[0].Rows.Count != 0)
				{
					Empl_Name = myDataSet.Tables[0].Rows[0]["Empl_Name"].ToString();
					Empl_Position = myDataSet.Tables[0].Rows[0]["Empl_Position"].ToString();
					// int.Parse throws if Empl_MethID is empty or not an integer.
					Mech_ID = int.Parse(myDataSet.Tables[0].Rows[0]["Empl_MethID"].ToString());
				}
            }
        }
	}
}
