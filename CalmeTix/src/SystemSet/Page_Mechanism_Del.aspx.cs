/*
 * Shows one Tbl_Mech_Info record read-only and lets the user confirm its removal. The first GET
 * needs a Mech_ID query value. It keeps that value in MechIDBack and renders the record as an HTML
 * table into ShowInfo. Without the value, the browser is sent back to the list page. On postback
 * the id comes from MechIDBack: Btn_Del passes it with the chosen Son_MechType value to SubInfo,
 * while Btn_Cancel returns to the add page for the same record.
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
    public class Page_Mechanism_Del : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.TextBox Del_IDList;
        protected System.Web.UI.WebControls.TextBox SMechFathIDBack;
        protected System.Web.UI.WebControls.Label ShowInfo;
        protected System.Web.UI.WebControls.TextBox MechIDBack;
        protected System.Web.UI.WebControls.DropDownList Son_MechType;
        protected System.Web.UI.WebControls.Button Btn_Del;
        protected System.Web.UI.WebControls.Button Btn_Cancel;

        private ObroLix.SubInfo mySub = new ObroLix.SubInfo();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Overwritten whenever Mech_ID is present and unused otherwise.
            Int32 IntMech_ID = 1;
            if (!this.Page.IsPostBack)
            {
                if (Request["Mech_ID"] != null && Request["Mech_ID"].Length > 0)
                {
                    // Stored in MechIDBack because the button handlers read the id from the posted
                    // form, not from the query string.
                    IntMech_ID = Int32.Parse(mySub.GetRightPara(1, "Mech_ID"));
                    MechIDBack.Text = IntMech_ID.ToString();
                    ShowMechInfo(IntMech_ID);
                }
                else
                {
                    Alert_GoURL("参数传输有误，请返回!", "Page_Mechanism_List.aspx");
                }
            }
        }

        /// <summary>
        /// Because Response.End stops the request, Page_Load goes no further after the
        /// missing-parameter redirect, and the delete handler's success alert is the last output.
        /// </summary>
        private void Alert_GoURL(String alermStr, String goUrl)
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

        private void ShowMechInfo(Int32 Mech_ID)
        {
            System.Text.StringBuilder stbMechInfo = new System.Text.StringBuilder();
            // The header has seven columns; each data row below must keep the same count and
            // order.
            stbMechInfo.Append("<table width='100%'  border='0' cellspacing='0' cellpadding='0'><tr>");
            stbMechInfo.Append("<td height='35' background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>机构编码</strong></div></td>");
            stbMechInfo.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>机构名称</strong></div></td>");
            stbMechInfo.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>负责人</strong></div></td>");
            stbMechInfo.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>联系电话</strong></div></td>");
            stbMechInfo.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>机构地址</strong></div></td>");
            stbMechInfo.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>电子邮箱</strong></div></td>");
            stbMechInfo.Append("<td background='../Images/List_bg.png' class='tbl_1line_b'><div align='left'>&nbsp;<strong>备注</strong></div></td></tr>");

            DataSet dstMechData = new System.Data.DataSet();
            // Mech_ID is an Int32, so only its digits reach the filter text; a row with
            // Mech_Status 99 is excluded and then shows as the empty message.
            dstMechData = mySub.Page_GetData("Tbl_Mech_Info", "*", "Mech_AddTime", 1, 1, 0, 1, 
                " Mech_Status!=99 and ID=" + Mech_ID.ToString());
            if (dstMechData.Tables[0].Rows.Count > 0)
            {
                for (Int32 iCount = 0; iCount < dstMechData.Tables[0].Rows.Count; iCount++)
                {
                    // Even indexes get the blue background and odd ones white, and each restores
                    // its own colour after the hover highlight.
                    if (iCount % 2 == 0) stbMechInfo.Append("<tr bgcolor='#dee5fa' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#dee5fa'\">");
                    else stbMechInfo.Append("<tr bgcolor='#ffffff' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#ffffff'\">");

                    // Each field is HTML-encoded before it is placed into the markup.
                    stbMechInfo.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(dstMechData.Tables[0].Rows[iCount]["Mech_Code"].ToString())
                        + "</a></div></td>");
                    stbMechInfo.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(dstMechData.Tables[0].Rows[iCount]["Mech_Name"].ToString()) + "</div></td>");
                    stbMechInfo.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(dstMechData.Tables[0].Rows[iCount]["Mech_Manager"].ToString()) + "</div></td>");
                    stbMechInfo.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(dstMechData.Tables[0].Rows[iCount]["Mech_Tel"].ToString()) + "</div></td>");
                    stbMechInfo.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(dstMechData.Tables[0].Rows[iCount]["Mech_Address"].ToString()) + "</div></td>");
                    stbMechInfo.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + Server.HtmlEncode(dstMechData.Tables[0].Rows[iCount]["Mech_Mail"].ToString()) + "</div></td>");
                    stbMechInfo.Append("<td height='30' class='tbl_1line_b'>&nbsp;" + Server.HtmlEncode(dstMechData.Tables[0].Rows[iCount]["Mech_MarkInfo"].ToString()) + "</td>");
                    stbMechInfo.Append("</tr>");
                }
                stbMechInfo.Append("</table>");
            }
            else
            {
                // With no row the table is closed right after the header, with a single message
                // cell spanning the row.
                stbMechInfo.Append("<tr>");
                stbMechInfo.Append("<td height='30' colspan='8' bgcolor='#ffffff'><div align='center'>暂时没有相关记录!</div></td>");
                stbMechInfo.Append("</tr></table>");
            }

            ShowInfo.Text = stbMechInfo.ToString();
        }

        protected void Btn_Cancel_Click(object sender, EventArgs e)
        {
            // Relies on MechIDBack surviving the postback after being filled on the first GET.
            Response.Redirect("Page_Mechanism_Add.aspx?Mech_ID=" + MechIDBack.Text.ToString());
        }
        protected void Btn_Del_Click(object sender, EventArgs e)
        {
            // Both values are parsed as Int32, so an empty MechIDBack or a non-numeric option
            // value throws before SubInfo is called.
            mySub.Sub_Mech_InfoDel(Int32.Parse(MechIDBack.Text.ToString()), Int32.Parse(Son_MechType.SelectedItem.Value.ToString()));
            // Unlike cancel, no Mech_ID is carried to the add page.
            Alert_GoURL("机构信息删除成功!", "Page_Mechanism_Add.aspx");
        }
    }
}
