/*
 * Passes article requests straight through to ArticleAccess. Each call creates a new access
 * instance, so no state is shared between calls. Each method hands back the access layer's bool or
 * DataSet unchanged.
 */
using DataAccess;
using Entity;
using System.Data;

namespace Bussiness
{
    public class ArticleBussiness
    {
        public bool AddArticle(ArticleEntity ae)
        {
            return new ArticleAccess().AddArticle(ae);
        }

        public bool DeleteArticle(ArticleEntity ae)
        {
            return new ArticleAccess().DeleteArticle(ae);
        }

        /// <summary>
        /// Reorders the arguments for the access call: the category ID goes before the user ID, and
        /// the page index goes before the page size. The order callers use here therefore differs
        /// from the order passed on.
        /// </summary>
        public DataSet GetArticleByCateIDAndUserID(int UserID, int CateID, int PageSize, int PageIndex)
        {
            return new ArticleAccess().GetAricleByCateIDAndUserID(CateID, UserID,
                PageIndex, PageSize);
        }

        public DataSet GetArticleByUserID(int UserID, int PageSize, int PageIndex)
        {
            return new ArticleAccess().GetAricleByUserID(UserID, PageIndex, PageSize);
        }

        /// <summary>
        /// The entity is passed by ref, so whatever entity the access call leaves in ae is what the
        /// caller holds afterwards.
        /// </summary>
        public bool GetArticleByArticleID(ref ArticleEntity ae)
        {
            return new ArticleAccess().GetArticleByArticleID(ref ae);
        }

        public DataSet GetHotArticle(int count)
        {
            return new ArticleAccess().GetHotArticle(count);
        }

        public DataSet GetHotBlog(int count)
        {
            return new ArticleAccess().GetHotBlog(count);
        }

        public DataSet GetNewArticle(int count)
        {
            return new ArticleAccess().GetNewArticle(count);
        }

        public DataSet GetPreAndNextArticle(int ArticleID)
        {
            return new ArticleAccess().GetPreAndNextArticle(ArticleID);
        }

        public DataSet GetRecentArticleByUserID(int UserID, int count)
        {
            return new ArticleAccess().GetRecentArticleByUserID(UserID, count);
        }

        public bool ModifyArticle(ArticleEntity oldArticle, ArticleEntity newArticle)
        {
            return new ArticleAccess().ModifyArticle(oldArticle, newArticle);
        }
    }
}
