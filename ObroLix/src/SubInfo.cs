/*
 * Gathers the application's calls to SQL Server stored procedures, plus one ad-hoc UPDATE and one
 * request-parameter filter. Most methods follow one shape: create a SqlCommand of type
 * StoredProcedure, add typed parameters from the arguments, attach the connection from the shared
 * myConn field, execute it, then call myConn.CloseConn. Writes use ExecuteNonQuery and return
 * nothing. The two DataSet methods fill through a SqlDataAdapter. The name and ID lookups use
 * ExecuteScalar and turn any exception into a fixed fallback value. User_Login reads output
 * parameters instead of a result set, Sub_SysAll_InfoDel runs an UPDATE assembled from its string
 * arguments, and GetRightPara reads the current HTTP request rather than the database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
namespace ObroLix
{
    /// <summary>
    /// SubInfo 的摘要说明
    /// </summary>
    public class SubInfo
    {
        /// <summary>
        /// One DataConn shared by every method of this instance. Each call takes its SqlConnection
        /// from myConn.OpenConn() and gives it back through myConn.CloseConn(), so a change to how
        /// connections are obtained or released affects the whole class at once.
        /// </summary>
        DataConn myConn = new DataConn();
        public SubInfo()
        {
        }

        /// <summary>
        /// 分页模块
        /// </summary>
        public DataSet Page_GetData(string Tbl_Name, string Tbl_CoumReturn, string Order_Coum, int PageSize, int PageIndex, int Return_Tag, int Asc_Tag, string Where_Str)
        {
            // Runs stored procedure z_FenYe with the eight arguments as typed input parameters and
            // returns whatever result sets it produces. Fill adds one DataTable per result set, so
            // callers must index ds.Tables to match the procedure's output. Where_Str is sent as a
            // parameter value; nothing is spliced into command text here.
            DataSet ds = new DataSet();
            SqlDataAdapter myAdapter = new SqlDataAdapter();
            SqlCommand MyCommand = new SqlCommand();
            // The command becomes the adapter's SelectCommand so that Fill executes it. The
            // connection is attached later through this same reference.
            myAdapter.SelectCommand = MyCommand;
            MyCommand.CommandText = "z_FenYe";
            MyCommand.CommandType = CommandType.StoredProcedure;
            //表名 
            MyCommand.Parameters.Add("@tblName", SqlDbType.VarChar, 255);
            MyCommand.Parameters["@tblName"].Value = Tbl_Name;
            //返回的字段
            MyCommand.Parameters.Add("@strGetFields", SqlDbType.VarChar, 1000);
            MyCommand.Parameters["@strGetFields"].Value = Tbl_CoumReturn;
            //排序字段
            MyCommand.Parameters.Add("@fldName", SqlDbType.VarChar, 255);
            MyCommand.Parameters["@fldName"].Value = Order_Coum;
            //每页多少条记录 
            MyCommand.Parameters.Add("@PageSize", SqlDbType.Int);
            MyCommand.Parameters["@PageSize"].Value = PageSize;
            //页码 
            MyCommand.Parameters.Add("@PageIndex", SqlDbType.Int);
            MyCommand.Parameters["@PageIndex"].Value = PageIndex;
            //返回记录总数
            MyCommand.Parameters.Add("@doCount", SqlDbType.Int);
            // Return_Tag and Asc_Tag are passed as plain ints. Their meaning is fixed by the
            // procedure, and their range is not checked here.
            MyCommand.Parameters["@doCount"].Value = Return_Tag;
            //排序方式
            MyCommand.Parameters.Add("@OrderType", SqlDbType.Int);
            MyCommand.Parameters["@OrderType"].Value = Asc_Tag;
            //查询语句（不含where）
            MyCommand.Parameters.Add("@strWhere", SqlDbType.VarChar, 1500);
            MyCommand.Parameters["@strWhere"].Value = Where_Str;
            // Fill closes a connection only if it opened it itself, and leaves an already-open
            // connection open. The finally block therefore returns it through CloseConn even when
            // Fill throws, and the exception still reaches the caller.
            myAdapter.SelectCommand.Connection = myConn.OpenConn();
            try
            {
                myAdapter.Fill(ds);
            }
            finally
            {
                myConn.CloseConn();
            }
            return ds;
        }

        /// <summary>
        /// 取得用户权限，登录操作!
        /// </summary>
        public string[] User_Login(string loginid, string password)
        {
            // Calls z_User_Login with the login id and password, then builds the result only from
            // its two output parameters: @userrgid supplies the role text and @reason selects one
            // of four outcomes. The returned array always has two entries. Entry [0] is the role
            // value on success or an error code, and [1] is the message for that outcome.
            string[] Login_Data;
            SqlCommand cmd_login = new SqlCommand("z_User_Login", myConn.OpenConn());
            cmd_login.CommandType = CommandType.StoredProcedure;
            SqlParameter para_loginid = new SqlParameter("@loginid", SqlDbType.VarChar, 50);
            para_loginid.Value = loginid;
            cmd_login.Parameters.Add(para_loginid);
            SqlParameter para_pwd = new SqlParameter("@password", System.Data.SqlDbType.VarChar, 100);
            para_pwd.Value = password;
            cmd_login.Parameters.Add(para_pwd);
            SqlParameter para_role = new SqlParameter("@userrgid", System.Data.SqlDbType.Int, 4);
            // Output parameter values are filled in only when the command completes, so they are
            // read after ExecuteNonQuery and the finally block, never before.
            para_role.Direction = ParameterDirection.Output;
            cmd_login.Parameters.Add(para_role);
            // @reason holds up to 50 characters. The comparisons below match it exactly and
            // case-sensitively against access, nouser and pError.
            SqlParameter para_reason = new SqlParameter("@reason", System.Data.SqlDbType.VarChar, 50);
            para_reason.Direction = ParameterDirection.Output;
            cmd_login.Parameters.Add(para_reason);
            myConn.OpenConn();
            try
            {
                cmd_login.ExecuteNonQuery();
            }
            finally
            {
                myConn.CloseConn();
            }
            // The role is taken as text. If the procedure leaves it as DBNull, ToString yields an
            // empty string, which stays in [0] on the success path.
            string login_role = para_role.Value.ToString();
            string login_reason;

            // Outcome mapping, traced: reason access keeps the role text, so a role of 3 gives
            // ["3", success message]. Reason nouser gives ["usererror", unknown-user message] and
            // pError gives ["pwderror", wrong-password message]. Callers tell failure apart by
            // these fixed codes in [0].
            if (para_reason.Value.ToString() == "access")
            {
                login_reason = "成功登录";
            }
            else
            {
                if (para_reason.Value.ToString() == "nouser")
                {
                    login_reason = "对不起，你所输入的用户名不存在！";
                    login_role = "usererror";
                }
                else
                {
                    if (para_reason.Value.ToString() == "pError")
                    {
                        login_reason = "对不起，你所输入的密码错误！";
                        login_role = "pwderror";
                    }
                    else
                    {
                        // Catch-all branch: any @reason other than the three matched above,
                        // including an empty one, lands here and yields "noacount". A new reason
                        // value from the procedure needs its own branch above, or it will be
                        // reported with this message.
                        login_reason = "对不起，你的帐号已经被停用，请与管理员取得联系！";
                        login_role = "noacount";
                    }
                }

            }
            Login_Data = new string[2];
            Login_Data[0] = login_role;
            Login_Data[1] = login_reason;
            return Login_Data;
        }


        /// <summary>
        /// 存储过程,用户修改密码模块
        /// </summary>
        public void Sub_SysUser_EditPassWork(string Empl_Code, string Empl_PassWord)
        {
            // Sends the employee code and new password to Pro_SysUser_EditPassWork as VarChar(50)
            // inputs and returns nothing. The password string is forwarded exactly as given, with
            // no change made in this method.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_SysUser_EditPassWork";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            //员工code
            MyCommand.Parameters.Add("@Empl_Code", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Empl_Code"].Value = Empl_Code;
            //员工密码
            MyCommand.Parameters.Add("@Empl_PassWord", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Empl_PassWord"].Value = Empl_PassWord;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 通用更新语句,按条件设置字段(用于删除标记)
        /// 条件中的值写作@Value0、@Value1…,由Where_Values依次以参数传入
        /// </summary>
        public void Sub_SysAll_InfoDel(string Tbl_Name, string Set_Str, string Where_Str, params object[] Where_Values)
        {
            // Builds a bare UPDATE statement from the table name, SET clause and WHERE clause
            // exactly as passed, with CommandType left at its Text default. A null for any of the
            // three throws NullReferenceException at its ToString call before anything is sent.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Update " + Tbl_Name.ToString() + " set " + Set_Str.ToString() + " where " + Where_Str.ToString();
            // Binds Where_Values by position. For example, Where_Str "ID = @Value0 and Flag =
            // @Value1" with values (5, 1) yields @Value0 = 5 and @Value1 = 1. An empty array adds
            // no parameters, so Where_Str must then contain no placeholders; a placeholder with no
            // matching value makes the server reject the statement.
            for (int i = 0; i < Where_Values.Length; i++)
            {
                // AddWithValue infers each parameter's SQL type from the CLR type of the value, so
                // an int binds as Int and a string as NVarChar.
                MyCommand.Parameters.AddWithValue("@Value" + i.ToString(), Where_Values[i]);
            }
            // The connection is attached only after the text and parameters are complete. The
            // affected-row count from ExecuteNonQuery is discarded, so an UPDATE that matches
            // nothing looks the same to the caller as one that changes rows.
            MyCommand.Connection = myConn.OpenConn();
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 净化获取的参数值1
        /// </summary>
        public string GetRightPara(int ParaType, string ParaValue)
        {
            // Returns the request value stored under the key ParaValue, filtered by ParaType. Type
            // 1 keeps only an all-digit value; any other type rewrites certain characters.
            // ParaValue is the key to look up, not the value itself.
            string ReturnStr = "";
            // The Request indexer looks the key up across query string, form, cookies and server
            // variables, returning the first match or null. Null becomes an empty string, and an
            // empty result skips both filters and comes back empty.
            ReturnStr = HttpContext.Current.Request[ParaValue] ?? "";
            if (ReturnStr.Length > 0)
            {
                if (ParaType == 1)
                {
                    // The pattern accepts only text made entirely of digits, and \d also matches
                    // non-ASCII Unicode digits. "123" is returned unchanged, while "12a", "-5" or
                    // "1.5" become "0". Because $ also matches before a final newline, "123"
                    // followed by a newline passes too.
                    if (System.Text.RegularExpressions.Regex.IsMatch(ReturnStr, @"^\d*$"))
                    {
                        ReturnStr = ReturnStr.ToString();
                    }
                    else
                    {
                        ReturnStr = "0";
                    }
                }
                else
                {
                    // These steps run in this order on the raw text. Trace for it's a-b; select:
                    // removing the apostrophe gives its a-b; select. The semicolon then becomes
                    // the full-width ；, the lowercase select gets a full-width Ｓ, and finally the
                    // hyphen and the spaces are dropped, returning itsab；Ｓelect.
                    ReturnStr = ReturnStr.Replace("'", "");
                    ReturnStr = ReturnStr.Replace("'", "''");
                    ReturnStr = ReturnStr.Replace(";", "；");
                    // Replace here is ordinal and case-sensitive, so only the exact lowercase
                    // sequence select is altered; Select and SELECT pass through unchanged.
                    ReturnStr = ReturnStr.Replace("select", "Ｓelect");
                    ReturnStr = ReturnStr.Replace("-", "");
                    // Only the ordinary space character is removed; tabs, line breaks and other
                    // whitespace remain.
                    ReturnStr = ReturnStr.Replace(" ", "");
                }
            }
            return ReturnStr.ToString();
        }

        /// <summary>
        /// 存储过程,管理部门信息新增修改模块
        /// </summary>
        public DataSet Sub_Mech_InfoManager(string Mech_Code, string Mech_Name, string Mech_Address, string Mech_Manager, string Mech_Tel, string Mech_Mail, int Mech_FathID, string Mech_MarkInfo, int Opera_ID)
        {
            // Same adapter-and-Fill shape as Page_GetData, but it runs Pro_Mech_InfoManager with
            // nine inputs and returns the procedure's result sets to the caller. Opera_ID is
            // forwarded unchanged; this class gives it no meaning of its own.
            DataSet ds = new DataSet();
            SqlDataAdapter myAdapter = new SqlDataAdapter();
            SqlCommand MyCommand = new SqlCommand();
            myAdapter.SelectCommand = MyCommand;
            MyCommand.CommandText = "Pro_Mech_InfoManager";
            MyCommand.CommandType = CommandType.StoredProcedure;
            // A null string argument leaves that parameter's Value null. ADO.NET does not send
            // such a parameter at all, so the procedure either uses its default or reports a
            // missing parameter. Sending SQL NULL requires DBNull.Value. The same holds for every
            // string parameter in this class.
            MyCommand.Parameters.Add("@Mech_Code", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Mech_Code"].Value = Mech_Code;
            MyCommand.Parameters.Add("@Mech_Name", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Mech_Name"].Value = Mech_Name;
            MyCommand.Parameters.Add("@Mech_Address", SqlDbType.VarChar, 500);
            MyCommand.Parameters["@Mech_Address"].Value = Mech_Address;
            MyCommand.Parameters.Add("@Mech_Manager", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Mech_Manager"].Value = Mech_Manager;
            MyCommand.Parameters.Add("@Mech_Tel", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Mech_Tel"].Value = Mech_Tel;
            MyCommand.Parameters.Add("@Mech_Mail", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Mech_Mail"].Value = Mech_Mail;
            MyCommand.Parameters.Add("@Mech_FathID", SqlDbType.Int);
            MyCommand.Parameters["@Mech_FathID"].Value = Mech_FathID;
            MyCommand.Parameters.Add("@Mech_MarkInfo", SqlDbType.VarChar, 500);
            MyCommand.Parameters["@Mech_MarkInfo"].Value = Mech_MarkInfo;
            MyCommand.Parameters.Add("@Opera_ID", SqlDbType.Int);
            MyCommand.Parameters["@Opera_ID"].Value = Opera_ID;
            myAdapter.SelectCommand.Connection = myConn.OpenConn();
            try
            {
                myAdapter.Fill(ds);
            }
            finally
            {
                myConn.CloseConn();
            }
            return ds;
        }

        /// <summary>
        /// 存储过程,管理部门信息删除模块
        /// </summary>
        public void Sub_Mech_InfoDel(int Mech_ID, int Opera_ID)
        {
            // Passes the department ID and Opera_ID to Pro_Mech_InfoDel and ignores any result.
            // This method does not check that the ID exists.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_Mech_InfoDel";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            //部门ID
            MyCommand.Parameters.Add("@Mech_ID", SqlDbType.Int);
            MyCommand.Parameters["@Mech_ID"].Value = Mech_ID;
            MyCommand.Parameters.Add("@Opera_ID", SqlDbType.Int);
            MyCommand.Parameters["@Opera_ID"].Value = Opera_ID;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 根据部门ID取相应的名称
        /// </summary>
        public string Sub_Mech_GetNameByID(int departID)
        {
            // Looks up the name as the first column of the first row from Pro_Mech_GetNameByID.
            // The default label is returned for IDs -1 and 0 without opening a connection, and
            // also whenever the lookup throws.
            string Re_Str = "未分配";
            if (departID == -1 || departID.ToString().Length <= 0 || departID == 0)
            {
                Re_Str = "未分配";
            }
            else
            {
                try
                {
                    SqlCommand MyCommand = new SqlCommand();
                    MyCommand.CommandText = "Pro_Mech_GetNameByID";
                    MyCommand.CommandType = CommandType.StoredProcedure;
                    MyCommand.Connection = myConn.OpenConn();
                    MyCommand.Parameters.Add("@Mech_ID", SqlDbType.Int);
                    MyCommand.Parameters["@Mech_ID"].Value = departID;
                    // ExecuteScalar returns null when the procedure yields no rows, and the
                    // ToString call then throws, which the catch turns into the default label. A
                    // DBNull value instead gives an empty string, which is returned as is.
                    Re_Str = MyCommand.ExecuteScalar().ToString();
                }
                catch
                {
                    Re_Str = "未分配";
                }
                // CloseConn follows the try/catch, so it runs after both success and a caught
                // failure. It is reached only on this branch, because the guard branch never
                // obtains a connection.
                myConn.CloseConn();
            }
            return Re_Str;
        }

        /// <summary>
        /// 存储过程,用户新增修改模块
        /// </summary>
        public void Sub_SysUser_InfoManager(string Empl_Code, string Empl_PassWord, string Empl_Name, string Empl_Position, int Empl_MethID, int Empl_RGroupID, int Opera_ID)
        {
            // Forwards seven user fields to Pro_SysUser_InfoManager, with Opera_ID passed
            // unchanged for the procedure to interpret. Nothing is returned, so any new ID or
            // status the procedure produces is not available to the caller.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_SysUser_InfoManager";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            //用户code
            MyCommand.Parameters.Add("@Empl_Code", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Empl_Code"].Value = Empl_Code;
            //用户密码
            MyCommand.Parameters.Add("@Empl_PassWord", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Empl_PassWord"].Value = Empl_PassWord;
            //用户名称
            MyCommand.Parameters.Add("@Empl_Name", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Empl_Name"].Value = Empl_Name;
            //用户职位
            MyCommand.Parameters.Add("@Empl_Position", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Empl_Position"].Value = Empl_Position;
            //部门ID
            MyCommand.Parameters.Add("@Empl_MethID", SqlDbType.Int);
            MyCommand.Parameters["@Empl_MethID"].Value = Empl_MethID;
            //权限组ID
            MyCommand.Parameters.Add("@Empl_RGroupID", SqlDbType.Int);
            MyCommand.Parameters["@Empl_RGroupID"].Value = Empl_RGroupID;
            //操作ID
            MyCommand.Parameters.Add("@Opera_ID", SqlDbType.Int);
            MyCommand.Parameters["@Opera_ID"].Value = Opera_ID;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 存储过程,用户删除模块
        /// </summary>
        public void Sub_SysUser_InfoDel(int Empl_ID)
        {
            // Single-input call: the user ID goes to Pro_SysUser_InfoDel and the affected-row
            // count is discarded. Deleting an unknown ID therefore cannot be told apart from
            // success here.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_SysUser_InfoDel";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            //用户ID
            MyCommand.Parameters.Add("@Empl_ID", SqlDbType.Int);
            MyCommand.Parameters["@Empl_ID"].Value = Empl_ID;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 存储过程,客户资料大类,树型模块
        /// </summary>
        public void Sub_SysAutoItems_InfoManager(string Item_Name, int Item_FathID, int Opera_ID)
        {
            // Sends an item name, a parent ID and Opera_ID to Pro_SysAutoItems_InfoManager. This
            // method does not check that the parent ID refers to an existing item.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_SysAutoItems_InfoManager";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            //名称
            MyCommand.Parameters.Add("@Item_Name", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Item_Name"].Value = Item_Name;
            //所属父类
            MyCommand.Parameters.Add("@Item_FathID", SqlDbType.Int);
            MyCommand.Parameters["@Item_FathID"].Value = Item_FathID;
            //操作类型
            MyCommand.Parameters.Add("@Opera_ID", SqlDbType.Int);
            MyCommand.Parameters["@Opera_ID"].Value = Opera_ID;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 存储过程,用户设置密码模块
        /// </summary>
        public void Sub_SysUser_SetPass(int Empl_ID, string sNew_Pass)
        {
            // Unlike Sub_SysUser_EditPassWork, which identifies the user by code, this method
            // identifies the user by numeric ID. Both send the password as VarChar(50).
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_SysUser_SetPass";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            //用户ID
            MyCommand.Parameters.Add("@Empl_ID", SqlDbType.Int);
            MyCommand.Parameters["@Empl_ID"].Value = Empl_ID;
            //新密码
            MyCommand.Parameters.Add("@sNew_Pass", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@sNew_Pass"].Value = sNew_Pass;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 根据员工code取员工姓名1
        /// </summary>
        public string Sub_Manager_GetNameByCode(string Empl_Code)
        {
            // Returns the scalar from Pro_Manager_GetNameByCode as text, or the fallback label
            // when anything in the try throws, including the no-row case where ExecuteScalar
            // returns null. There is no guard for empty or null codes; they go to the procedure as
            // they are.
            string Re_Str = "未知";
            try
            {
                SqlCommand MyCommand = new SqlCommand();
                MyCommand.CommandText = "Pro_Manager_GetNameByCode";
                MyCommand.CommandType = CommandType.StoredProcedure;
                MyCommand.Connection = myConn.OpenConn();
                MyCommand.Parameters.Add("@Empl_Code", SqlDbType.VarChar, 50);
                MyCommand.Parameters["@Empl_Code"].Value = Empl_Code;
                Re_Str = MyCommand.ExecuteScalar().ToString();
            }
            catch
            {
                Re_Str = "未知";
            }
            // Runs whether or not the lookup failed, because the catch swallows every exception
            // type.
            myConn.CloseConn();
            return Re_Str;
        }

        /// <summary>
        /// 根据员工ID取员工姓名2
        /// </summary>
        public string Sub_Manager_GetNameByID(int Empl_ID)
        {
            // Same pattern as the code lookup but keyed by integer ID. Unlike the department
            // lookup, it has no -1/0 guard, so every ID reaches the procedure.
            string Re_Str = "未知";
            try
            {
                SqlCommand MyCommand = new SqlCommand();
                MyCommand.CommandText = "Pro_Manager_GetNameByID";
                MyCommand.CommandType = CommandType.StoredProcedure;
                MyCommand.Connection = myConn.OpenConn();
                MyCommand.Parameters.Add("@Empl_ID", SqlDbType.Int);
                MyCommand.Parameters["@Empl_ID"].Value = Empl_ID;
                Re_Str = MyCommand.ExecuteScalar().ToString();
            }
            catch
            {
                Re_Str = "未知";
            }
            myConn.CloseConn();
            return Re_Str;
        }

        /// <summary>
        /// 存储过程,菜单相关新增修改模块
        /// </summary>
        public void Sub_SysMenu_InfoManager(int Menu_Order, int Menu_Menu, int Menu_Fath, int Menu_No, string Menu_Name, string Menu_Url, int Opera_ID)
        {
            // Passes menu order, level, parent, number, name, URL and Opera_ID to
            // Pro_SysMenu_InfoManager. The URL may be up to 500 characters and the name up to 50;
            // longer values are cut at those sizes.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_SysMenu_InfoManager";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            //菜单顺序
            MyCommand.Parameters.Add("@Menu_Order", SqlDbType.Int);
            MyCommand.Parameters["@Menu_Order"].Value = Menu_Order;
            //菜单的层级
            MyCommand.Parameters.Add("@Menu_Menu", SqlDbType.Int);
            MyCommand.Parameters["@Menu_Menu"].Value = Menu_Menu;
            //父类MenuID
            MyCommand.Parameters.Add("@Menu_Fath", SqlDbType.Int);
            MyCommand.Parameters["@Menu_Fath"].Value = Menu_Fath;
            //菜单编号
            MyCommand.Parameters.Add("@Menu_No", SqlDbType.Int);
            MyCommand.Parameters["@Menu_No"].Value = Menu_No;
            //菜单名称
            MyCommand.Parameters.Add("@Menu_Name", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Menu_Name"].Value = Menu_Name;
            //菜单URL
            MyCommand.Parameters.Add("@Menu_Url", SqlDbType.VarChar, 500);
            MyCommand.Parameters["@Menu_Url"].Value = Menu_Url;
            //操作ID
            MyCommand.Parameters.Add("@Opera_ID", SqlDbType.Int);
            MyCommand.Parameters["@Opera_ID"].Value = Opera_ID;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 存储过程,菜单相关删除模块
        /// </summary>
        public void Sub_SysMenu_InfoDel(int Menu_ID)
        {
            // Sends only the menu ID to Pro_SysMenu_InfoDel and discards the affected-row count.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_SysMenu_InfoDel";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            //菜单ID
            MyCommand.Parameters.Add("@Menu_ID", SqlDbType.Int);
            MyCommand.Parameters["@Menu_ID"].Value = Menu_ID;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 存储过程,权限组，新增/修改模块1
        /// </summary>
        public void Sub_RightGroup_InfoManager(string RGroup_Name, int Opera_ID)
        {
            // Sends the group name and Opera_ID to Pro_RightGroup_InfoManager. No group ID is
            // passed by this method, so the procedure has only these two values to decide which
            // row it affects.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_RightGroup_InfoManager";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            //权限组名称
            MyCommand.Parameters.Add("@RGroup_Name", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@RGroup_Name"].Value = RGroup_Name;
            //操作ID
            MyCommand.Parameters.Add("@Opera_ID", SqlDbType.Int);
            MyCommand.Parameters["@Opera_ID"].Value = Opera_ID;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 存储过程,权限组，设置模块2
        /// </summary>
        public void Sub_RightGroup_RightSet(string RGroup_RList, int RGroup_ID)
        {
            // The whole permission list travels as one VarChar(8000) string, the largest fixed
            // VarChar size. Its format is whatever the procedure parses, and a longer list is cut
            // to 8000 characters before sending.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_RightGroup_RightSet";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            //权限列表
            MyCommand.Parameters.Add("@RGroup_RList", SqlDbType.VarChar, 8000);
            MyCommand.Parameters["@RGroup_RList"].Value = RGroup_RList;
            //权限组ID
            MyCommand.Parameters.Add("@RGroup_ID", SqlDbType.Int);
            MyCommand.Parameters["@RGroup_ID"].Value = RGroup_ID;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 根据权限组ID取相应的名称
        /// </summary>
        public string Sub_RGroup_GetNameByID(int RGroup_ID)
        {
            // Same guard and fallback pattern as Sub_Mech_GetNameByID, here calling
            // Pro_RGroup_GetNameByID.
            string Re_Str = "未分配";
            if (RGroup_ID == -1 || RGroup_ID.ToString().Length <= 0 || RGroup_ID == 0)
            {
                Re_Str = "未分配";
            }
            else
            {
                try
                {
                    SqlCommand MyCommand = new SqlCommand();
                    MyCommand.CommandText = "Pro_RGroup_GetNameByID";
                    MyCommand.CommandType = CommandType.StoredProcedure;
                    MyCommand.Connection = myConn.OpenConn();
                    // The group ID is bound under the name @Mech_ID, so the procedure's parameter
                    // must carry that name. Renaming only one side makes the call throw, and the
                    // catch then returns the default label.
                    MyCommand.Parameters.Add("@Mech_ID", SqlDbType.Int);
                    MyCommand.Parameters["@Mech_ID"].Value = RGroup_ID;
                    Re_Str = MyCommand.ExecuteScalar().ToString();
                }
                catch
                {
                    Re_Str = "未分配";
                }
                myConn.CloseConn();
            }
            return Re_Str;
        }

        /// <summary>
        /// 根据categoryid取相应的名称
        /// </summary>
        public string Sub_AutoItems_GetNameByID(int Item_ID)
        {
            // Same guard and fallback pattern as Sub_Mech_GetNameByID, here calling
            // Pro_AutoItem_GetNameByID.
            string Re_Str = "未分配";
            if (Item_ID == -1 || Item_ID.ToString().Length <= 0 || Item_ID == 0)
            {
                Re_Str = "未分配";
            }
            else
            {
                try
                {
                    SqlCommand MyCommand = new SqlCommand();
                    MyCommand.CommandText = "Pro_AutoItem_GetNameByID";
                    MyCommand.CommandType = CommandType.StoredProcedure;
                    MyCommand.Connection = myConn.OpenConn();
                    // The item ID is likewise bound under the name @Mech_ID; this must match the
                    // procedure's parameter name exactly.
                    MyCommand.Parameters.Add("@Mech_ID", SqlDbType.Int);
                    MyCommand.Parameters["@Mech_ID"].Value = Item_ID;
                    Re_Str = MyCommand.ExecuteScalar().ToString();
                }
                catch
                {
                    Re_Str = "未分配";
                }
                myConn.CloseConn();
            }
            return Re_Str;
        }

        /// <summary>
        /// 存储过程,客户资料新增修改模块
        /// </summary>
        public void Sub_Custom_InfoManager(string Cust_Code, string Cust_Name, string Cust_Tel, string Cust_Phone, string Cust_Mail, string Cust_Area, int Cust_VIP, int Cust_JSLeader, string Cust_Sex, string Cust_QQ, string Cust_AiHao, string Cust_BirthDay, string Cust_Company, string Cust_MarkInfo, int Opera_ID)
        {
            // Sends fifteen customer fields to Pro_Custom_InfoManager. The birthday goes as a
            // VarChar(50) string, so no date parsing or format check happens in this method.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_Custom_InfoManager";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            MyCommand.Parameters.Add("@Cust_Code", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Cust_Code"].Value = Cust_Code;
            MyCommand.Parameters.Add("@Cust_Name", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Cust_Name"].Value = Cust_Name;
            MyCommand.Parameters.Add("@Cust_Tel", SqlDbType.VarChar, 100);
            MyCommand.Parameters["@Cust_Tel"].Value = Cust_Tel;
            MyCommand.Parameters.Add("@Cust_Phone", SqlDbType.VarChar, 100);
            MyCommand.Parameters["@Cust_Phone"].Value = Cust_Phone;
            MyCommand.Parameters.Add("@Cust_Mail", SqlDbType.VarChar, 100);
            MyCommand.Parameters["@Cust_Mail"].Value = Cust_Mail;
            MyCommand.Parameters.Add("@Cust_Area", SqlDbType.VarChar, 100);
            MyCommand.Parameters["@Cust_Area"].Value = Cust_Area;
            MyCommand.Parameters.Add("@Cust_VIP", SqlDbType.Int);
            MyCommand.Parameters["@Cust_VIP"].Value = Cust_VIP;
            MyCommand.Parameters.Add("@Cust_JSLeader", SqlDbType.Int);
            MyCommand.Parameters["@Cust_JSLeader"].Value = Cust_JSLeader;
            MyCommand.Parameters.Add("@Cust_Sex", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Cust_Sex"].Value = Cust_Sex;
            MyCommand.Parameters.Add("@Cust_QQ", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Cust_QQ"].Value = Cust_QQ;
            // @Cust_AiHao and @Cust_MarkInfo use the Text type with no Size given, so they take
            // long text. The VarChar fields, by contrast, are cut at their Size.
            MyCommand.Parameters.Add("@Cust_AiHao", SqlDbType.Text);
            MyCommand.Parameters["@Cust_AiHao"].Value = Cust_AiHao;
            MyCommand.Parameters.Add("@Cust_BirthDay", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Cust_BirthDay"].Value = Cust_BirthDay;
            MyCommand.Parameters.Add("@Cust_Company", SqlDbType.VarChar, 100);
            MyCommand.Parameters["@Cust_Company"].Value = Cust_Company;
            MyCommand.Parameters.Add("@Cust_MarkInfo", SqlDbType.Text);
            MyCommand.Parameters["@Cust_MarkInfo"].Value = Cust_MarkInfo;
            MyCommand.Parameters.Add("@Opera_ID", SqlDbType.Int);
            MyCommand.Parameters["@Opera_ID"].Value = Opera_ID;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 存储过程,客户资料,地址信息新增修改模块
        /// </summary>
        public void Sub_CustAddress_InfoManager(int Cust_ID, string Cust_Address, string Cust_AddressType, string Cust_LinkMan, string Cust_LinkManTel, int Cust_AddDefault, string Cust_BaoZhuang, string Cust_YouJi, int Opera_ID)
        {
            // Sends a customer ID together with one address record's fields. Cust_AddDefault is an
            // int whose meaning is left entirely to Pro_CustAddress_InfoManager.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_CustAddress_InfoManager";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            MyCommand.Parameters.Add("@Cust_ID", SqlDbType.Int);
            MyCommand.Parameters["@Cust_ID"].Value = Cust_ID;
            MyCommand.Parameters.Add("@Cust_Address", SqlDbType.VarChar, 500);
            MyCommand.Parameters["@Cust_Address"].Value = Cust_Address;
            MyCommand.Parameters.Add("@Cust_AddressType", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Cust_AddressType"].Value = Cust_AddressType;
            MyCommand.Parameters.Add("@Cust_LinkMan", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Cust_LinkMan"].Value = Cust_LinkMan;
            MyCommand.Parameters.Add("@Cust_LinkManTel", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Cust_LinkManTel"].Value = Cust_LinkManTel;
            MyCommand.Parameters.Add("@Cust_AddDefault", SqlDbType.Int);
            MyCommand.Parameters["@Cust_AddDefault"].Value = Cust_AddDefault;
            MyCommand.Parameters.Add("@Cust_BaoZhuang", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Cust_BaoZhuang"].Value = Cust_BaoZhuang;
            MyCommand.Parameters.Add("@Cust_YouJi", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Cust_YouJi"].Value = Cust_YouJi;
            MyCommand.Parameters.Add("@Opera_ID", SqlDbType.Int);
            MyCommand.Parameters["@Opera_ID"].Value = Opera_ID;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 存储过程,活动信息新增修改模块
        /// </summary>
        public void Sub_HuoDong_InfoManager(string HD_Code, string HD_Name, string HD_Type, string HD_BeginDate, string HD_EndDate, string HD_Content, string HD_JoinList, int Opera_ID)
        {
            // Sends the activity fields to Pro_HuoDong_InfoManager. Begin and end dates go as
            // VarChar(20) strings rather than date types, so this method does no date parsing or
            // ordering check between them.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_HuoDong_InfoManager";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            MyCommand.Parameters.Add("@HD_Code", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@HD_Code"].Value = HD_Code;
            MyCommand.Parameters.Add("@HD_Name", SqlDbType.VarChar, 500);
            MyCommand.Parameters["@HD_Name"].Value = HD_Name;
            MyCommand.Parameters.Add("@HD_Type", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@HD_Type"].Value = HD_Type;
            MyCommand.Parameters.Add("@HD_BeginDate", SqlDbType.VarChar, 20);
            MyCommand.Parameters["@HD_BeginDate"].Value = HD_BeginDate;
            MyCommand.Parameters.Add("@HD_EndDate", SqlDbType.VarChar, 20);
            MyCommand.Parameters["@HD_EndDate"].Value = HD_EndDate;
            // Content uses the Text type without a Size, so it is not cut the way the VarChar
            // fields are.
            MyCommand.Parameters.Add("@HD_Content", SqlDbType.Text);
            MyCommand.Parameters["@HD_Content"].Value = HD_Content;
            MyCommand.Parameters.Add("@HD_JoinList", SqlDbType.VarChar, 500);
            MyCommand.Parameters["@HD_JoinList"].Value = HD_JoinList;
            MyCommand.Parameters.Add("@Opera_ID", SqlDbType.Int);
            MyCommand.Parameters["@Opera_ID"].Value = Opera_ID;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 文件资料,新增相关模块
        /// </summary>
        public void Sub_File_InfoManager(string Empl_Code, int Fath_ID, int File_Type, string File_Size, string File_SaveName, string File_RealName, int Opera_ID)
        {
            // Sends the owner code, parent ID, a type number, the size as text and the two names
            // File_SaveName and File_RealName to Pro_File_InfoManager. Each name is cut at 100
            // characters.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_File_InfoManager";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            MyCommand.Parameters.Add("@Empl_Code", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Empl_Code"].Value = Empl_Code;
            MyCommand.Parameters.Add("@Fath_ID", SqlDbType.Int);
            MyCommand.Parameters["@Fath_ID"].Value = Fath_ID;
            MyCommand.Parameters.Add("@File_Type", SqlDbType.Int);
            MyCommand.Parameters["@File_Type"].Value = File_Type;
            MyCommand.Parameters.Add("@File_Size", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@File_Size"].Value = File_Size;
            MyCommand.Parameters.Add("@File_SaveName", SqlDbType.VarChar, 100);
            MyCommand.Parameters["@File_SaveName"].Value = File_SaveName;
            MyCommand.Parameters.Add("@File_RealName", SqlDbType.VarChar, 100);
            MyCommand.Parameters["@File_RealName"].Value = File_RealName;
            MyCommand.Parameters.Add("@Opera_ID", SqlDbType.Int);
            MyCommand.Parameters["@Opera_ID"].Value = Opera_ID;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 根据员工Code取所在的文件夹
        /// </summary>
        public int Sub_File_GetBootIDByCode(string Empl_Code)
        {
            // Returns the integer from Pro_File_GetBootIDByCode, or 0 on any failure. No row gives
            // null and a NullReferenceException; DBNull gives an empty string and a
            // FormatException from int.Parse; text outside Int32 range gives an OverflowException.
            // A value of "17" parses to 17. Because 0 also means failure, a stored 0 and an error
            // look the same.
            int Re_ID = 0;
            try
            {
                SqlCommand MyCommand = new SqlCommand();
                MyCommand.CommandText = "Pro_File_GetBootIDByCode";
                MyCommand.CommandType = CommandType.StoredProcedure;
                MyCommand.Connection = myConn.OpenConn();
                MyCommand.Parameters.Add("@Empl_Code", SqlDbType.VarChar, 50);
                MyCommand.Parameters["@Empl_Code"].Value = Empl_Code;
                Re_ID = int.Parse(MyCommand.ExecuteScalar().ToString());
            }
            catch
            {
                Re_ID = 0;
            }
            myConn.CloseConn();
            return Re_ID;
        }

        /// <summary>
        /// 根据文件ID，取父类ID
        /// </summary>
        public int Sub_File_GetFathIDbyID(int File_ID)
        {
            // Same parse-or-0 rule as Sub_File_GetBootIDByCode, but keyed by file ID, so a
            // returned 0 covers both a stored 0 and a failed lookup.
            int Re_ID = 0;
            try
            {
                SqlCommand MyCommand = new SqlCommand();
                MyCommand.CommandText = "Pro_File_GetFathIDbyID";
                MyCommand.CommandType = CommandType.StoredProcedure;
                MyCommand.Connection = myConn.OpenConn();
                MyCommand.Parameters.Add("@File_ID", SqlDbType.Int);
                MyCommand.Parameters["@File_ID"].Value = File_ID;
                Re_ID = int.Parse(MyCommand.ExecuteScalar().ToString());
            }
            catch
            {
                Re_ID = 0;
            }
            myConn.CloseConn();
            return Re_ID;
        }

        /// <summary>
        /// 根据ID取该文件相应的名称
        /// </summary>
        public string Sub_File_GetSaveNameByID(int File_ID, int Name_Type)
        {
            // Name_Type is forwarded so the procedure can choose which name to return. IDs -1 and
            // 0, and any failure, all give the same fallback label.
            string Re_Str = "未知";
            if (File_ID == -1 || File_ID.ToString().Length <= 0 || File_ID == 0)
            {
                Re_Str = "未知";
            }
            else
            {
                try
                {
                    SqlCommand MyCommand = new SqlCommand();
                    MyCommand.CommandText = "Pro_File_GetSaveNameByID";
                    MyCommand.CommandType = CommandType.StoredProcedure;
                    MyCommand.Connection = myConn.OpenConn();
                    MyCommand.Parameters.Add("@File_ID", SqlDbType.Int);
                    MyCommand.Parameters["@File_ID"].Value = File_ID;
                    MyCommand.Parameters.Add("@Name_Type", SqlDbType.Int);
                    MyCommand.Parameters["@Name_Type"].Value = Name_Type;
                    Re_Str = MyCommand.ExecuteScalar().ToString();
                }
                catch
                {
                    Re_Str = "未知";
                }
                myConn.CloseConn();
            }
            return Re_Str;
        }

        /// <summary>
        /// 根据文件ID取相应类型
        /// </summary>
        public int Sub_File_GetFileTypeByID(int File_ID)
        {
            // IDs -1 and 0, a missing row, a non-numeric value and a connection error all return
            // 0. Otherwise the parsed integer from Pro_File_GetFileTypeByID is returned.
            int Re_Type = 1;
            if (File_ID == -1 || File_ID.ToString().Length <= 0 || File_ID == 0)
            {
                Re_Type = 0;
            }
            else
            {
                try
                {
                    SqlCommand MyCommand = new SqlCommand();
                    MyCommand.CommandText = "Pro_File_GetFileTypeByID";
                    MyCommand.CommandType = CommandType.StoredProcedure;
                    MyCommand.Connection = myConn.OpenConn();
                    MyCommand.Parameters.Add("@File_ID", SqlDbType.Int);
                    MyCommand.Parameters["@File_ID"].Value = File_ID;
                    Re_Type = int.Parse(MyCommand.ExecuteScalar().ToString());
                }
                catch
                {
                    Re_Type = 0;
                }
                myConn.CloseConn();
            }
            return Re_Type;
        }

        /// <summary>
        /// 文件资料模块，移动管理
        /// </summary>
        public void Sub_File_MoveManage(string File_List, int New_FathID, int Move_Type)
        {
            // Sends File_List as one VarChar(1000) string, cut beyond that length, together with
            // the new parent ID and Move_Type. How the list is split and what each Move_Type does
            // are left to Pro_File_MoveManage.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_File_MoveManage";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            MyCommand.Parameters.Add("@File_List", SqlDbType.VarChar, 1000);
            MyCommand.Parameters["@File_List"].Value = File_List;
            MyCommand.Parameters.Add("@New_FathID", SqlDbType.Int);
            MyCommand.Parameters["@New_FathID"].Value = New_FathID;
            MyCommand.Parameters.Add("@Move_Type", SqlDbType.Int);
            MyCommand.Parameters["@Move_Type"].Value = Move_Type;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }

        /// <summary>
        /// 存储过程,文件夹删除模块(连同其下所有文件夹及文件,只删除该用户的)
        /// </summary>
        public void Sub_File_InfoDel(int File_ID, string Empl_Code)
        {
            // Passes the employee code alongside the file ID to Pro_File_InfoDel. Nothing is
            // returned, so the caller cannot learn whether anything was removed.
            SqlCommand MyCommand = new SqlCommand();
            MyCommand.CommandText = "Pro_File_InfoDel";
            MyCommand.CommandType = CommandType.StoredProcedure;
            MyCommand.Connection = myConn.OpenConn();
            MyCommand.Parameters.Add("@File_ID", SqlDbType.Int);
            MyCommand.Parameters["@File_ID"].Value = File_ID;
            MyCommand.Parameters.Add("@Empl_Code", SqlDbType.VarChar, 50);
            MyCommand.Parameters["@Empl_Code"].Value = Empl_Code;
            MyCommand.ExecuteNonQuery();
            myConn.CloseConn();
        }
    }
}
