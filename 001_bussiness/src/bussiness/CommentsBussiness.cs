/*
 * Forwards comment creation and paged lookup by article to CommentsAccess. Each call uses a fresh
 * instance and returns its result unchanged.
 */
using Entity;
using DataAccess;
using System.Data;

namespace Bussiness
{
    public class CommentsBussiness
    {
        public bool AddComment(CommentsEntity ce)
        {
            return new CommentsAccess().AddComment(ce);
        }

        public DataSet GetCommentsByArticleID(int ArticleID, int PageSize, int PageIndex)
        {
            return new CommentsAccess().GetCommentsByArticleID(ArticleID, PageSize, PageIndex);
        }
    }
}
