-- 博客数据库: 002_DataAccess 调用的表和存储过程
CREATE TABLE [UserInfo] (
    [UserID] int IDENTITY(1,1) PRIMARY KEY,
    [UserName] nvarchar(50) NOT NULL UNIQUE,
    [Password] nvarchar(32) NOT NULL,
    [BlogName] nvarchar(200) NOT NULL,
    [Email] nvarchar(200) NOT NULL,
    [RegisterDate] datetime NOT NULL,
    [Address] nvarchar(500) NULL,
    [Birthday] datetime NULL,
    [Description] nvarchar(500) NULL,
    [IconURL] nvarchar(100) NULL
)
GO
CREATE TABLE [UserActiveCode] (
    [ActiveID] int IDENTITY(1,1) PRIMARY KEY,
    [UserName] nvarchar(50) NOT NULL,
    [ActiveCode] nvarchar(32) NOT NULL,
    [Date] datetime NOT NULL
)
GO
CREATE TABLE [UserCategory] (
    [CateID] int IDENTITY(1,1) PRIMARY KEY,
    [UserID] int NOT NULL,
    [CategoryName] nvarchar(50) NOT NULL,
    [Date] datetime NOT NULL,
    [ArticleCount] int NOT NULL DEFAULT 0
)
GO
CREATE TABLE [Article] (
    [ArticleID] int IDENTITY(1,1) PRIMARY KEY,
    [UserID] int NOT NULL,
    [CateID] int NOT NULL,
    [Title] nvarchar(200) NOT NULL,
    [Content] ntext NOT NULL,
    [Abstract] nvarchar(500) NULL,
    [PubDate] datetime NOT NULL,
    [Clicks] int NOT NULL DEFAULT 0,
    [Comments] int NOT NULL DEFAULT 0
)
GO
CREATE TABLE [Comments] (
    [CommentID] int IDENTITY(1,1) PRIMARY KEY,
    [ArticleID] int NOT NULL,
    [Commenter] nvarchar(50) NOT NULL,
    [Content] ntext NOT NULL,
    [Date] datetime NOT NULL,
    [CommenterURL] nvarchar(50) NULL
)
GO

-- 用户
CREATE PROCEDURE [Register]
    @UserName nvarchar(50),
    @Password nvarchar(32),
    @BlogName nvarchar(200),
    @Email nvarchar(200),
    @RegisterDate datetime,
    @UserID int OUTPUT
AS
BEGIN
    INSERT INTO [UserInfo] ([UserName], [Password], [BlogName], [Email], [RegisterDate])
    VALUES (@UserName, @Password, @BlogName, @Email, @RegisterDate);
    SET @UserID = SCOPE_IDENTITY();
END
GO
CREATE PROCEDURE [IsUserNameExist]
    @UserName nvarchar(50)
AS
BEGIN
    SELECT [UserID] FROM [UserInfo] WHERE [UserName] = @UserName;
END
GO
CREATE PROCEDURE [Login]
    @UserName nvarchar(50),
    @Password nvarchar(32),
    @UserID int OUTPUT
AS
BEGIN
    SET @UserID = (SELECT [UserID] FROM [UserInfo] WHERE [UserName] = @UserName AND [Password] = @Password);
END
GO
CREATE PROCEDURE [GetUserInfoByUserID]
    @UserID int
AS
BEGIN
    SELECT [Address], [Birthday], [BlogName], [Description], [Email], [IconURL], [UserName], [RegisterDate]
    FROM [UserInfo] WHERE [UserID] = @UserID;
END
GO
CREATE PROCEDURE [ModifyPassword]
    @UserName nvarchar(50),
    @Password nvarchar(32)
AS
BEGIN
    UPDATE [UserInfo] SET [Password] = @Password WHERE [UserName] = @UserName;
END
GO
CREATE PROCEDURE [UpdateUserIcon]
    @UserName nvarchar(50),
    @IconURL nvarchar(100)
AS
BEGIN
    UPDATE [UserInfo] SET [IconURL] = @IconURL WHERE [UserName] = @UserName;
END
GO
CREATE PROCEDURE [UpdateUserInfo]
    @UserName nvarchar(50),
    @Email nvarchar(200),
    @BlogName nvarchar(200),
    @Address nvarchar(500) = NULL,
    @Description nvarchar(500) = NULL,
    @Birthday datetime = NULL
