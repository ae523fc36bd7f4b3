/*
 * Walks the blog business layer as a front end would. It makes sure user demo exists and logs in,
 * then uses the UserID read from login afterwards for every later call. It adds a category and two
 * articles in it, comments on one of them, and prints the user's articles, the newest and hottest
 * lists, and that article's comments. Register, Login and GetArticleByArticleID take their entity
 * by ref.
 */
using System;
using System.Collections;
using System.Data;
using Bussiness;
using Entity;

namespace BlogExample
{
    /// <summary>
    /// 博客后端的示例：像前台一样调用业务层，连接字符串来自App.config
    /// </summary>
    public class Program
    {
        private static void Print(string title, DataSet ds)
        {
            Console.WriteLine(title);
            foreach (DataRow row in ds.Tables[0].Rows)
                Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
        }

        public static void Main(string[] args)
        {
            UserInfoBussiness users = new UserInfoBussiness();
            UserInfoEntity user = new UserInfoEntity { UserName = "demo", Password = "123456", BlogName = "Demo's blog", Email = "demo@example.com", RegisterDate = DateTime.Now };
            // Checking first means a second run skips registration for the existing user.
            if (!users.IsUserNameExist(user))
                users.Register(ref user);
            UserInfoEntity login = new UserInfoEntity { UserName = "demo", Password = "123456" };
            Console.WriteLine("Login of demo: " + users.Login(ref login) + ", UserID " + login.UserID);

            UserCategoryBussiness categories = new UserCategoryBussiness();
            categories.AddCategory(new UserCategoryEntity { UserID = login.UserID, CategoryName = "Notes", Date = DateTime.Now });
            ArrayList cates = categories.GetCategoryByUserID(login);
            // The last entry of the list is used as the category's ID. If cates is empty, the
            // index is -1 and the ArrayList indexer throws ArgumentOutOfRangeException.
            int cateID = ((UserCategoryEntity)cates[cates.Count - 1]).CateID;

            ArticleBussiness articles = new ArticleBussiness();
            articles.AddArticle(new ArticleEntity { UserID = login.UserID, CateID = cateID, Title = "Hello, blog", Content = "My first article.", Abstract = "First", PubDate = DateTime.Now });
            articles.AddArticle(new ArticleEntity { UserID = login.UserID, CateID = cateID, Title = "Second thoughts", Content = "My second article.", PubDate = DateTime.Now });
            DataSet own = articles.GetArticleByUserID(login.UserID, 10, 1);
            // Rows[1] is the second row of the first table, so the result must hold at least two
            // rows. With fewer rows this throws IndexOutOfRangeException.
            ArticleEntity first = new ArticleEntity { ArticleID = Convert.ToInt32(own.Tables[0].Rows[1]["ArticleID"]) };
            // Only ArticleID was set on first. The title printed on the last line is read from
            // first after this call.
            articles.GetArticleByArticleID(ref first);
            CommentsBussiness comments = new CommentsBussiness();
            comments.AddComment(new CommentsEntity { ArticleID = first.ArticleID, Commenter = "reader", Content = "Nice start!", Date = DateTime.Now, CommenterURL = "http://example.com" });

            Print("Articles of demo (ArticleID | CateID | Title | Abstract | PubDate | Clicks | Comments):", articles.GetArticleByUserID(login.UserID, 10, 1));
            Print("Newest articles (ArticleID | UserID | UserName | Title | Abstract | PubDate):", articles.GetNewArticle(5));
            Print("Hottest articles (ArticleID | UserID | UserName | Title | Clicks):", articles.GetHotArticle(5));
            Print("Comments on \"" + first.Title + "\" (CommentID | Commenter | Content | Date | CommenterURL):", comments.GetCommentsByArticleID(first.ArticleID, 10, 1));
        }
    }
}
