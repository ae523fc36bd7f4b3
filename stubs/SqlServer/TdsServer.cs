// 替代 SQL Server 的桩(stand-in for Microsoft SQL Server): 在 127.0.0.1 上以 TDS 协议为 System.Data.SqlClient 服务,
// 把 SQL 交给内存中的 SQLite 执行; 只支持本项目用到的 T-SQL 存储过程与 SQL CLR 存储过程
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.Server;

namespace SqlServerStandIn
{
    /// <summary>
    /// SQL Server 的替代品，数据库为内存中的 SQLite
    /// </summary>
    public class TdsServer
    {
        private const RegexOptions Options = RegexOptions.Singleline | RegexOptions.IgnoreCase;
        private readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");
        private readonly Dictionary<string, Procedure> procedures = new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase);
        private TcpListener listener;

        private class Procedure
        {
            public string Name;
            public List<Param> Params = new List<Param>();
            public List<string> Body;
            public MethodInfo Method;
        }

        private class Param
        {
            public string Name;
            public string Type;
            public string Default;
            public bool Output;
        }

        /// <summary>
        /// 创建数据库，执行 T-SQL 脚本(.sql)，部署 SQL CLR 程序集(.dll)
        /// </summary>
        /// <param name="files">脚本与程序集的路径</param>
        public TdsServer(params string[] files)
        {
            db.Open();
            foreach (string file in files)
            {
                if (file.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                    Deploy(Assembly.LoadFrom(Path.GetFullPath(file)));
                else
                    foreach (string batch in Regex.Split(Regex.Replace(File.ReadAllText(file), "--[^\n]*", ""), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                        RunBatch(batch);
            }
        }

        /// <summary>
        /// 监听的端口
        /// </summary>
        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// 在 127.0.0.1 的指定端口上开始监听(0为任一空闲端口)
        /// </summary>
        /// <param name="port">端口</param>
        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        public void Stop()
        {
            listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => new TdsSession(this, client).Run()) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
            }
        }

        /// <summary>
        /// When a .dll file is listed, every public static method of an exported type that carries
        /// SqlProcedure is registered under its bare method name. SQL Server instead needs CREATE
        /// ASSEMBLY and a CREATE PROCEDURE ... EXTERNAL NAME for each procedure.
        /// </summary>
        private void Deploy(Assembly assembly)
        {
            foreach (Type type in assembly.GetExportedTypes())
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if (method.IsDefined(typeof(SqlProcedureAttribute)))
                        procedures[method.Name] = new Procedure
                        {
                            Name = method.Name,
                            Method = method,
                            Params = method.GetParameters().Select(p => new Param { Name = "@" + p.Name }).ToList()
                        };
        }

        private void RunBatch(string batch)
        {
            Match m = Regex.Match(batch, @"^\s*CREATE\s+PROC(?:EDURE)?\s+\[?(\w+)\]?(.*?)\bAS\b(.*)$", Options);
            if (!m.Success)
            {
                foreach (string statement in Statements(batch))
                    using (SqliteCommand cmd = Command(statement, new Dictionary<string, object>()))
                        cmd.ExecuteNonQuery();
                return;
            }
            Procedure proc = new Procedure { Name = m.Groups[1].Value };
            foreach (Match p in Regex.Matches(m.Groups[2].Value, @"(@\w+)\s+(\w+(?:\s*\(\s*\w+\s*\))?)(?:\s*=\s*('[^']*'|[\w.-]+))?(\s+OUT(?:PUT)?\b)?", Options))
                proc.Params.Add(new Param { Name = p.Groups[1].Value, Type = p.Groups[2].Value, Default = p.Groups[3].Success ? p.Groups[3].Value : null, Output = p.Groups[4].Success });
            Match body = Regex.Match(m.Groups[3].Value, @"^\s*BEGIN\b(.*)\bEND\s*;?\s*$", Options);
            proc.Body = Statements(body.Success ? body.Groups[1].Value : m.Groups[3].Value);
            procedures[proc.Name] = proc;
        }

        /// <summary>
        /// 按不在字符串或方括号中的分号拆分语句
        /// </summary>
        /// <param name="sql">SQL文本</param>
        /// <returns>非空的语句</returns>
        internal static List<string> Statements(string sql)
        {
            List<string> parts = new List<string>();
            int start = 0;
            char close = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                if (close != '\0')
                {
                    if (sql[i] == close)
                        close = '\0';
                }
                else if (sql[i] == '\'' || sql[i] == '[')
                    close = sql[i] == '[' ? ']' : '\'';
                else if (sql[i] == ';')
                {
                    parts.Add(sql.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(sql.Substring(start));
            return parts.Where(p => p.Trim().Length > 0).ToList();
        }

        /// <summary>
        /// 把 SQLite 不认识的 T-SQL 写法改写为 SQLite 的写法
        /// </summary>
        private static string Dialect(string sql)
        {
            sql = Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+PRIMARY\s+KEY", "integer PRIMARY KEY AUTOINCREMENT", Options);
            sql = Regex.Replace(sql, @"@@IDENTITY|\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", Options);
            sql = Regex.Replace(sql, @"\bGETDATE\s*\(\s*\)", "strftime('%Y-%m-%d %H:%M:%f','now','localtime')", Options);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "ifnull(", Options);
            return Regex.Replace(sql, @"(\[LocaleBBS\]\.)?\[dbo\]\.", "", Options);
        }

        private SqliteCommand Command(string sql, Dictionary<string, object> vars)
        {
            SqliteCommand cmd = db.CreateCommand();
            cmd.CommandText = Dialect(sql);
            foreach (KeyValuePair<string, object> v in vars)
                cmd.Parameters.AddWithValue(v.Key, v.Value ?? DBNull.Value);
            return cmd;
        }

        private object Scalar(string expression, Dictionary<string, object> vars)
        {
            using (SqliteCommand cmd = Command("SELECT " + expression, vars))
            {
                return cmd.ExecuteScalar();
            }
        }

        internal void Execute(string sql, Dictionary<string, object> vars, TdsWriter output)
        {
            using (SqliteCommand cmd = Command(sql, vars))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                if (reader.FieldCount > 0)
                    output.ResultSet(reader);
                else
                    output.Done(0xFF, 0x11, 0, Math.Max(reader.RecordsAffected, 0));
            }
        }

        internal void Call(string name, List<RpcParam> args, TdsWriter output)
        {
            // A single lock on the database makes calls from all connections run one at a time.
            // SQL Server runs sessions concurrently.
            lock (db)
            {
                Procedure proc;
                if (!procedures.TryGetValue(name.Trim('[', ']'), out proc))
                    throw new InvalidOperationException("Could not find stored procedure '" + name + "'.");
                Func<Param, RpcParam> argOf = p => args.Find(a => string.Equals(a.Name, p.Name, StringComparison.OrdinalIgnoreCase));
                Dictionary<string, object> vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (Param p in proc.Params)
                {
                    RpcParam arg = argOf(p);
                    if (arg != null && !arg.Default)
                        vars[p.Name] = arg.Value;
                    else if (p.Default != null)
                        vars[p.Name] = Scalar(p.Default, vars);
                    else
                        throw new InvalidOperationException("Procedure or function '" + proc.Name + "' expects parameter '" + p.Name + "', which was not supplied.");
                }
                if (proc.Method != null)
                {
                    ParameterInfo[] ps = proc.Method.GetParameters();
                    object[] values = ps.Select(p => Convert.ChangeType(vars["@" + p.Name], p.ParameterType)).ToArray();
                    SqlContext.Pipe = new SqlPipe(this, output);
                    try
                    {
                        proc.Method.Invoke(null, values);
                    }
                    catch (TargetInvocationException e)
                    {
                        throw e.InnerException;
                    }
                    finally
                    {
                        SqlContext.Pipe = null;
                    }
                }
                else
                {
                    // Statements run in order, and only SET @name = expression gets special
                    // handling. IF, WHILE, DECLARE or RETURN reach SQLite unchanged, whereas SQL
                    // Server executes such control flow inside a procedure.
                    foreach (string statement in proc.Body)
                    {
                        Match set = Regex.Match(statement, @"^\s*SET\s+(@\w+)\s*=(.*)$", Options);
                        if (set.Success)
                            vars[set.Groups[1].Value] = Scalar(set.Groups[2].Value, vars);
                        else
                            Execute(statement, vars, output);
                    }
                }
                // The return status is always 0. SQL Server sends the value given by the
                // procedure's RETURN statement.
                output.ReturnStatus(0);
                foreach (Param p in proc.Params.Where(p => p.Output))
                {
                    RpcParam arg = argOf(p);
                    if (arg != null && arg.Output)
                        output.ReturnValue(arg.Ordinal, arg.Name, TdsWriter.SqlType(p.Type), vars[p.Name]);
                }
                output.Done(0xFE, 0, 0, 0);
            }
        }
    }
}