AS
BEGIN
    UPDATE [UserInfo]
    SET [Email] = @Email, [BlogName] = @BlogName, [Address] = @Address, [Description] = @Description, [Birthday] = @Birthday
    WHERE [UserName] = @UserName;
END
GO
CREATE PROCEDURE [GetNewBlog]
    @Count int
AS
BEGIN
    SELECT [UserID], [UserName], [BlogName], [RegisterDate]
    FROM (SELECT [UserID], [UserName], [BlogName], [RegisterDate],
                 ROW_NUMBER() OVER (ORDER BY [RegisterDate] DESC, [UserID] DESC) AS [RowNum]
          FROM [UserInfo]) AS [T]
    WHERE [RowNum] <= @Count
    ORDER BY [RowNum];
END
GO

-- 重设密码码
CREATE PROCEDURE [AddActiveCode]
    @UserName nvarchar(50),
    @ActiveCode nvarchar(32),
    @Date datetime
AS
BEGIN
    INSERT INTO [UserActiveCode] ([UserName], [ActiveCode], [Date]) VALUES (@UserName, @ActiveCode, @Date);
END
GO
CREATE PROCEDURE [GetActiveCodeByUserName]
    @UserName nvarchar(50)
AS
BEGIN
    SELECT [ActiveCode], [ActiveID], [Date] FROM [UserActiveCode] WHERE [UserName] = @UserName ORDER BY [ActiveID] DESC;
END
GO
CREATE PROCEDURE [DeleteActiveCode]
    @ActiveID int
AS
BEGIN
    DELETE FROM [UserActiveCode] WHERE [ActiveID] = @ActiveID;
END
GO
CREATE PROCEDURE [GetEmailByUsername]
    @UserName nvarchar(50),
    @Email nvarchar(200) OUTPUT
AS
BEGIN
    SET @Email = (SELECT [Email] FROM [UserInfo] WHERE [UserName] = @UserName);
END
GO

-- 文章分类
CREATE PROCEDURE [GetCategoryByUserID]
    @UserID int
AS
BEGIN
    SELECT [ArticleCount], [CategoryName], [CateID], [Date] FROM [UserCategory] WHERE [UserID] = @UserID ORDER BY [CateID];
END
GO
CREATE PROCEDURE [AddCategory]
    @UserID int,
    @CategoryName nvarchar(50),
    @Date datetime
AS
BEGIN
    INSERT INTO [UserCategory] ([UserID], [CategoryName], [Date]) VALUES (@UserID, @CategoryName, @Date);
END
GO
CREATE PROCEDURE [ModifyCategory]
    @CategoryID int,
    @CategoryName nvarchar(50)
AS
BEGIN
    UPDATE [UserCategory] SET [CategoryName] = @CategoryName WHERE [CateID] = @CategoryID;
END
GO
CREATE PROCEDURE [GetCategoryByCategoryID]
    @CategoryID int
AS
BEGIN
    SELECT [ArticleCount], [CategoryName], [Date] FROM [UserCategory] WHERE [CateID] = @CategoryID;
END
GO
CREATE PROCEDURE [DeleteCategoryByID]
    @CategoryID int
AS
BEGIN
    DELETE FROM [UserCategory] WHERE [CateID] = @CategoryID;
END
GO

-- 文章
CREATE PROCEDURE [AddArticle]
    @UserID int,
    @CateID int,
    @Title nvarchar(200),
    @Content ntext,
    @Abstract nvarchar(500) = NULL,
    @PubDate datetime
AS
BEGIN
    INSERT INTO [Article] ([UserID], [CateID], [Title], [Content], [Abstract], [PubDate])
    VALUES (@UserID, @CateID, @Title, @Content, @Abstract, @PubDate);
    UPDATE [UserCategory] SET [ArticleCount] = [ArticleCount] + 1 WHERE [CateID] = @CateID;
END
GO
CREATE PROCEDURE [ModifyArticle]
    @ArticleID int,
    @OldCateID int,
    @NewCateID int,
    @Title nvarchar(200),
    @Content ntext,
    @Abstract nvarchar(500) = NULL
