/*
 * Static helpers run SQL text or prepared SqlCommand objects against SQL Server and return
 * nothing, a scalar, a live reader, a schema table, or a filled DataSet or DataTable, or write
 * DataTable edits back. Each call opens its own connection from the static conStr, which must be
 * set through ConnectionString first, except in the overload that takes its own connection string.
 * Most methods close the connection in a finally block, while the reader methods leave closing to
 * the caller. Some methods wrap errors in a plain Exception carrying the statement text; the
 * others rethrow them.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    public class SqlDb
    {
        /// <summary>
        /// The static constructor is empty, so this field is assigned only through the
        /// ConnectionString setter and must be set before the first database call.
        /// </summary>
        private static string conStr;

        static SqlDb()
        {
        }

        private static string GetConStr()
        {
            return System.Configuration.ConfigurationSettings.AppSettings["connectionString"];
        }
        public static string ConnectionString
        {
            get
            {
                return conStr;
            }

            set
            {
                conStr = value;
            }
        }
        
        /// <summary>
        /// 执行没有返回值的sql语句
        /// </summary>
        /// <param name="sqlStr"></param>
        public static void Exec(string sqlStr)
        {
            SqlConnection connection = null;

            try
            {
                connection = new SqlConnection(conStr);
                connection.Open();
                SqlCommand command = new SqlCommand(sqlStr, connection);
                command.ExecuteNonQuery();
            }
            catch (SqlException err)
            {
                // Only SqlException is caught here, and it becomes a plain Exception whose message
                // includes the statement text; other exceptions pass through unchanged.
                throw new Exception("执行语句" + sqlStr + "时出错,错误信息：" + err.Message);
            }
            finally
            {
                connection.Close();
            }
        }

        public static void Exec(SqlCommand cmd)
        {
            SqlConnection connection = null;

            try
            {
                connection = new SqlConnection(conStr);
                connection.Open();
                // The caller builds and owns the command, and only its connection is supplied
                // here; after finally closes it, the command still points at that closed
                // connection.
                cmd.Connection = connection;
                cmd.ExecuteNonQuery();
            }
            catch (SqlException err)
            {
                throw err;
            }
            finally
            {
                connection.Close();
            }
        }

        //带专用连接字符串的存储过程
        public static void Exec(string connectionStr,SqlCommand sqlCmd)
        {
            // Uses the given connection string instead of conStr, so it works whether or not
            // ConnectionString was set; the bare throw keeps the original stack trace.
            SqlConnection connection = new SqlConnection(connectionStr);
            try
            {
                connection.Open();
                sqlCmd.Connection = connection;
                sqlCmd.ExecuteNonQuery();
            }
            catch
            {
                throw;
            }
            finally
            {
                connection.Close();
            }
        }

        public static SqlDataReader GetDataReader(string sqlStr)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(conStr);
                connection.Open();
                SqlCommand command = new SqlCommand(sqlStr, connection);
                // CommandBehavior.CloseConnection ties the connection to the reader, and there is
                // no finally here, so on success the connection stays open until the caller closes
                // the returned reader.
                SqlDataReader re = command.ExecuteReader(CommandBehavior.CloseConnection);

                return re;
            }
            catch (SqlException err)
            {
                connection.Close();
                throw new Exception("执行语句（" + sqlStr + "）时出错, 错误信息：" +err.Message);
            }
        }

        public static SqlDataReader GetDataReader(SqlCommand cmd)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(conStr);
                connection.Open();
                cmd.Connection = connection;
                // Callers in User and UserPermission close the reader after reading, which also
                // closes this connection.
                SqlDataReader re = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                return re;
            }
            catch (SqlException err)
            {
                connection.Close();
                throw new Exception("执行语句（" + cmd.CommandText + "）时出错, 错误信息：" + err.Message);
            }
        }
     


        public static object GetScalar(SqlCommand cmd)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(conStr);
                connection.Open();
                cmd.Connection = connection;
                // ExecuteScalar returns the first column of the first row, null when there are no
                // rows and DBNull.Value when that cell is NULL, so callers must handle both.
                object re = cmd.ExecuteScalar();

                return re;
            }
            catch (SqlException err)
            {
                throw err;
            }
            finally
            {
                connection.Close();
            }
        }

        public static object GetScalar(string sqlStr)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(conStr);
                connection.Open();
                SqlCommand command = new SqlCommand(sqlStr, connection);
                object re = command.ExecuteScalar();

                return re;
            }
            catch (SqlException err)
            {
                throw err;
            }
            finally
            {
                connection.Close();
            }
        }

        public static DataTable GetTableSchema(string sqlStr)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(conStr);
                connection.Open();
                SqlCommand command = new SqlCommand(sqlStr, connection);
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection | CommandBehavior.SingleRow);

                // GetSchemaTable returns a separate DataTable with one row per result column, so
                // it stays usable after finally closes the connection.
                return reader.GetSchemaTable();
            }
            catch (SqlException err)
            {
                throw err;
            }
            finally
            {
                connection.Close();
            }
        }

        public static DataSet GetDataSet(string sqlStr)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(conStr);
                connection.Open();
                SqlDataAdapter adapter = new SqlDataAdapter(sqlStr, connection);
                DataSet ds = new DataSet();

                // Results go into a table named "t"; further result sets become extra tables, but
                // GetDataTable returns only the first. Closing again in finally does nothing on a
                // closed connection.
                adapter.Fill(ds, "t");
                connection.Close();
                return ds;
            }
            catch (Exception err)
            {
                throw new Exception("执行语句（" + sqlStr + "）时出错, 错误信息：" +err.Message);
            }
            finally
            {
                connection.Close();
            }
        }

        public static DataSet GetDataSet(SqlCommand sqlcmd)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(conStr);
                connection.Open();
                sqlcmd.Connection = connection;
                SqlDataAdapter adapter = new SqlDataAdapter(sqlcmd);
                DataSet ds = new DataSet();

                adapter.Fill(ds, "t");
                connection.Close();
                return ds;
            }
            catch (Exception err)
            {
                throw new Exception("执行语句（" + sqlcmd.CommandText + "）时出错, 错误信息：" + err.Message);
            }
            finally
            {
                connection.Close();
            }
        }

        public static DataTable GetDataTable(string sqlStr)
        {
            DataSet ds = GetDataSet(sqlStr);

            return ds.Tables[0];
        }

        public static DataTable GetDataTable(SqlCommand sqlcmd)
        {
            DataSet ds = GetDataSet(sqlcmd);

            return ds.Tables[0];
        }

        //批量更新， selectStr代表操作该表的select语句
        public static void BatchUpdate(DataSet ds, string selectStr)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(conStr);
                connection.Open();
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = new SqlCommand(selectStr, connection);
                SqlCommandBuilder builder = new SqlCommandBuilder(adapter);
                // The command builder derives INSERT, UPDATE and DELETE from the select command
                // when Update runs, which needs the selected columns to include a primary key or
                // unique column; only the first table is written.
                adapter.Update(ds.Tables[0]);
            }
            catch (Exception err)
            {
                throw new Exception("批更新数据时出错, 错误信息：" +err.Message);
            }
            finally
            {
                connection.Close();
            }
        }

        //tableName 为要操作的表名
        public static void BatchUpdate(DataTable dt, string tableName)
        {
            // GetChanges returns a copy holding only added, modified and deleted rows, so
            // unchanged rows never reach the adapter.
            DataTable dtChanges = dt.GetChanges();
            if (dtChanges == null) return;  //在数据集合里没有任何变化

            SqlConnection connection = null;
            string selectStr = string.Format("SELECT * FROM {0}", tableName);
            try
            {
                connection = new SqlConnection(conStr);
                connection.Open();
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = new SqlCommand(selectStr, connection);
                SqlCommandBuilder builder = new SqlCommandBuilder(adapter); //自动产生修改该表的Insert, delete, update语句

                adapter.Update(dtChanges);
                // Update accepts changes only on the copy, so the original is marked unchanged
                // here; without this the same edits would be sent again on the next call.
                dt.AcceptChanges();
            }
            catch (DBConcurrencyException)
            {
                // An UPDATE or DELETE matched no row because stored values differ from the row's
                // original values; unlike the branch below, dt keeps its pending edits.
                throw new Exception("在您操作时可能有其他人可变了数据，请刷新后重新操作!");
            }
            catch (Exception err)
            {
                // Any other failure reverts dt to its last accepted state, discarding all pending
                // edits, before the error is wrapped.
                dt.RejectChanges();
                throw new Exception("批更新数据时出错, 错误信息：" + err.Message);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// 把对象str变成带单引号（'）的字符串，若str为null，则返回''
        /// </summary>
        /// <param name="str">要处理的对象</param>
        /// <returns>加上单引号后的字符串</returns>
        public static string QuotedStr(object str)
        {
            if (str == null)
            {
                return  "''";

            }
            else
            {
                // Embedded quotes are doubled so the value stays one SQL literal: it's becomes
                // 'it''s', and the number 5 becomes '5'.
                return "'" + str.ToString().Replace("'", "''") + "'";
            }
        }

        public static string ToStr(object str)
        {
            if (str == null)
            {
                return "";
            }
            else
            {
                return str.ToString();
            }
        }

        //是否为数字值
        public static bool IsNum(object val)
        {
            try
            {
                // "3.5" and 7 give true and "abc" gives false; null gives true because
                // Convert.ToSingle turns it into 0.
                Convert.ToSingle(val);
                return true;
            }
            catch
            {
                return false;
            }
        }

        //是否为可转换为布尔型的值
        public static bool IsBool(object val)
        {
            try
            {
                // Accepts bools, "true" and "false" in any case, and numbers; the string "1"
                // throws and gives false, while null converts to false and so gives true.
                Convert.ToBoolean(val);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
