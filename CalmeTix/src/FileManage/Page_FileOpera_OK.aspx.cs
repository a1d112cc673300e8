/*
 * An empty page class whose load handler adds nothing to base page behavior.
 */
using System;

namespace CalmeTix.FileManage
{
	public class Page_FileOpera_OK : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