AS
BEGIN
    UPDATE [UserCategory] SET [ArticleCount] = [ArticleCount] - 1
    WHERE [CateID] = @OldCateID AND EXISTS (SELECT [ArticleID] FROM [Article] WHERE [ArticleID] = @ArticleID AND [CateID] = @OldCateID);
    UPDATE [UserCategory] SET [ArticleCount] = [ArticleCount] + 1
    WHERE [CateID] = @NewCateID AND EXISTS (SELECT [ArticleID] FROM [Article] WHERE [ArticleID] = @ArticleID AND [CateID] = @OldCateID);
    UPDATE [Article] SET [CateID] = @NewCateID, [Title] = @Title, [Content] = @Content, [Abstract] = @Abstract
    WHERE [ArticleID] = @ArticleID;
END
GO
CREATE PROCEDURE [DeleteArticle]
    @ArticleID int
AS
BEGIN
    UPDATE [UserCategory] SET [ArticleCount] = [ArticleCount] - 1
    WHERE [CateID] = (SELECT [CateID] FROM [Article] WHERE [ArticleID] = @ArticleID);
    DELETE FROM [Article] WHERE [ArticleID] = @ArticleID;
END
GO
CREATE PROCEDURE [GetArticleByArticleID]
    @ArticleID int
AS
BEGIN
    UPDATE [Article] SET [Clicks] = [Clicks] + 1 WHERE [ArticleID] = @ArticleID;
    SELECT [Abstract], [CateID], [Clicks], [Comments], [Content], [PubDate], [Title], [UserID]
    FROM [Article] WHERE [ArticleID] = @ArticleID;
END
GO
CREATE PROCEDURE [GetPreAndNextArticle]
    @ArticleID int
AS
BEGIN
    SELECT [ArticleID], [Title] FROM [Article]
    WHERE [ArticleID] = (SELECT MAX([ArticleID]) FROM [Article]
                         WHERE [ArticleID] < @ArticleID AND [UserID] = (SELECT [UserID] FROM [Article] WHERE [ArticleID] = @ArticleID));
    SELECT [ArticleID], [Title] FROM [Article]
    WHERE [ArticleID] = (SELECT MIN([ArticleID]) FROM [Article]
                         WHERE [ArticleID] > @ArticleID AND [UserID] = (SELECT [UserID] FROM [Article] WHERE [ArticleID] = @ArticleID));
END
GO
CREATE PROCEDURE [GetArticleByUserID]
    @UserID int,
    @PageIndex int,
    @PageSize int
AS
BEGIN
    SELECT [ArticleID], [CateID], [Title], [Abstract], [PubDate], [Clicks], [Comments]
    FROM (SELECT [ArticleID], [CateID], [Title], [Abstract], [PubDate], [Clicks], [Comments],
                 ROW_NUMBER() OVER (ORDER BY [PubDate] DESC, [ArticleID] DESC) AS [RowNum]
          FROM [Article] WHERE [UserID] = @UserID) AS [T]
    WHERE [RowNum] > (@PageIndex - 1) * @PageSize AND [RowNum] <= @PageIndex * @PageSize
    ORDER BY [RowNum];
END
GO
CREATE PROCEDURE [GetArticleByCategoryIDAndUserID]
    @CategoryID int,
    @UserID int,
    @PageIndex int,
    @PageSize int
AS
BEGIN
    SELECT [ArticleID], [CateID], [Title], [Abstract], [PubDate], [Clicks], [Comments]
    FROM (SELECT [ArticleID], [CateID], [Title], [Abstract], [PubDate], [Clicks], [Comments],
                 ROW_NUMBER() OVER (ORDER BY [PubDate] DESC, [ArticleID] DESC) AS [RowNum]
          FROM [Article] WHERE [UserID] = @UserID AND [CateID] = @CategoryID) AS [T]
    WHERE [RowNum] > (@PageIndex - 1) * @PageSize AND [RowNum] <= @PageIndex * @PageSize
    ORDER BY [RowNum];
END
GO
CREATE PROCEDURE [GetRecentArticlesByUserID]
    @UserID int,
    @Count int
AS
BEGIN
    SELECT [ArticleID], [Title], [Abstract], [Content], [PubDate]
    FROM (SELECT [ArticleID], [Title], [Abstract], [Content], [PubDate],
                 ROW_NUMBER() OVER (ORDER BY [PubDate] DESC, [ArticleID] DESC) AS [RowNum]
          FROM [Article] WHERE [UserID] = @UserID) AS [T]
    WHERE [RowNum] <= @Count
    ORDER BY [RowNum];
