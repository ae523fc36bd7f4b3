/*
 * Runs the board procedures end to end: it creates a board, registers a user, posts a thread and a
 * reply to it, then prints the board's posts and the thread. Call wraps DbTools.ExecuteQuery and
 * keeps only the first table, so every procedure it calls must return at least one result set,
 * even where the result is discarded. The new board and post IDs are taken from the first row and
 * column of the AddItem and AddPost results and feed all later calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace BBSExample
{
    /// <summary>
    /// LocaleBBS 的示例：像论坛前台一样按名称调用 SQLBBS 的存储过程，连接字符串来自App.config
    /// </summary>
    public class Program
    {
        private static DataTable Call(string proc, params SqlParameter[] parms)
        {
            return DbTools.ExecuteQuery(proc, parms).Tables[0];
        }

        private static void Print(string title, DataTable table)
        {
            Console.WriteLine(title);
            // ItemArray gives the row's values in column order. DBNull values print as empty text.
            foreach (DataRow row in table.Rows)
                Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
        }

        public static void Main(string[] args)
        {
            int itemID = Convert.ToInt32(Call("AddItem", new SqlParameter("@pItemName", "Lobby"), new SqlParameter("@pItemIntro", "Say hello"),
                new SqlParameter("@pParentID", -1)).Rows[0][0]);
            Call("Register", new SqlParameter("@pUserName", "alice"), new SqlParameter("@pPassword", "secret"), new SqlParameter("@pSex", 1),
                new SqlParameter("@pEmail", "alice@example.com"), new SqlParameter("@pTrueName", "Alice"), new SqlParameter("@pAddress", "Beijing"),
                new SqlParameter("@pQuestion", "Pet?"), new SqlParameter("@pAnswer", "Cat"), new SqlParameter("@pShowEmail", 1), new SqlParameter("@pRoleID", -1));
            int postID = Convert.ToInt32(Call("AddPost", new SqlParameter("@pItemID", itemID), new SqlParameter("@pUserName", "alice"),
                new SqlParameter("@pTitle", "Hello everyone"), new SqlParameter("@pContent", "My first post."), new SqlParameter("@pAttachmentID", -1)).Rows[0][0]);
            // Only the row count comes back here, and it is discarded. @pRePostID ties the reply
            // to the post created just above.
            DbTools.ExectueNoQuery("AddRePost", new SqlParameter[] { new SqlParameter("@pItemID", itemID), new SqlParameter("@pUserName", "alice"),
                new SqlParameter("@pTitle", "Re: Hello everyone"), new SqlParameter("@pContent", "Replying to myself."), new SqlParameter("@pRePostID", postID) });

            Print("Posts of board " + itemID + " (PostID | UserName | Title | Content | AttachmentID | PostTime | LastModified):",
                Call("GetArticleByItemID", new SqlParameter("@pItemID", itemID)));
            Print("Thread of post " + postID + " (PostID | UserName | Title | Content | AttachmentID | PostTime | LastModified | ItemID):",
                Call("GetArticleByPostID", new SqlParameter("@pPostID", postID)));
        }
    }
}
