/*
 * Reads the Sys_Title app setting on the first request into a protected field that the page can
 * render.
 */
using System;
using System.Configuration;

namespace CalmeTix
{
	public class _Default : System.Web.UI.Page
	{

		protected string sSys_Title = string.Empty;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!this.Page.IsPostBack)
			{
				sSys_Title = ConfigurationSettings.AppSettings["Sys_Title"].ToString();
			}
		}
	}
}
