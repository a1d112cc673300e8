/*
 * Lists the signed-in employee's folders and files from Tbl_File_Info as an HTML table, showing
 * one folder level or one set of search results at a time, and lets the user soft-delete, share or
 * unshare the items they select. Page_Load takes the employee code from the login name. On first
 * load it reads the folder, page and search parameters and passes them to ShowFileInfo, which
 * writes the path, the rows and the pager into ShowInfo. The current folder ID travels through
 * postbacks in FathIDBack. The button handlers read it along with the comma-separated IDs in
 * Del_IDList, update the rows, and then call Alert_GoURL to show a message and reload the same
 * folder.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace CalmeTix.FileManage
{
	public class Page_File_List : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button Btn_Shara;
		protected System.Web.UI.WebControls.Button Btn_NoShara;
		protected System.Web.UI.WebControls.Button Btn_Del;
		protected System.Web.UI.WebControls.Button Btn_Back;
		/// <summary>
		/// Holds the checked items' IDs as a comma-separated list, as posted back with the form;
		/// the delete, share and unshare handlers all read it.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox Del_IDList;
		/// <summary>
		/// Keeps the resolved folder ID of the first load for use in postbacks; 0 here stands for
		/// the root.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox FathIDBack;
		protected System.Web.UI.WebControls.TextBox FileFold_List;
		protected System.Web.UI.WebControls.TextBox File_List;
		protected System.Web.UI.WebControls.TextBox SFile_Name;
		protected System.Web.UI.WebControls.Button Btn_Search;
		protected System.Web.UI.WebControls.Label ShowInfo;
		//'========公共函数库
		ObroLix.SubInfo       mySub =new ObroLix.SubInfo();
		/// <summary>
		/// Rows per page, parsed from the Page_Contain app setting each time the page is created;
		/// int.Parse throws if the setting is missing or not numeric.
		/// </summary>
		protected int iPage_Contain=int.Parse(System.Configuration.ConfigurationSettings.AppSettings["Page_Contain"]);

		/// <summary>
		/// Employee code that restricts every query and update on this page to that employee's
		/// records.
		/// </summary>
		string sEmpl_Code=string.Empty;
		/// <summary>
		/// Built by ShowFileInfo as the current folder's path, wrapped in a red font tag.
		/// </summary>
		protected string sFile_PathStr=string.Empty;//当前文件所在的路径
	


		protected void Page_Load(object sender, System.EventArgs e)
		{
			Btn_Del.Attributes.Add("OnClick","return winconfirm()");
			Btn_Shara.Attributes.Add("OnClick","return checkShara()");
			Btn_NoShara.Attributes.Add("OnClick","return checkNoShara()");

			// Only the part of the login name before the first underscore is kept, so "A12_x"
			// gives "A12"; a name with no underscore is used whole.
			string strUserLogin = User.Identity.Name.ToString();
			string [] arUserLogin = strUserLogin.Split('_');
			sEmpl_Code = arUserLogin[0].ToString();

			if (!this.IsPostBack)
			{
				int IntPage=1;//当前页
				int iFath_ID=0;//父目录ID 零表示当前目录
				string sSFile_Name=string.Empty;//搜索文本
				
				//'=============页面传递过来的参数========================
				if(Request["Fath_ID"]!=null && Request["Fath_ID"].Length>0)
				{	
					// A missing or empty Fath_ID falls back to 0, which ShowFileInfo maps to the
					// root folder.
					iFath_ID=int.Parse(mySub.GetRightPara(1,"Fath_ID"));
				}
				else
				{
					iFath_ID=0;
				}
				FathIDBack.Text=iFath_ID.ToString();
				
				if(Request["Page"]!=null && Request["Page"].Length>0)
				{
					// File_Name is read only when Page is present, which matches the pager links,
					// since they always carry page, Fath_ID and File_Name together.
					IntPage=int.Parse(mySub.GetRightPara(1,"Page"));

					if(Request["File_Name"]!=null && Request["File_Name"].Length>0)
					{	
						sSFile_Name=mySub.GetRightPara(0,"File_Name");
						SFile_Name.Text=sSFile_Name;
					}
					else
					{
						SFile_Name.Text="";
					}

				}

				ShowFileInfo(IntPage,iFath_ID,sSFile_Name);
			}
		}



		/// <summary>
		/// Renders one page of the children of folder iFath_ID (0 means root), or, when sSFile_Name
		/// is not empty, one page of all the employee's items whose real name contains that text.
		/// </summary>
		private void ShowFileInfo(int IntPage,int iFath_ID,string sSFile_Name)
		{
			//'===========定义
			string sSearch="&Fath_ID="+iFath_ID.ToString()+"&File_Name="+Server.UrlEncode(sSFile_Name);//搜索文本
			string s_Where=string.Empty;//查询条件
			DataSet ds =new DataSet();
			int iResult=0;//返回值
			int iRootFath_ID=0;//根目录的父id

			//'返回顶级菜单的ID
			ds=mySub.Page_GetData("Tbl_File_Info","*","ID",1,1,0,1," File_Status!=99 and Empl_Code='"+ sEmpl_Code + "' and Fath_ID=0");
			if(ds.Tables[0].Rows.Count>0)
			{
				iRootFath_ID=int.Parse(ds.Tables[0].Rows[0]["ID"].ToString());
			}
			else
			{
				iRootFath_ID=0;
			}


			//父为零 表示根目录
			if(iFath_ID==0)
			{
				iResult=1;
				iFath_ID=iRootFath_ID;
			}
			else
			{
				if(iFath_ID==iRootFath_ID)
					iResult=1;
				else
					iResult=0;
			}

			//==============文件路径==============
			ds=mySub.Page_GetData("Tbl_File_Info","File_SaveName","ID",100,1,0,0," File_Status!=99 and Empl_Code='" + sEmpl_Code + "' and (ID=" + iFath_ID.ToString() + " or ID in(select id from dbo.f_getParentFile(" + iFath_ID.ToString() + ")))");		
			if(ds.Tables[0].Rows.Count>0)
			{

				for(int i=0;i<ds.Tables[0].Rows.Count;i++)
				{
					sFile_PathStr=sFile_PathStr + "\\"+ Server.HtmlEncode(ds.Tables[0].Rows[i]["File_SaveName"].ToString());
				}
			}
			else
			{
				sFile_PathStr="\\根目录";
			}
				
			sFile_PathStr="<font color='#ff0000'>" + sFile_PathStr + "</font>";

			//'==========查询条件
			s_Where=" Empl_Code='"+sEmpl_Code.ToString()+"' and File_Status!=99 and Fath_ID=" + iFath_ID.ToString();

			// A search ignores the current folder and matches the text anywhere in File_RealName
			// across all the employee's items; single quotes are doubled so the text stays inside
			// the SQL string literal.
			if(sSFile_Name.Length>0)
			{
				s_Where=" Empl_Code='"+sEmpl_Code.ToString()+"' and File_Status!=99 and File_RealName like '%"+ sSFile_Name.Replace("'","''") +"%'";

			}
			//'//拼接输入字符串
			System.Text.StringBuilder myStringBuild = new System.Text.StringBuilder();
					
			myStringBuild.Append("<table width='100%'  border='0' cellspacing='0' cellpadding='0'><tr>");
			myStringBuild.Append("<td height='35' width='50' background='../Images/List_bg.png' class='tbl_2line_br'><div align='center'><strong>选择</strong></div></td>");
			
			myStringBuild.Append("<td width='50' background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>类型</strong></div></td>");
			myStringBuild.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>名称</strong></div></td>");
			myStringBuild.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>大小</strong></div></td>");
			myStringBuild.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>更新日期</strong></div></td>");
			myStringBuild.Append("<td background='../Images/List_bg.png' class='tbl_1line_b'><div align='left'>&nbsp;<strong>共享</strong></div></td></tr>");

			// Below the root, two extra rows come first: one links to this page with no
			// parameters, which is the root, and one links to the parent of the current folder.
			if(iResult==0)
			{
				int iFath_ID1=0;
				iFath_ID1=mySub.Sub_File_GetFathIDbyID(iFath_ID);	//返回父id所对应的父id,上一层中则点击返回上层超链中使用
								
				myStringBuild.Append("<tr bgcolor='#dee5fa'onclick='pickrow(this);' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#dee5fa'\">");
				myStringBuild.Append("<td height='30' class='tbl_1line_b' width='50px'><div align='center'><a href='Page_File_List.aspx' title='点击返回根目录'><img src='../Images/File_Back.png' border='0'></a></div></td>");
				myStringBuild.Append("<td height='30' class='tbl_1line_b' colspan='5'><div align='left'><a href='Page_File_List.aspx' title='点击返回根目录'>返回根目录...</a></div></td>");
				myStringBuild.Append("</tr>"); 

				myStringBuild.Append("<tr bgcolor='#dee5fa'onclick='pickrow(this);' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#dee5fa'\">");
				myStringBuild.Append("<td height='30' class='tbl_1line_b' width='50px'><div align='center'><a href='Page_File_List.aspx?Fath_ID=" + iFath_ID1.ToString() + "' title='返回上级菜单'><img src='../Images/File_Back.png' border='0'></a></div></td>");
				myStringBuild.Append("<td height='30' class='tbl_1line_b' colspan='5'><div align='left'><a href='Page_File_List.aspx?Fath_ID=" + iFath_ID1.ToString() + "' title='返回上级菜单'>返回上级菜单...</a></div></td>");
				myStringBuild.Append("</tr>"); 
			}


			//'//打开数据库读取用户信息
			int i_FileType=0;//文件类型
			int i_ID=0;//文件ID
			string s_TypeInfo="文件夹";
			string s_FileName=string.Empty;//文件或文件夹名称
			int i_Status=0;
			string s_ShareStatus=string.Empty; //共享状态
			string s_FileSize=string.Empty;//文件大小
			int i_FileSize=0;//文件大小

			//==============当前文件夹及文件信息
			ds=mySub.Page_GetData("Tbl_File_Info","*","File_Type,ID",iPage_Contain,IntPage,0,1,s_Where);
			
			if(ds.Tables[0].Rows.Count>0)
			{	
				for(int  j=0;j<ds.Tables[0].Rows.Count;j++)
				{
					i_ID=int.Parse(ds.Tables[0].Rows[j]["ID"].ToString());
					i_FileType=int.Parse(ds.Tables[0].Rows[j]["File_Type"].ToString());
					i_Status=int.Parse(ds.Tables[0].Rows[j]["File_Status"].ToString());
					if(i_Status==0)
						s_ShareStatus="&nbsp;";
					else
						s_ShareStatus="<img src='../Images/File_Shara.png' border='0'>";

					// File_Type 0 is a folder: its icon and name link back to this page with its
					// ID as Fath_ID, and it shows no size; any other type is a file with a size
					// label.
					if(i_FileType==0)
					{
						s_TypeInfo="<a href='Page_File_List.aspx?Fath_ID=" + i_ID.ToString() + "' title='点击进入该文件夹'>" + "<img src='../Images/FileFlode.png' border='0'></a>";
						s_FileName="<a href='Page_File_List.aspx?Fath_ID=" + i_ID.ToString() + "' title='点击进入该文件夹'>" + Server.HtmlEncode(ds.Tables[0].Rows[j]["File_RealName"].ToString()) +"</a>";
						s_FileSize="&nbsp;";
					}
					else
					{
						s_TypeInfo="<img src='../Images/File.png' border='0'>";
						s_FileName=Server.HtmlEncode(ds.Tables[0].Rows[j]["File_RealName"].ToString());
						i_FileSize=int.Parse(ds.Tables[0].Rows[j]["File_Size"].ToString());
						// Sizes are scaled by 1024: 900 stays in bytes, 1536 becomes "1.50KB" and
						// 3145728 becomes "3.00M".
						if(i_FileSize<1024)
						{
							s_FileSize=i_FileSize.ToString() + "字节";
						}
						else
						{
							if(i_FileSize<1048576)
							{
								s_FileSize=((double)i_FileSize/1024).ToString("0.00") + "KB";
							}
							else
							{
								s_FileSize=((double)i_FileSize/(1024*1024)).ToString("0.00") + "M";
							}
						}
					}
					// Even rows are white and odd rows are blue, and each row restores its own
					// colour on mouse-out.
					if(j%2==0)
						myStringBuild.Append("<tr bgcolor='#ffffff'onclick='pickrow(this," + i_FileType.ToString() + ");' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#ffffff'\">");	
					else
						myStringBuild.Append("<tr bgcolor='#dee5fa'onclick='pickrow(this," + i_FileType.ToString() + ");' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#dee5fa'\">");	

					// The checkbox's name and value carry the item ID, and checkOne and pickrow
					// receive the file type so client script can tell folders from files.
					myStringBuild.Append("<td height='30' width='50' class='tbl_2line_br'><div align='center'><input name='User_IDCheck:" + i_ID.ToString() + "' type='checkbox' value='" + i_ID + "' onclick='javascript:checkOne(this," + i_FileType.ToString() + ");'></div></td>");

					myStringBuild.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + s_TypeInfo.ToString() + "</div></td>");
					
					myStringBuild.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + s_FileName.ToString() + "</div></td>");
					myStringBuild.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + s_FileSize.ToString() +"</div></td>");
					myStringBuild.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;" + ds.Tables[0].Rows[j]["File_AddTime"].ToString() + "</div></td>");
					myStringBuild.Append("<td height='30' class='tbl_1line_b'><div align='left'>&nbsp;"+ s_ShareStatus.ToString() +"</div></td>");

					myStringBuild.Append("</tr>"); 

				}

				//'////////////////页码链接////////////////////////////////////////////////////////////

				DataSet dt =new DataSet();
				int total=0;//总记录
				int iPageCount=0;//总页数

				// A call with different flag arguments returns one row whose Total column is the
				// record count for the same filter.
				dt=mySub.Page_GetData("Tbl_File_Info","*","File_Type,ID",3,1,1,1,s_Where);
			

				if(dt.Tables[0].Rows.Count!=0)
					total=int.Parse(dt.Tables[0].Rows[0]["Total"].ToString());

				// Rounds up: 25 records at 10 per page give 3 pages, and 20 give 2.
				if(total%iPage_Contain==0)
					iPageCount=total/iPage_Contain ;
				else 
					iPageCount=total/iPage_Contain +1;

				myStringBuild.Append("<tr>");
				myStringBuild.Append("<td height='30' colspan='6' bgcolor='#ffffff'><div align='right'>&nbsp;&nbsp;&nbsp;&nbsp;共"+total+"条记录&nbsp;&nbsp;&nbsp;&nbsp;");

				// On page 1 of several, only next and last are links. With one page, nothing is a
				// link. On the last page, only first and previous are links. Any other page links
				// all four.
				if(IntPage==1 && iPageCount>1)
				{
					myStringBuild.Append("第"+IntPage+"页/共"+iPageCount+"页&nbsp;&nbsp;首页&nbsp;&nbsp;上一页&nbsp;&nbsp;<a href='?page="+(IntPage+1)+sSearch+"'>下一页</a>&nbsp;&nbsp;<a href='?page="+iPageCount+sSearch+"'>尾页</a>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
				}
				else
				{
					if(iPageCount==1)
					{
						myStringBuild.Append("第"+IntPage+"页/共"+iPageCount+"页&nbsp;&nbsp;首页&nbsp;&nbsp;上一页&nbsp;&nbsp;下一页&nbsp;&nbsp;尾页&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
					}
					else
					{
						if(IntPage==iPageCount && iPageCount!=1)
						{
							myStringBuild.Append("第"+IntPage+"页/共"+iPageCount+"页&nbsp;&nbsp;<a href='?page=1"+sSearch+"'>首页</a>&nbsp;&nbsp;<a href='?page="+(IntPage-1)+sSearch+"'>上一页</a>&nbsp;&nbsp;下一页&nbsp;&nbsp;尾页&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
						}
						else
						{
							myStringBuild.Append("第"+IntPage+"页/共"+iPageCount+"页&nbsp;&nbsp;<a href='?page=1"+sSearch+"'>首页</a>&nbsp;&nbsp;<a href='?page="+(IntPage-1)+sSearch+"'>上一页</a>&nbsp;&nbsp;<a href='?page="+(IntPage+1)+sSearch+"'>下一页</a>&nbsp;&nbsp;<a href='?page="+iPageCount+sSearch+"'>尾页</a>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
						}
					}
				}

				myStringBuild.Append("</div></td></tr>");//页尾
				myStringBuild.Append("</table>"); 

			}
			else
			{
				// With no rows, a message row is added and the table is closed here, because the
				// closing tag in the branch above is never reached.
				myStringBuild.Append("<tr>");
				myStringBuild.Append("<td height='30' colspan='6' bgcolor='#ffffff'><div align='center'>该目录下暂无文件或文件夹!</div></td>");
				myStringBuild.Append("</tr></table>"); 
			}


			ShowInfo.Text=myStringBuild.ToString();
		}




		protected void Btn_Del_Click(object sender, System.EventArgs e)
		{
			string s_ID=string.Empty;
			s_ID=Del_IDList.Text.ToString();
			// Keeps only digits and commas, collapses doubled commas, then pads both ends with 0,
			// so ",3,5," becomes "0,3,5,0" and every item in the list is a number.
			s_ID=System.Text.RegularExpressions.Regex.Replace(s_ID,"[^0-9,]","");
			s_ID=s_ID.Replace(",,",",");
			s_ID="0" + s_ID + "0";
			
			// Soft delete: the rows are only set to File_Status 99, which every listing query
			// leaves out. The employee code and the ID list go in as parameters, and only the
			// owner's rows match.
			mySub.Sub_SysAll_InfoDel("Tbl_File_Info","File_Status=99","Empl_Code=@Value0 and ID in(select ID from dbo.f_getIDList(@Value1))", sEmpl_Code, s_ID);
			// Parsing FathIDBack means only an integer goes into the reload URL; a non-numeric
			// value throws before any message is shown.
			Alert_GoURL("所选项目删除成功!","Page_File_List.aspx?Fath_ID=" + int.Parse(FathIDBack.Text.ToString()).ToString());
		}

		/// <summary>
		/// Writes a script that shows alermStr and then goes to goUrl. Response.End stops the
		/// request there, so the rest of the page never renders.
		/// </summary>
		private void Alert_GoURL(string alermStr,string goUrl)
		{
			Response.Write ("<script language=\"JavaScript\">\r\n");
			Response.Write ("<!--\r\n");
			Response.Write ("//\r\n");
			Response.Write ("alert (\""+alermStr+"\");\r\n");
			Response.Write ("window.location.href=\""+ goUrl +"\";\r\n");
			Response.Write ("//-->\r\n");
			Response.Write ("</script>\r\n");
			Response.End();
		}


		protected void Btn_Back_Click(object sender, System.EventArgs e)
		{
			// Goes up one level by looking up the parent of the folder stored in FathIDBack.
			Response.Redirect("Page_File_List.aspx?Fath_ID="+ mySub.Sub_File_GetFathIDbyID(int.Parse(FathIDBack.Text.ToString())));
		}

		protected void Btn_Search_Click(object sender, System.EventArgs e)
		{
			// A search always starts on page 1 and renders straight into ShowInfo during this
			// postback.
			ShowFileInfo(1,int.Parse(FathIDBack.Text.ToString()),SFile_Name.Text.ToString());
		}

	

		protected void Btn_Shara_Click(object sender, System.EventArgs e)
		{
			string s_ID=string.Empty;
			s_ID=Del_IDList.Text.ToString();
			s_ID=System.Text.RegularExpressions.Regex.Replace(s_ID,"[^0-9,]","");
			s_ID=s_ID.Replace(",,",",");
			s_ID="0" + s_ID + "0";
			
			// Sharing sets File_Status 1 only on the owner's folders (File_Type 0); checked files
			// keep their status.
			mySub.Sub_SysAll_InfoDel("Tbl_File_Info","File_Status=1","Empl_Code=@Value0 and File_Type=0 and ID in(select ID from dbo.f_getIDList(@Value1))", sEmpl_Code, s_ID);
			Alert_GoURL("所选项目共享成功!","Page_File_List.aspx?Fath_ID=" + int.Parse(FathIDBack.Text.ToString()).ToString());
		}

		protected void Btn_NoShara_Click(object sender, System.EventArgs e)
		{
			string s_ID=string.Empty;
			s_ID=Del_IDList.Text.ToString();
			s_ID=System.Text.RegularExpressions.Regex.Replace(s_ID,"[^0-9,]","");
			s_ID=s_ID.Replace(",,",",");
			s_ID="0" + s_ID + "0";
			
			// Unsharing resets File_Status to 0 under the same owner and folder-only limits as
			// sharing.
			mySub.Sub_SysAll_InfoDel("Tbl_File_Info","File_Status=0","Empl_Code=@Value0 and File_Type=0 and ID in(select ID from dbo.f_getIDList(@Value1))", sEmpl_Code, s_ID);
			Alert_GoURL("所选项目去共享成功!","Page_File_List.aspx?Fath_ID=" + int.Parse(FathIDBack.Text.ToString()).ToString());

		}

	}
}
