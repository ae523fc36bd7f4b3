/*
 * Runs the given command text with its parameters inside SQL Server and sends the command's
 * results to the calling session through the context pipe.
 */
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;

public class DBTools
{
    /// <summary>
    /// 存储过程的主体：执行命令文本，并将结果发送给调用方
    /// </summary>
    /// <param name="cmdText">命令文本</param>
    /// <param name="param">参数</param>
    public static void CreateStoredProcedure(string cmdText, params SqlParameter[] param)
    {
        SqlCommand command = new SqlCommand(cmdText);
        command.Parameters.AddRange(param);
        SqlContext.Pipe.ExecuteAndSend(command);
    }
}