END
GO
CREATE PROCEDURE [GetNewArticle]
    @Count int
AS
BEGIN
    SELECT [ArticleID], [UserID], [UserName], [Title], [Abstract], [PubDate]
    FROM (SELECT a.[ArticleID], a.[UserID], u.[UserName], a.[Title], a.[Abstract], a.[PubDate],
                 ROW_NUMBER() OVER (ORDER BY a.[PubDate] DESC, a.[ArticleID] DESC) AS [RowNum]
          FROM [Article] a INNER JOIN [UserInfo] u ON u.[UserID] = a.[UserID]) AS [T]
    WHERE [RowNum] <= @Count
    ORDER BY [RowNum];
END
GO
CREATE PROCEDURE [GetHotArticle]
    @Count int
AS
BEGIN
    SELECT [ArticleID], [UserID], [UserName], [Title], [Clicks]
    FROM (SELECT a.[ArticleID], a.[UserID], u.[UserName], a.[Title], a.[Clicks],
                 ROW_NUMBER() OVER (ORDER BY a.[Clicks] DESC, a.[ArticleID] DESC) AS [RowNum]
          FROM [Article] a INNER JOIN [UserInfo] u ON u.[UserID] = a.[UserID]) AS [T]
    WHERE [RowNum] <= @Count
    ORDER BY [RowNum];
END
GO
CREATE PROCEDURE [GetHotBlog]
    @Count int
AS
BEGIN
    SELECT [UserID], [UserName], [BlogName], [Clicks]
    FROM (SELECT u.[UserID], u.[UserName], u.[BlogName], SUM(a.[Clicks]) AS [Clicks],
                 ROW_NUMBER() OVER (ORDER BY SUM(a.[Clicks]) DESC, u.[UserID]) AS [RowNum]
          FROM [UserInfo] u INNER JOIN [Article] a ON a.[UserID] = u.[UserID]
          GROUP BY u.[UserID], u.[UserName], u.[BlogName]) AS [T]
    WHERE [RowNum] <= @Count
    ORDER BY [RowNum];
END
GO

-- 评论
CREATE PROCEDURE [AddComment]
    @ArticleID int,
    @Commenter nvarchar(50),
    @Content ntext,
    @Date datetime,
    @CommenterURL nvarchar(50) = NULL
AS
BEGIN
    INSERT INTO [Comments] ([ArticleID], [Commenter], [Content], [Date], [CommenterURL])
    VALUES (@ArticleID, @Commenter, @Content, @Date, @CommenterURL);
    UPDATE [Article] SET [Comments] = [Comments] + 1 WHERE [ArticleID] = @ArticleID;
END
GO
CREATE PROCEDURE [GetCommentsByArticleID]
    @ArticleID int,
    @PageSize int,
    @PageIndex int
AS
BEGIN
    SELECT [CommentID], [Commenter], [Content], [Date], [CommenterURL]
    FROM (SELECT [CommentID], [Commenter], [Content], [Date], [CommenterURL],
                 ROW_NUMBER() OVER (ORDER BY [Date], [CommentID]) AS [RowNum]
          FROM [Comments] WHERE [ArticleID] = @ArticleID) AS [T]
    WHERE [RowNum] > (@PageIndex - 1) * @PageSize AND [RowNum] <= @PageIndex * @PageSize
    ORDER BY [RowNum];
END
GO
CREATE PROCEDURE [GetRecentCommentsByUserID]
    @UserID int,
    @Count int
AS
BEGIN
    SELECT [CommentID], [ArticleID], [Title], [Commenter], [Content], [Date]
    FROM (SELECT c.[CommentID], c.[ArticleID], a.[Title], c.[Commenter], c.[Content], c.[Date],
                 ROW_NUMBER() OVER (ORDER BY c.[Date] DESC, c.[CommentID] DESC) AS [RowNum]
          FROM [Comments] c INNER JOIN [Article] a ON a.[ArticleID] = c.[ArticleID]
          WHERE a.[UserID] = @UserID) AS [T]
    WHERE [RowNum] <= @Count
    ORDER BY [RowNum];
END
GO
