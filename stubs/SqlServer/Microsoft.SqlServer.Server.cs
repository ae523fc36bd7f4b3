// 替代 SQL Server 的桩(stand-in for Microsoft SQL Server): SQL Server 进程内 API 中本项目调用的部分
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SqlServerStandIn;

namespace Microsoft.SqlServer.Server
{
    /// <summary>
    /// 标记作为存储过程部署的公共静态方法
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SqlProcedureAttribute : Attribute
    {
    }

    /// <summary>
    /// 正在执行的 CLR 存储过程的上下文
    /// </summary>
    public sealed class SqlContext
    {
        [ThreadStatic]
        private static SqlPipe pipe;

        /// <summary>
        /// 调用方会话的管道
        /// </summary>
        public static SqlPipe Pipe
        {
            get { return pipe; }
            internal set { pipe = value; }
        }
    }

    /// <summary>
    /// 把结果发送给调用方的管道
    /// </summary>
    public sealed class SqlPipe
    {
        private readonly TdsServer server;
        private readonly TdsWriter output;

        internal SqlPipe(TdsServer server, TdsWriter output)
        {
            this.server = server;
            this.output = output;
        }

        /// <summary>
        /// 在上下文连接上执行命令，并把每个结果集和受影响的行数发送给调用方；值为null的参数作为NULL
        /// </summary>
        /// <param name="command">命令文本及其参数</param>
        public void ExecuteAndSend(SqlCommand command)
        {
            Dictionary<string, object> vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (SqlParameter p in command.Parameters)
                vars[p.ParameterName] = p.Value;
            foreach (string statement in TdsServer.Statements(command.CommandText))
                server.Execute(statement, vars, output);
        }
    }
}
