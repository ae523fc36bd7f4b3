/*
 * Maps article operations onto named database commands run through DbTools. Each method builds a
 * SqlParameter array, copies entity fields or arguments into it by index, and calls
 * ExectueNoQuery, ExecuteReader or ExecuteQuery. Writes report success as a returned count above
 * zero. The single-article lookup fills a caller-supplied ArticleEntity from the first reader row.
 * List queries hand back the DataSet unchanged. No state is kept between calls, so the methods may
 * be called in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;
using Entity;

namespace DataAccess
{
    /// <summary>
    /// Holds no fields; every call builds its own parameters, so one instance can serve any number
    /// of calls.
    /// </summary>
    public class ArticleAccess
    {
        /// <summary>
        /// 添加一个新文章
        /// </summary>
        /// <param name="article">文章实体类对象</param>
        /// <returns>true为添加成功(bool型)</returns>
        public bool AddArticle(ArticleEntity article)
        {
            // Names, types and order here must match the AddArticle command. Values are assigned
            // below by array index, so adding or reordering a parameter shifts every later index.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserID",SqlDbType.Int),
                                                      new SqlParameter("@CateID",SqlDbType.Int),
                                                      new SqlParameter("@Title",SqlDbType.NVarChar,200),
                                                      new SqlParameter("@Content",SqlDbType.NText),
                                                      new SqlParameter("@Abstract",SqlDbType.NVarChar,500),
                                                      new SqlParameter("@PubDate",SqlDbType.DateTime)
                                                      };
            // No ArticleID is sent and none is read back, so after a successful insert the
            // caller's entity still lacks the new ID.
            parms[0].Value = article.UserID;
            parms[1].Value = article.CateID;
            parms[2].Value = article.Title;
            parms[3].Value = article.Content;
            parms[4].Value = article.Abstract;
            parms[5].Value = article.PubDate;
            // Any returned count above zero means success; a count of 1 gives true and 0 gives
            // false.
            if (DbTools.ExectueNoQuery("AddArticle", parms) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 修改文章实体类对象
        /// </summary>
        /// <param name="oldArticle">文章实体类对象</param>
        /// <param name="newArticle">新的文章实体类对象</param>
        /// <returns>true为修改成功(bool型)</returns>
        public bool ModifyArticle(ArticleEntity oldArtcile, ArticleEntity newArticle)
        {
            // The old entity supplies only the article ID and its current category. Title,
            // content, abstract and the new category come from newArticle, whose own ArticleID is
            // not used.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@ArticleID",SqlDbType.Int),
                                                      new SqlParameter("@OldCateID",SqlDbType.Int),
                                                      new SqlParameter("@NewCateID",SqlDbType.Int),
                                                      new SqlParameter("@Title",SqlDbType.NVarChar,200),
                                                      new SqlParameter("@Content",SqlDbType.NText),
                                                      new SqlParameter("@Abstract",SqlDbType.NVarChar,500),
                                                      };
            // PubDate and UserID are not among the parameters, so this method cannot change them.
            parms[0].Value = oldArtcile.ArticleID;
            parms[1].Value = oldArtcile.CateID;
            parms[2].Value = newArticle.CateID;
            parms[3].Value = newArticle.Title;
            parms[4].Value = newArticle.Content;
            parms[5].Value = newArticle.Abstract;
            // Returns true only for a returned count above zero.
            if (DbTools.ExectueNoQuery("ModifyArticle", parms) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 删除文章
        /// </summary>
        /// <param name="article">文章实体类对象</param>
        /// <returns>true为删除成功(bool类型)</returns>
        public bool DeleteArticle(ArticleEntity article)
        {
            // Only ArticleID is read from the entity; every other field may be left unset.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@ArticleID",SqlDbType.Int)
                                                      };
            parms[0].Value = article.ArticleID;
            // A returned count of zero gives false, anything above zero gives true.
            if (DbTools.ExectueNoQuery("DeleteArticle", parms) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 获取文章信息
        /// </summary>
        /// <param name="article">属性ArticleID赋值的文章实体类对象</param>
        /// <returns>true为成功(bool类型)</returns>
        public bool GetArticleByArticleID(ref ArticleEntity article)
        {
            // Stays false unless a row is read, so a missing article returns false and leaves the
            // entity untouched.
            bool result = false;
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@ArticleID",SqlDbType.Int)
                                                      };
            // ArticleID is the only input; the same entity object is then filled with the results.
            parms[0].Value = article.ArticleID;
            SqlDataReader dr = DbTools.ExecuteReader("[GetArticleByArticleID]", parms);
            // Only the first row is read; any further rows are ignored.
            if (dr.Read())
            {
                // Abstract is the only column checked for DBNull; on null the entity keeps
                // whatever Abstract it already had.
                if (!dr.IsDBNull(dr.GetOrdinal("Abstract")))
                    article.Abstract = dr["Abstract"].ToString();
                // These columns are read without a DBNull check, so the command must return
                // non-null values for them or the conversions throw.
                article.CateID = Convert.ToInt32(dr["CateID"]);
                article.Clicks = Convert.ToInt32(dr["Clicks"]);
                article.Comments = Convert.ToInt32(dr["Comments"]);
                article.Content = dr["Content"].ToString();
                article.PubDate = Convert.ToDateTime(dr["PubDate"]);
                article.Title = Convert.ToString(dr["Title"]);
                article.UserID = Convert.ToInt32(dr["UserID"]);
                result = true;
            }
            // Closed on the found and not-found paths alike before returning.
            dr.Close();
            return result;
        }
        /// <summary>
        /// 按照文章分类编号和用户编号获取分页数据
        /// </summary>
        /// <param name="cateID">文章分类编号(int类型)</param>
        /// <param name="UserID">用户编号(int类型)</param>
        /// <param name="pageIndex">页号(int类型)</param>
        /// <param name="pageSize">每页大小(int类型)</param>
        /// <returns>DataSet</returns>
        public DataSet GetAricleByCateIDAndUserID(int cateID, int UserID, int pageIndex, int pageSize)
        {
            // Paging values are passed through unchanged and are not checked here, so their base
            // and limits are whatever the command defines.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@CategoryID",SqlDbType.Int),
                                                      new SqlParameter("@UserID",SqlDbType.Int),
                                                      new SqlParameter("@PageIndex",SqlDbType.Int),
                                                      new SqlParameter("@PageSize",SqlDbType.Int)
                                                      };
            parms[0].Value = cateID;
            parms[1].Value = UserID;
            parms[2].Value = pageIndex;
            parms[3].Value = pageSize;
            // The DataSet from ExecuteQuery is returned as is, without inspecting its tables.
            return DbTools.ExecuteQuery("[GetArticleByCategoryIDAndUserID]", parms);
        }
        /// <summary>
        /// 按照用户编号获取分页数据
        /// </summary>
        /// <param name="UserID">用户编号(int类型)</param>
        /// <param name="pageIndex">页号(int类型)</param>
        /// <param name="pageSize">每页大小(int类型)</param>
        /// <returns>DataSet</returns>
        public DataSet GetAricleByUserID(int UserID, int pageIndex, int pageSize)
        {
            // Same paging shape as GetAricleByCateIDAndUserID, without the category filter
            // parameter.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserID",SqlDbType.Int),
                                                      new SqlParameter("@PageIndex",SqlDbType.Int),
                                                      new SqlParameter("@PageSize",SqlDbType.Int)
                                                      };
            parms[0].Value = UserID;
            parms[1].Value = pageIndex;
            parms[2].Value = pageSize;
            return DbTools.ExecuteQuery("[GetArticleByUserID]", parms);
        }
        /// <summary>
        /// 获取博客园热门文章
        /// </summary>
        /// <param name="count">获取数量(int类型)</param>
        /// <returns>DataSet</returns>
        public DataSet GetHotArticle(int count)
        {
            // count goes straight to @Count; a zero or negative value is not rejected here.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@Count",SqlDbType.Int),
                                                      };
            parms[0].Value = count;
            return DbTools.ExecuteQuery("GetHotArticle", parms);
        }
        /// <summary>
        /// 获取博客园点击率男的博客
        /// </summary>
        /// <param name="count">获取数量(int类型)</param>
        /// <returns>DataSet</returns>
        public DataSet GetHotBlog(int count)
        {
            // Identical parameter setup to GetHotArticle; only the command name differs.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@Count",SqlDbType.Int),
                                                      };
            parms[0].Value = count;
            return DbTools.ExecuteQuery("GetHotBlog", parms);
        }
        /// <summary>
        /// 获取最近的博客文章标题(供RSS使用)
        /// </summary>
        /// <param name="count">获取数量(int类型)</param>
        /// <returns>DataSet</returns>
        public DataSet GetRecentArticleByUserID(int UserID, int count)
        {
            // UserID comes first and count second, matching @UserID and @Count.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserID",SqlDbType.Int),
                                                      new SqlParameter("@Count",SqlDbType.Int)
                                                      };
            parms[0].Value = UserID;
            parms[1].Value = count;
            return DbTools.ExecuteQuery("GetRecentArticlesByUserID", parms);
        }
        /// <summary>
        /// 获取最新的灌篮文章
        /// </summary>
        /// <param name="count">获取数量(int类型)</param>
        /// <returns>DataSet</returns>
        public DataSet GetNewArticle(int count)
        {
            // Same single @Count setup as GetHotArticle, run against GetNewArticle.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@Count",SqlDbType.Int),
                                                      };
            parms[0].Value = count;
            return DbTools.ExecuteQuery("GetNewArticle", parms);
        }
        /// <summary>
        /// 获取文章的上一篇和下一篇文章 信息
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetPreAndNextArticle(int ArticleID)
        {
            // Only the current article's ID is sent; which neighbours come back and in what shape
            // is decided by the command.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@ArticleID",SqlDbType.Int),
                                                      };
            parms[0].Value = ArticleID;
            return DbTools.ExecuteQuery("GetPreAndNextArticle", parms);
        }
    }
}
