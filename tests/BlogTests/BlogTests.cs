/*
 * Drives the blog's business classes against a TdsServer loaded with Blog.sql, which BlogServer
 * starts and points DbTools.ConnectionString at. Most business methods only return bool, so the
 * helpers recover generated ids by reading data back. New users are read from the ref entity
 * Register fills in, categories from the last entry of the user's category list, and articles from
 * the user's newest article. Each test registers its own user names, so these look-ups only see
 * its own rows even though all tests share one database. Column flattens one result table of a
 * DataSet to strings for ordered comparisons.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Bussiness;
using Common;
using DataAccess;
using Entity;
using SqlServerStandIn;
using Xunit;

namespace BlogTests
{
    /// <summary>
    /// 在空闲端口上启动装有博客数据库的 SQL Server 替代品
    /// </summary>
    public class BlogServer : IDisposable
    {
        /// <summary>
        /// Only the Blog.sql script is loaded; unlike the BBS tests, no procedure assembly is
        /// added.
        /// </summary>
        private readonly TdsServer server = new TdsServer(Path.Combine(AppContext.BaseDirectory, "Blog.sql"));

        /// <summary>
        /// Port 0 lets the server choose a free port, and the connection string is built after
        /// Start so Port holds the real value.
        /// </summary>
        public BlogServer()
        {
            server.Start(0);
            DbTools.ConnectionString = "Data Source=127.0.0.1," + server.Port;
        }

        public void Dispose()
        {
            server.Stop();
        }
    }

    public class BlogTests : IClassFixture<BlogServer>
    {
        /// <summary>
        /// Each test instance gets its own business objects, and they reach the database only
        /// through the shared DbTools connection string.
        /// </summary>
        private readonly UserInfoBussiness users = new UserInfoBussiness();
        private readonly UserCategoryBussiness categories = new UserCategoryBussiness();
        private readonly ArticleBussiness articles = new ArticleBussiness();
        private readonly CommentsBussiness comments = new CommentsBussiness();

        /// <summary>
        /// Register takes the entity by ref and writes the new UserID and the hashed password back
        /// into it, which the caller receives.
        /// </summary>
        private UserInfoEntity Register(string name, string password = "secret")
        {
            UserInfoEntity ue = new UserInfoEntity { UserName = name, Password = password, BlogName = name + "'s blog", Email = name + "@example.com", RegisterDate = DateTime.Now };
            Assert.True(users.Register(ref ue));
            return ue;
        }

        /// <summary>
        /// The new category is taken as the last entry of the user's list, so this relies on
        /// GetCategoryByUserID listing the newest category last.
        /// </summary>
        private UserCategoryEntity AddCategory(UserInfoEntity user, string name)
        {
            Assert.True(categories.AddCategory(new UserCategoryEntity { UserID = user.UserID, CategoryName = name, Date = DateTime.Now }));
            ArrayList list = categories.GetCategoryByUserID(user);
            return (UserCategoryEntity)list[list.Count - 1];
        }

        /// <summary>
        /// The id is read from GetRecentArticleByUserID(user, 1), the user's single newest article,
        /// which is the one just added as long as no other article for this user is added in
        /// between.
        /// </summary>
        private ArticleEntity AddArticle(UserInfoEntity user, UserCategoryEntity cate, string title)
        {
            ArticleEntity ae = new ArticleEntity { UserID = user.UserID, CateID = cate.CateID, Title = title, Content = "Content of " + title, PubDate = DateTime.Now };
            Assert.True(articles.AddArticle(ae));
            ae.ArticleID = Convert.ToInt32(articles.GetRecentArticleByUserID(user.UserID, 1).Tables[0].Rows[0]["ArticleID"]);
            return ae;
        }

        /// <summary>
        /// GetCategoryByCateID fills the ref entity from the CateID alone, and ArticleCount is the
        /// stored per-category count that the article tests track.
        /// </summary>
        private int ArticleCount(int cateID)
        {
            UserCategoryEntity cate = new UserCategoryEntity { CateID = cateID };
            Assert.True(categories.GetCategoryByCateID(ref cate));
            return cate.ArticleCount;
        }

        /// <summary>
        /// ToString turns a DBNull into "". The table argument picks the result set, since
        /// GetPreAndNextArticle returns two.
        /// </summary>
        private static string[] Column(DataSet ds, string name, int table = 0)
        {
            DataRowCollection rows = ds.Tables[table].Rows;
            string[] values = new string[rows.Count];
            for (int i = 0; i < rows.Count; i++)
                values[i] = rows[i][name].ToString();
            return values;
        }

        [Fact]
        public void Register_StoresMd5OfPasswordAndSetsUserID()
        {
            UserInfoEntity ue = Register("alice");
            Assert.True(ue.UserID > 0);
            // After Register the entity's Password holds the md5 hex text, 32 characters long, not
            // the plain password.
            Assert.Equal(Common.Common.md5("secret"), ue.Password);
            Assert.Equal(32, ue.Password.Length);
            Assert.True(users.IsUserNameExist(new UserInfoEntity { UserName = "alice" }));
            Assert.False(users.IsUserNameExist(new UserInfoEntity { UserName = "nobody" }));

            UserInfoEntity again = new UserInfoEntity { UserName = "alice", Password = "x", BlogName = "b", Email = "e", RegisterDate = DateTime.Now };
            // A second registration with the same name surfaces as a SqlException rather than a
            // false return.
            Assert.Throws<SqlException>(() => users.Register(ref again));
        }

        [Fact]
        public void Login_AcceptsOnlyTheRightPasswordOfAKnownUser()
        {
            int id = Register("bob").UserID;
            UserInfoEntity unknown = new UserInfoEntity { UserName = "nobody", Password = "secret" };
            UserInfoEntity wrong = new UserInfoEntity { UserName = "bob", Password = "wrong" };
            UserInfoEntity right = new UserInfoEntity { UserName = "bob", Password = "secret" };
            Assert.False(users.Login(ref unknown));
            Assert.False(users.Login(ref wrong));
            Assert.True(users.Login(ref right));
            // A successful Login fills UserID into the ref entity.
            Assert.Equal(id, right.UserID);
        }

        [Fact]
        public void Profile_IsReadAndUpdatedAndAnUnsetBirthdayStaysEmpty()
        {
            UserInfoEntity ue = Register("carol");
            ue.Address = "Beijing";
            ue.Description = "hello";
            ue.Birthday = new DateTime(1990, 5, 6);
            Assert.True(users.UpateUserInfo(ue));
            ue.IconURL = "/icons/carol.png";
            Assert.True(users.UpdateUserIcon(ue));

            UserInfoEntity read = new UserInfoEntity { UserID = ue.UserID };
            Assert.True(users.GetUserInfoByUserID(ref read));
            Assert.Equal(new object[] { "carol", "carol's blog", "Beijing", "hello", new DateTime(1990, 5, 6), "/icons/carol.png" },
                new object[] { read.UserName, read.BlogName, read.Address, read.Description, read.Birthday, read.IconURL });

            // This entity has a UserName but no UserID, and the update still lands on carol's row.
            // Its unset Birthday (DateTime.MinValue) reads back as MinValue and its null Address
            // overwrites the old value.
            UserInfoEntity noBirthday = new UserInfoEntity { UserName = "carol", Email = "new@example.com", BlogName = "New blog" };
            Assert.True(users.UpateUserInfo(noBirthday));
            read = new UserInfoEntity { UserID = ue.UserID };
            Assert.True(users.GetUserInfoByUserID(ref read));
            Assert.Equal(DateTime.MinValue, read.Birthday);
            Assert.Null(read.Address);
            Assert.Equal("new@example.com", read.Email);

            UserInfoEntity missing = new UserInfoEntity { UserID = -1 };
            // An id with no row makes GetUserInfoByUserID return false.
            Assert.False(users.GetUserInfoByUserID(ref missing));
        }

        [Fact]
        public void ModifyPassword_ReplacesTheOldPassword()
        {
            Register("dave", "old");
            Assert.True(users.ModifyPassword(new UserInfoEntity { UserName = "dave", Password = "new" }));
            UserInfoEntity oldLogin = new UserInfoEntity { UserName = "dave", Password = "old" };
            UserInfoEntity newLogin = new UserInfoEntity { UserName = "dave", Password = "new" };
            Assert.False(users.Login(ref oldLogin));
            Assert.True(users.Login(ref newLogin));
        }

        [Fact]
        public void ActiveCode_IsAddedReadAndDeleted()
        {
            UserInfoEntity ue = Register("erin");
            DateTime date = new DateTime(2026, 1, 2, 3, 4, 5);
            Assert.True(users.AddActiveCode(new UserActiveCodeEntity { FromUser = ue, ActiveCode = "ABC123", Date = date }));
            UserActiveCodeEntity active = new UserActiveCodeEntity { FromUser = new UserInfoEntity { UserName = "erin" } };
            // The code is found through FromUser.UserName alone, and the same entity is filled
            // with ActiveCode and Date.
            Assert.True(users.GetActiveCodeByUserName(ref active));
            Assert.Equal("ABC123", active.ActiveCode);
            Assert.Equal(date, active.Date);

            users.DeleteActiveCode(active);
            Assert.False(users.GetActiveCodeByUserName(ref active));

            UserInfoEntity user = new UserInfoEntity { UserName = "erin" };
            // GetEmailByUserName fills the Email of the ref entity from the stored user.
            users.GetEmailByUserName(ref user);
            Assert.Equal("erin@example.com", user.Email);
        }

        [Fact]
        public void Category_IsAddedListedRenamedAndDeleted()
        {
            UserInfoEntity ue = Register("frank");
            UserCategoryEntity cate = AddCategory(ue, "Notes");
            Assert.Equal("Notes", cate.CategoryName);
            // A new category starts with an ArticleCount of 0.
            Assert.Equal(0, cate.ArticleCount);

            cate.CategoryName = "Diary";
            Assert.True(categories.ModifyCategory(cate));
            UserCategoryEntity read = new UserCategoryEntity { CateID = cate.CateID };
            Assert.True(categories.GetCategoryByCateID(ref read));
            Assert.Equal("Diary", read.CategoryName);

            categories.DeleteCategoryByID(cate);
            Assert.Empty(categories.GetCategoryByUserID(ue));
            Assert.False(categories.GetCategoryByCateID(ref read));
            // After deletion both the look-up and ModifyCategory return false for the removed
            // CateID.
            Assert.False(categories.ModifyCategory(read));
        }

        [Fact]
        public void Article_AddModifyMoveAndDeleteKeepTheCategoriesCounts()
        {
            UserInfoEntity ue = Register("grace");
            UserCategoryEntity first = AddCategory(ue, "First");
            UserCategoryEntity second = AddCategory(ue, "Second");
            ArticleEntity ae = AddArticle(ue, first, "One");
            AddArticle(ue, first, "Two");
            Assert.Equal(2, ArticleCount(first.CateID));

            // A 5000-character body checks that long content is stored and read back unchanged.
            string longContent = new string('长', 5000);
            ArticleEntity moved = new ArticleEntity { CateID = second.CateID, Title = "One, moved", Content = longContent, Abstract = "Short" };
            // Moving an article to another category shifts the counts: first goes from 2 to 1 and
            // second from 0 to 1.
            Assert.True(articles.ModifyArticle(ae, moved));
            Assert.Equal(1, ArticleCount(first.CateID));
            Assert.Equal(1, ArticleCount(second.CateID));
            ArticleEntity read = new ArticleEntity { ArticleID = ae.ArticleID };
            Assert.True(articles.GetArticleByArticleID(ref read));
            Assert.Equal(new object[] { second.CateID, "One, moved", longContent, "Short" }, new object[] { read.CateID, read.Title, read.Content, read.Abstract });

            Assert.True(articles.DeleteArticle(read));
            Assert.Equal(0, ArticleCount(second.CateID));
            Assert.False(articles.DeleteArticle(read));
            Assert.False(articles.ModifyArticle(read, moved));
            Assert.Equal(1, ArticleCount(first.CateID));
            Assert.False(articles.GetArticleByArticleID(ref read));
        }

        [Fact]
        public void ReadingAnArticle_CountsAClickAndFindsItsNeighbours()
        {
            UserInfoEntity ue = Register("heidi");
            UserCategoryEntity cate = AddCategory(ue, "All");
            ArticleEntity one = AddArticle(ue, cate, "One");
            UserInfoEntity other = Register("ivan");
            AddArticle(other, AddCategory(other, "Other"), "Someone else's");
            ArticleEntity two = AddArticle(ue, cate, "Two");
            ArticleEntity three = AddArticle(ue, cate, "Three");

            ArticleEntity read = new ArticleEntity { ArticleID = two.ArticleID };
            Assert.True(articles.GetArticleByArticleID(ref read));
            Assert.True(articles.GetArticleByArticleID(ref read));
            // Each GetArticleByArticleID counts one click, so two reads give Clicks = 2.
            Assert.Equal(2, read.Clicks);
            Assert.Equal(ue.UserID, read.UserID);
            Assert.Equal("Content of Two", read.Content);

            DataSet ds = articles.GetPreAndNextArticle(two.ArticleID);
            // Table 0 holds the previous article and table 1 the next one. The first article has
            // no previous row and the last has no next row.
            Assert.Equal(new[] { "One" }, Column(ds, "Title", 0));
            Assert.Equal(new[] { "Three" }, Column(ds, "Title", 1));
            Assert.Empty(articles.GetPreAndNextArticle(one.ArticleID).Tables[0].Rows);
            Assert.Empty(articles.GetPreAndNextArticle(three.ArticleID).Tables[1].Rows);
        }

        [Fact]
        public void BloggersLists_ArePagedNewestFirst()
        {
            UserInfoEntity ue = Register("kate");
            UserCategoryEntity a = AddCategory(ue, "A");
            UserCategoryEntity b = AddCategory(ue, "B");
            AddArticle(ue, a, "A1");
            AddArticle(ue, b, "B1");
            AddArticle(ue, a, "A2");

            // With a page size of 2 and pages numbered from 1, newest first: page 1 is A2, B1,
            // page 2 is A1, and page 3 is empty.
            Assert.Equal(new[] { "A2", "B1" }, Column(articles.GetArticleByUserID(ue.UserID, 2, 1), "Title"));
            Assert.Equal(new[] { "A1" }, Column(articles.GetArticleByUserID(ue.UserID, 2, 2), "Title"));
            Assert.Empty(articles.GetArticleByUserID(ue.UserID, 2, 3).Tables[0].Rows);
            // Filtering by category keeps only A's articles, still newest first.
            Assert.Equal(new[] { "A2", "A1" }, Column(articles.GetArticleByCateIDAndUserID(ue.UserID, a.CateID, 10, 1), "Title"));
            Assert.Equal(new[] { "A2", "B1" }, Column(articles.GetRecentArticleByUserID(ue.UserID, 2), "Title"));
        }

        [Fact]
        public void SiteLists_ShowTheNewestAndMostClicked()
        {
            UserInfoEntity ue = Register("leo");
            UserCategoryEntity cate = AddCategory(ue, "Hot");
            ArticleEntity hot = AddArticle(ue, cate, "Very hot");
            AddArticle(ue, cate, "Newest");
            ArticleEntity read = new ArticleEntity { ArticleID = hot.ArticleID };
            // Five reads give "Very hot" 5 clicks, which puts it first in GetHotArticle even
            // though "Newest" is the latest article site-wide.
            for (int i = 0; i < 5; i++)
                articles.GetArticleByArticleID(ref read);

            Assert.Equal(new[] { "Newest" }, Column(articles.GetNewArticle(1), "Title"));
            Assert.Equal(new[] { "Very hot" }, Column(articles.GetHotArticle(1), "Title"));
            Assert.Equal(new[] { "leo" }, Column(articles.GetHotBlog(1), "UserName"));
            Register("mia");
            // GetNewBlog lists users by newest registration first, so mia, registered just now,
            // comes before leo.
            Assert.Equal(new[] { "mia", "leo" }, Column(users.GetNewBlog(2), "UserName"));
        }

        [Fact]
        public void Comments_AreCountedPagedAndListedForRss()
        {
            UserInfoEntity ue = Register("nick");
            ArticleEntity ae = AddArticle(ue, AddCategory(ue, "C"), "Commented");
            // The comments are dated 1, 2 and 3 minutes ahead, which gives the date order that the
            // paging and recent-comment checks below rely on.
            for (int i = 1; i <= 3; i++)
                Assert.True(comments.AddComment(new CommentsEntity { ArticleID = ae.ArticleID, Commenter = "reader" + i, Content = "Comment " + i, Date = DateTime.Now.AddMinutes(i), CommenterURL = "http://example.com/" + i }));

            ArticleEntity read = new ArticleEntity { ArticleID = ae.ArticleID };
            Assert.True(articles.GetArticleByArticleID(ref read));
            // Adding comments raises the article's Comments count to 3.
            Assert.Equal(3, read.Comments);
            // Comments are paged oldest first with pages numbered from 1: with a page size of 2,
            // page 1 holds comments 1 and 2 and page 2 holds comment 3.
            Assert.Equal(new[] { "Comment 1", "Comment 2" }, Column(comments.GetCommentsByArticleID(ae.ArticleID, 2, 1), "Content"));
            Assert.Equal(new[] { "Comment 3" }, Column(comments.GetCommentsByArticleID(ae.ArticleID, 2, 2), "Content"));
            // The recent comments on this user's articles come newest first, limited to 2, so
            // reader3 comes before reader2.
            Assert.Equal(new[] { "reader3", "reader2" }, Column(new CommentsAccess().GetRecentCommentsByUserID(ue.UserID, 2), "Commenter"));
        }
    }
}
