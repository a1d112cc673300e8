/*
 * Wraps one SqlConnection built from the ConnectionString app setting; OpenConn and CloseConn open
 * and close that same shared object.
 */
using System.Data.SqlClient;

namespace ObroLix
{
    public class DataConn
    {
        private SqlConnection myConn = null;
        public DataConn()
        {
            myConn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        }

        //OpenConn
        public SqlConnection OpenConn()
        {
            // Opens only when Closed, so repeated calls return the same connection; other states,
            // such as Broken, are returned unopened.
            if (myConn.State == System.Data.ConnectionState.Closed) myConn.Open();

            return myConn;
        }

        //CloseConn
        public void CloseConn()
        {
            if (myConn.State == System.Data.ConnectionState.Open) myConn.Close();
        }
    }
}
