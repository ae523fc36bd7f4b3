/*
 * Runs named stored procedures and returns a row count, an open reader or a filled DataSet. Each
 * public method builds its command through CreateCommand and uses a new connection for each call.
 * The connection string is read from configuration on first use and then cached in a static field,
 * unless it was set earlier.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace Common
{
    public class DbTools
    {
        private static string connectionString;

        /// <summary>
        /// 数据库连接字符串，未设置时读取配置文件中名为ConnectionString的连接字符串
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                // If the config has no entry of that name, the indexer returns null and this line
                // throws NullReferenceException.
                if (connectionString == null)
                    connectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
                return connectionString;
            }
            set { connectionString = value; }
        }

        private static SqlCommand CreateCommand(string procName, SqlParameter[] parms, SqlConnection conn)
        {
            SqlCommand cmd = new SqlCommand(procName, conn);
            cmd.CommandType = CommandType.StoredProcedure;
            // AddRange throws if a SqlParameter already belongs to another command, so each call
            // needs fresh parameter objects.
            cmd.Parameters.AddRange(parms);
            return cmd;
        }

        /// <summary>
        /// 执行存储过程，输出参数的值写回参数对象
        /// </summary>
        /// <param name="procName">存储过程名</param>
        /// <param name="parms">参数数组</param>
        /// <returns>受影响的行数(int型)</returns>
        public static int ExectueNoQuery(string procName, SqlParameter[] parms)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                SqlCommand cmd = CreateCommand(procName, parms, conn);
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行存储过程，返回打开的SqlDataReader，关闭它时同时关闭连接
        /// </summary>
        /// <param name="procName">存储过程名</param>
        /// <param name="parms">参数数组</param>
        /// <returns>SqlDataReader</returns>
        public static SqlDataReader ExecuteReader(string procName, SqlParameter[] parms)
        {
            SqlConnection conn = new SqlConnection(ConnectionString);
            SqlCommand cmd = CreateCommand(procName, parms, conn);
            conn.Open();
            // The connection stays open after this returns. It closes only when the caller closes
            // or disposes the reader.
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// 执行存储过程，返回结果集
        /// </summary>
        /// <param name="procName">存储过程名</param>
        /// <param name="parms">参数数组</param>
        /// <returns>DataSet</returns>
        public static DataSet ExecuteQuery(string procName, SqlParameter[] parms)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                DataSet ds = new DataSet();
                // Fill opens the closed connection itself and closes it again afterwards. Each
                // result set becomes one table in ds.
                new SqlDataAdapter(CreateCommand(procName, parms, conn)).Fill(ds);
                return ds;
            }
        }
    }
}
