/*
 * Wraps three comment operations as named database commands run through DbTools. One insert
 * reports success as a returned count above zero, and two reads return the resulting DataSet
 * directly. Each method builds its own SqlParameter array, so calls share no state.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Entity;
using Common;

namespace DataAccess
{
    public class CommentsAccess
    {
        /// <summary>
        /// 添加一个新评论
        /// </summary>
        /// <param name="ce">CommentsEntity评论实体类对象</param>
        /// <returns>true添加成功(bool型)</returns>
        public bool AddComment(CommentsEntity ce)
        {
            // Values are set below by index, so this order (article, commenter, content, date,
            // commenter URL) must stay in step with the assignments.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@ArticleID",SqlDbType.Int),
                                                      new SqlParameter("@Commenter",SqlDbType.NVarChar,50),
                                                      new SqlParameter("@Content",SqlDbType.NText),
                                                      new SqlParameter("@Date",SqlDbType.DateTime),
                                                      new SqlParameter("@CommenterURL",SqlDbType.NVarChar,50)
                                                      };
            parms[0].Value = ce.ArticleID;
            parms[1].Value = ce.Commenter;
            parms[2].Value = ce.Content;
            parms[3].Value = ce.Date;
            parms[4].Value = ce.CommenterURL;
            // True only when the returned count is above zero; for example 1 gives true and 0
            // gives false.
            if (DbTools.ExectueNoQuery("AddComment", parms) > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 根据文章编号获取该文章的所有评论
        /// </summary>
        /// <param name="ArticleID">文章编号(int型)</param>
        /// <returns>DataSet</returns>
        public DataSet GetCommentsByArticleID(int ArticleID, int PageSize, int PageIndex)
        {
            // PageSize comes before PageIndex both in the arguments and in this array, the reverse
            // of the paging methods in ArticleAccess.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@ArticleID",SqlDbType.Int),
                                                      new SqlParameter("@PageSize",SqlDbType.Int),
                                                      new SqlParameter("@PageIndex",SqlDbType.Int)
                                                      };
            parms[0].Value = ArticleID;
            parms[1].Value = PageSize;
            parms[2].Value = PageIndex;
            // No bounds are checked on the paging values before they are sent.
            return DbTools.ExecuteQuery("GetCommentsByArticleID", parms);
        }
        /// <summary>
        /// 获取最近评论 (rss)
        /// </summary>
        /// <param name="UserID">用户编号</param>
        /// <param name="count">获取数量(int类型)</param>
        /// <returns>DataSet</returns>
        public DataSet GetRecentCommentsByUserID(int UserID, int count)
        {
            // UserID and count go to @UserID and @Count unchanged.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserID",SqlDbType.Int),
                                                      new SqlParameter("@Count",SqlDbType.Int),
                                                      };
            parms[0].Value = UserID;
            parms[1].Value = count;
            return DbTools.ExecuteQuery("GetRecentCommentsByUserID", parms);
        }
    }
}
