/*
 * Renders one user's stored files and folders as an HTML table, with folder navigation, a path
 * line and pager links. On first load, Page_Load reads Fath_ID, Empl_Code, Page and File_Name from
 * the query string. It copies the folder ID and user code into hidden text boxes and calls
 * ShowFileInfo. Btn_Search_Click later reads those boxes back and reruns ShowFileInfo from page 1
 * with the typed name. ShowFileInfo puts the table markup into ShowInfo and the current path into
 * sFile_PathStr, and every link it builds carries Empl_Code so browsing stays on the same user.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace CalmeTix.FileManage
{
	/// <summary>
	/// Summary description for Page_FileShara_List.
	/// </summary>
	public class Page_FileShara_List : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button Btn_Shara;
		protected System.Web.UI.WebControls.Button Btn_NoShara;
		protected System.Web.UI.WebControls.Button Btn_Del;
		protected System.Web.UI.WebControls.Button Btn_Back;
		protected System.Web.UI.WebControls.TextBox Del_IDList;
		protected System.Web.UI.WebControls.TextBox FathIDBack;
		protected System.Web.UI.WebControls.TextBox FileFold_List;
		protected System.Web.UI.WebControls.TextBox File_List;
		protected System.Web.UI.WebControls.TextBox EmplCodeBack;
		protected System.Web.UI.WebControls.TextBox SFile_Name;
		protected System.Web.UI.WebControls.Button Btn_Search;
		protected System.Web.UI.WebControls.Label ShowInfo;
		private ObroLix.SubInfo mySub=new ObroLix.SubInfo();
		/// <summary>
		/// Rows per page come from the Page_Contain app setting; int.Parse throws while the page
		/// object is being built if that setting is missing or not a number.
		/// </summary>
		protected int iPage_Contain=int.Parse(System.Configuration.ConfigurationSettings.AppSettings["Page_Contain"]);
		/// <summary>
		/// Set only in Page_Load; later handlers take the user code from EmplCodeBack instead,
		/// because this field starts empty on each request.
		/// </summary>
		private string sEmpl_Code=string.Empty;//保存传入的Empl_Code编号，以进行跳转
		/// <summary>
		/// Built up by ShowFileInfo; it starts empty on every request because a new page instance
		/// is created each time.
		/// </summary>
		protected string sFile_PathStr=string.Empty;//保存当前路径
		protected void Page_Load(object sender, System.EventArgs e)
		{
			if(!this.Page.IsPostBack)
			{
				int iPage=1;//开始的页码
				int iFath_ID=0;//文件上级目录的父ID
				string sSFile_Name=string.Empty;
				// A missing or empty Fath_ID means the root; the value 0 is replaced later in
				// ShowFileInfo by the user's actual root folder ID.
				if(Request["Fath_ID"]!=null && Request["Fath_ID"].Length>0)
				{
					iFath_ID=int.Parse(mySub.GetRightPara(1,"Fath_ID"));
				}
				else
				{
					iFath_ID=0;//根目录
				}
				//检查是否包含了Empl_Code条件
				if(Request["Empl_Code"]!=null &&  Request["Empl_Code"].Length>0)
				{
					sEmpl_Code=mySub.GetRightPara(0,"Empl_Code");
				}
				else
				{
					sEmpl_Code="";
				}
				// These hidden boxes keep the user code and folder ID through a postback, so
				// Btn_Search_Click can rebuild the same listing.
				EmplCodeBack.Text= sEmpl_Code.ToString();//赋值以便在检索中使用
				FathIDBack.Text=iFath_ID.ToString();//赋值以便在检索的时候使用
				// File_Name is read back only when a Page value is also present, which is the case
				// for the pager links built from sExtPara; folder links carry no search name.
				if(Request["Page"]!=null && Request["Page"].Length>0)
				{
					//page参数
					iPage=int.Parse(mySub.GetRightPara(1,"Page"));
					//判断是否包含了文件搜索的名称
					if(Request["File_Name"]!=null && Request["File_Name"].Length>0)
					{
						sSFile_Name=mySub.GetRightPara(0,"File_Name");
						SFile_Name.Text=sSFile_Name;
					}
					else
					{
						//无File_Name参数
						SFile_Name.Text="";
					}
				}
				ShowFileInfo(iPage,iFath_ID,sSFile_Name,sEmpl_Code);
			}
		}
		
		/// <summary>
		/// Runs up to five queries through mySub: the root folder, the path rows, the current page
		/// of entries, the parent ID when below the root, and the total count. From their results
		/// it builds the table and pager as one HTML string.
		/// </summary>
		private void ShowFileInfo(int IntPage,int iFath_ID,string sSFile_Name,string sEmpl_Code)
		{
			string sUrlCode=Server.UrlEncode(sEmpl_Code);
			// The query-string tail appended to every pager link, so that paging keeps the folder,
			// search name and user.
			string sExtPara="&Fath_ID="+iFath_ID.ToString()+"&File_Name="+Server.UrlEncode(sSFile_Name)+"&Empl_Code="+sUrlCode;
			// Single quotes are doubled so that these values can be placed inside quoted SQL
			// literals in the where clauses below.
			string sSqlCode=sEmpl_Code.Replace("'","''");
			string sSqlName=sSFile_Name.Replace("'","''");
			string sWhere=string.Empty;
			DataSet tds=new DataSet();
			
			int isRoot=0;
			int iRootID=0;
			// Looks up the user's root folder, the non-deleted row with Fath_ID 0, and takes the
			// ID of the first row returned; if there is none, iRootID stays 0.
			tds=mySub.Page_GetData("Tbl_File_Info","*","ID",1,1,0,1," File_Status!=99 and Empl_Code='"+sSqlCode+"' and Fath_ID=0");
			if(tds.Tables[0].Rows.Count!=0)
			{
				iRootID=int.Parse(tds.Tables[0].Rows[0]["ID"].ToString());
			}
			// Fath_ID 0 from the query string is redirected to the real root ID, so that later
			// queries and the path use that ID.
			if(iFath_ID==0)
			{
				isRoot=1;
				iFath_ID=iRootID;
			}
			else
			{
				if(iFath_ID==iRootID)
					isRoot=1;
				else
					isRoot=0;
			}
			
			//显示当前文件路径
			tds=mySub.Page_GetData("Tbl_File_Info","File_SaveName","ID",100,1,0,0," File_Status!=99 and Empl_Code='"+sSqlCode+"' and (ID="+iFath_ID.ToString()+" or ID in(select id from dbo.f_getParentFile("+iFath_ID.ToString()+")))");
			if(tds.Tables[0].Rows.Count!=0)
			{
				// Joins File_SaveName of the current folder and the rows from f_getParentFile in
				// the order returned, each with a backslash and HTML-encoded. If nothing is found,
				// the fixed root label is shown instead.
				for(int m=0;m<tds.Tables[0].Rows.Count;m++)
				{
					sFile_PathStr=sFile_PathStr+"\\"+Server.HtmlEncode(tds.Tables[0].Rows[m]["File_SaveName"].ToString());
				}
			}
			else
			{
				sFile_PathStr="\\根目录";
			}
			// Wraps the path in red and puts in front of it the name looked up from the user code
			// kept in EmplCodeBack.
			sFile_PathStr="<font color='#ff0000'>【"+mySub.Sub_Manager_GetNameByCode(EmplCodeBack.Text.ToString())+"】"+sFile_PathStr+"</font>";
			sWhere=" Empl_Code='"+sSqlCode+"'";
			// With a search name, entries are matched by a substring of File_RealName; for
			// example, the name abc becomes like '%abc%'.
			if(sSFile_Name.Length>0)
			{
				sWhere=" Empl_Code='"+sSqlCode+"' and File_RealName like '%"+sSqlName+"%'";
			}
			// Below the root, entries are limited to the current folder and exclude status 99. At
			// the root there is no folder filter, so every entry of this user with File_Status 1
			// is listed, wherever it sits.
			if(isRoot==0)
				sWhere=sWhere+" and File_Status!=99 and Fath_ID="+iFath_ID.ToString();
			else
				sWhere+=" and File_Status=1";
			System.Text.StringBuilder sbContrl=new System.Text.StringBuilder();
			sbContrl.Append("<table width='100%'  border='0' cellspacing='0' cellpadding='0'><tr>");
			sbContrl.Append("<td height='35' width='50' background='../Images/List_bg.png' class='tbl_2line_br'><div align='center'><strong>选择</strong></div></td>");
			sbContrl.Append("<td width='50' background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>类型</strong></div></td>");
			sbContrl.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>名称</strong></div></td>");
			sbContrl.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>大小</strong></div></td>");
			sbContrl.Append("<td background='../Images/List_bg.png' class='tbl_2line_br'><div align='left'>&nbsp;<strong>更新日期</strong></div></td>");
			sbContrl.Append("<td background='../Images/List_bg.png' class='tbl_1line_b'><div align='left'>&nbsp;<strong>共享</strong></div></td></tr>");
			// Below the root, two extra rows are added: one links to the listing with no Fath_ID
			// (the root) and one links to the parent folder given by Sub_File_GetFathIDbyID.
			if(isRoot==0)//不为根目录，则显示返回上级菜单
			{
				int iGreatID=0;
				iGreatID=mySub.Sub_File_GetFathIDbyID(iFath_ID);
				sbContrl.Append("<tr bgcolor='#dee5fa'onclick='pickrow(this);' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#dee5fa'\">");
				sbContrl.Append("<td height='30' class='tbl_1line_b' width='50px'><div align='center'><a href='Page_FileShara_List.aspx?Empl_Code="+sUrlCode+"' title='点击返回根目录'><img src='../Images/File_Back.png' border='0'></a></div></td>");
				sbContrl.Append("<td height='30' class='tbl_1line_b' colspan='5'><div align='left'><a href='Page_FileShara_List.aspx?Empl_Code="+sUrlCode+"' title='点击返回根目录'>返回根目录...</a></div></td>");
				sbContrl.Append("</tr>");
				sbContrl.Append("<tr bgcolor='#dee5fa'onclick='pickrow(this);' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#dee5fa'\">");
				sbContrl.Append("<td height='30' class='tbl_1line_b' width='50px'><div align='center'><a href='Page_FileShara_List.aspx?Empl_Code="+sUrlCode+"&Fath_ID="+iGreatID.ToString()+"' title='返回上级菜单'><img src='../Images/File_Back.png' border='0'></a></div></td>");
				sbContrl.Append("<td height='30' class='tbl_1line_b' colspan='5'><div align='left'><a href='Page_FileShara_List.aspx?Empl_Code="+sUrlCode+"&Fath_ID="+iGreatID.ToString()+"' title='返回上级菜单'>返回上级菜单...</a></div></td>");
				sbContrl.Append("</tr>");
			}
			int iFile_ID=0;
			// Fetches page IntPage of iPage_Contain rows, ordered by File_Type and then ID.
			tds=mySub.Page_GetData("Tbl_File_Info","*","File_Type,ID",iPage_Contain,IntPage,0,1,sWhere);
			if(tds.Tables[0].Rows.Count>0)
			{
				int iType=0;//0为文件夹，其他为文件
				string showFType=string.Empty;
				string showFileName=string.Empty;
				int iFile_Status=0;//共享状态
				string showFileShara=string.Empty;
				string showSiz=string.Empty;
				int iSize=0;
				for(int i=0;i<tds.Tables[0].Rows.Count;i++)
				{
					iFile_ID=int.Parse(tds.Tables[0].Rows[i]["ID"].ToString());
					iType=int.Parse(tds.Tables[0].Rows[i]["File_Type"].ToString());
					iFile_Status=int.Parse(tds.Tables[0].Rows[i]["File_Status"].ToString());
					// Status 0 leaves the share column blank; any other status shows the share
					// icon.
					if(iFile_Status==0)
						showFileShara="&nbsp;";
					else
						showFileShara="<img src='../Images/File_Shara.png' border='0'>";
					//填写相关信息
					if(iType==0)
					{
						//文件夹
						showFType="<a href='Page_FileShara_List.aspx?Empl_Code="+sUrlCode+"&Fath_ID="+iFile_ID.ToString()+"' title='点击进入该文件夹'><img src='../Images/FileFlode.png' border='0'></a>";
						showFileName="<a href='Page_FileShara_List.aspx?Empl_Code="+sUrlCode+"&Fath_ID="+iFile_ID.ToString()+"' title='点击进入该文件夹'>"+Server.HtmlEncode(tds.Tables[0].Rows[i]["File_RealName"].ToString())+"</a>";
						showSiz="&nbsp;";
					}
					else
					{
						//文件
						showFType="<img src='../Images/File.png' border='0'>";
						showFileName=Server.HtmlEncode(tds.Tables[0].Rows[i]["File_RealName"].ToString());
						iSize=int.Parse(tds.Tables[0].Rows[i]["File_Size"].ToString());
						// Sizes are shown in bytes below 1024, in KB below 1048576, and in M
						// otherwise, with two decimals; for example, 1536 gives 1.50KB and 3145728
						// gives 3.00M.
						if(iSize<1024)
						{
							showSiz=iSize.ToString()+"字节";
						}
						else
						{
							if(iSize<1024*1024)
							{
								showSiz=(iSize/1024.0).ToString("0.00")+"KB";
							}
							else
							{
								showSiz=(iSize/(1024.0*1024.0)).ToString("0.00")+"M";
							}
						}
					}
					// Rows alternate between white and blue by index, starting with white; the
					// mouse-out handler restores each row's own colour.
					if(i%2==0)
						sbContrl.Append("<tr bgcolor='#ffffff'onclick='pickrow(this,"+iType.ToString()+");' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#ffffff'\">");
					else
						sbContrl.Append("<tr bgcolor='#dee5fa'onclick='pickrow(this,"+iType.ToString()+");' style='cursor:hand' onmouseover=\"this.style.backgroundColor='#f1f1f1'\" onmouseout=\"this.style.backgroundColor='#dee5fa'\">");
					// The checkbox name and value both carry the entry ID, and the click scripts
					// also receive the entry type.
					sbContrl.Append("<td height='30' width='50' class='tbl_2line_br'><div align='center'><input name='User_IDCheck:"+iFile_ID.ToString()+"' type='checkbox' value='"+iFile_ID+"' onclick='javascript:checkOne(this,"+iType.ToString()+");'></div></td>");
					sbContrl.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;"+showFType.ToString()+"</div></td>");
					sbContrl.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;"+showFileName.ToString()+"</div></td>");
					sbContrl.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;"+showSiz.ToString()+"</div></td>");
					sbContrl.Append("<td height='30' class='tbl_2line_br'><div align='left'>&nbsp;"+tds.Tables[0].Rows[i]["File_AddTime"].ToString()+"</div></td>");
					sbContrl.Append("<td height='30' class='tbl_1line_b'><div align='left'>&nbsp;"+showFileShara.ToString()+"</div></td>");
					sbContrl.Append("</tr>");
				}
				//分页及统计
				DataSet tds2=new DataSet();
				int iTotal=0;//总记录数
				int iPageCount=0;//总页数
				// This call is read for a single Total column in its first row; if no row comes
				// back, iTotal stays 0.
				tds2=mySub.Page_GetData("Tbl_File_Info","*","File_Type,ID",3,1,1,1,sWhere);
				if(tds2.Tables[0].Rows.Count!=0)
					iTotal=int.Parse(tds2.Tables[0].Rows[0]["Total"].ToString());
				// The page count rounds up; for example, 25 rows at 10 per page gives 25/10 = 2,
				// plus 1 for the remainder, so 3 pages.
				if(iTotal%iPage_Contain==0)
					iPageCount=iTotal/iPage_Contain;
				else
					iPageCount=iTotal/iPage_Contain+1;
				sbContrl.Append("<tr>");
				sbContrl.Append("<td height='30' colspan='6' bgcolor='#ffffff'><div align='right'>&nbsp;&nbsp;&nbsp;&nbsp;共"+iTotal+"条记录&nbsp;&nbsp;&nbsp;&nbsp;");
				// Page 1 of several links only to the next and last pages, a single page links
				// nowhere, and the last page links only to the first and previous pages. Any other
				// page links all four.
				if(IntPage==1 && iPageCount>1)
				{
					sbContrl.Append("第"+IntPage+"页/共"+iPageCount+"页&nbsp;&nbsp;首页&nbsp;&nbsp;上一页&nbsp;&nbsp;<a href='?page="+(IntPage+1).ToString()+sExtPara+"'>下一页</a>&nbsp;&nbsp;<a href='?page="+iPageCount+sExtPara+"'>尾页</a>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
				}
				else if(iPageCount==1)
				{
					sbContrl.Append("第"+IntPage+"页/共"+iPageCount+"页&nbsp;&nbsp;首页&nbsp;&nbsp;上一页&nbsp;&nbsp;下一页&nbsp;&nbsp;尾页&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
				}
				else if(IntPage==iPageCount && iPageCount!=1)
				{
					sbContrl.Append("第"+IntPage+"页/共"+iPageCount+"页&nbsp;&nbsp;<a href='?page=1"+sExtPara+"'>首页</a>&nbsp;&nbsp;<a href='?page="+(IntPage-1).ToString()+sExtPara+"'>上一页</a>&nbsp;&nbsp;下一页&nbsp;&nbsp;尾页&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
				}
				else
				{
					sbContrl.Append("第"+IntPage+"页/共"+iPageCount+"页&nbsp;&nbsp;<a href='?page=1"+sExtPara+"'>首页</a>&nbsp;&nbsp;<a href='?page="+(IntPage-1).ToString()+sExtPara+"'>上一页</a>&nbsp;&nbsp;<a href='?page="+(IntPage+1).ToString()+sExtPara+"'>下一页</a>&nbsp;&nbsp;<a href='?page="+iPageCount+sExtPara+"'>尾页</a>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
				}
				sbContrl.Append("</div></td></tr></table>");
				
			}
			else
			{
				// The empty-folder message closes the table itself, because the pager branch above
				// is skipped.
				sbContrl.Append("<tr>");
				sbContrl.Append("<td height='30' colspan='6' bgcolor='#ffffff'><div align='center'>该目录下暂无文件或文件夹!</div></td>");
				sbContrl.Append("</tr></table>");
			}
			ShowInfo.Text=sbContrl.ToString();
		}

		protected void Btn_Del_Click(object sender, System.EventArgs e)
		{			
		}
		protected void Btn_NoShara_Click(object sender, System.EventArgs e)
		{					
		}
		protected void Btn_Shara_Click(object sender, System.EventArgs e)
		{	
		}

		protected void Btn_Back_Click(object sender, System.EventArgs e)
		{
				// Goes back two entries in the browser history, since clicking this button posts
				// the page back first.
				Response.Write("<script language=javascript>history.go(-2);</script>");
		}

		protected void Btn_Search_Click(object sender, System.EventArgs e)
		{
			// A search always restarts at page 1 and uses the folder and user kept in the hidden
			// boxes; int.Parse throws if FathIDBack is not a number.
			ShowFileInfo(1,int.Parse(FathIDBack.Text.ToString()),SFile_Name.Text.ToString(),EmplCodeBack.Text.ToString());			
		}
	}
}
