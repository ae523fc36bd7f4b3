-- LocaleBBS 论坛数据库: SQLBBS 的存储过程所用的表
CREATE TABLE [UserInfo] (
    [UserID] int IDENTITY(1,1) PRIMARY KEY,
    [UserName] nvarchar(50) NOT NULL,
    [Password] nvarchar(50) NOT NULL,
    [CreateDate] datetime NOT NULL DEFAULT (GETDATE()),
    [LastLogin] datetime NULL,
    [Sex] tinyint NULL,
    [TrueName] nvarchar(50) NULL,
    [Address] nvarchar(500) NULL,
    [RoleID] int NULL,
    [Posted] int NOT NULL DEFAULT 0,
    [Email] nvarchar(500) NULL,
    [ProtectQuestion] nvarchar(150) NULL,
    [ProtectionAnswer] nvarchar(150) NULL,
    [ShowEmail] tinyint NULL,
    [Actived] bit NOT NULL DEFAULT 0,
    [RePosted] int NOT NULL DEFAULT 0
)
GO
CREATE TABLE [Item] (
    [ItemID] int IDENTITY(1,1) PRIMARY KEY,
    [ItemName] nvarchar(50) NOT NULL,
    [ItemIntro] nvarchar(250) NULL,
    [ParentID] int NULL
)
GO
CREATE TABLE [Role] (
    [RoleID] int IDENTITY(1,1) PRIMARY KEY,
    [RoleName] nvarchar(50) NOT NULL
)
GO
CREATE TABLE [RoleItemMap] (
    [RoleID] int NOT NULL,
    [ItemID] int NOT NULL
)
GO
CREATE TABLE [Activation] (
    [ActivationID] int IDENTITY(1,1) PRIMARY KEY,
    [UserID] int NOT NULL,
    [ActivationCode] nvarchar(50) NOT NULL
)
GO
CREATE TABLE [Posts] (
    [PostID] int IDENTITY(1,1) PRIMARY KEY,
    [ItemID] int NOT NULL,
    [UserName] nvarchar(50) NOT NULL,
    [Title] nvarchar(150) NOT NULL,
    [Content] ntext NOT NULL,
    [AttachmentID] int NULL,
    [PostTime] datetime NOT NULL DEFAULT (GETDATE()),
    [LastModified] datetime NULL,
    [PostRePostID] int NULL
)
GO
CREATE TABLE [SystemSetting] (
    [SystemKey] nvarchar(20) NOT NULL PRIMARY KEY,
    [SystemValue] nvarchar(500) NULL
)
GO
CREATE TABLE [Attachment] (
    [AttachmentID] int IDENTITY(1,1) PRIMARY KEY,
    [AttachmentURL] nvarchar(150) NOT NULL
)
GO
