/*
 * Provides SQL Server CLR stored procedures for a bulletin board. They cover users, activation
 * codes, boards (items), roles and their board permissions, posts and replies, key/value system
 * settings, and attachments. Each method writes a T-SQL batch, binds its arguments as typed
 * SqlParameter objects where it has any, and passes the batch to DBTools.CreateStoredProcedure.
 * The only exception is AddRoleItem, which skips that call when its id list is empty. The class
 * has no fields, so no state carries over between calls, but several flows span methods.
 * AddAttachment returns the id that AddPost stores, IsActiveInfoCorrect returns the ActivationID
 * that SetUserActived deletes, and SetSystemValueByKey changes only keys that AddSystemValue
 * created. A NULL or -1 in ParentID, PostRePostID or RoleID is treated as "none" by the
 * IsNull(...,-1)=-1 filters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;

public class StoredProcedures
{

    #region 用户存储过程

    /// <summary>
    /// 判断用户是否已经存在
    /// </summary>
    /// <param name="pUserName">用户名</param>
    [SqlProcedure]
    public static void IsUserNameExist(string pUserName)
    {
        // Yields one UserID row per matching name, or an empty result set when the name is unused,
        // so callers test whether a row came back rather than reading a value.
        string cmdText = @"SELECT UserID 
                 FROM UserInfo 
                 WHERE [UserName]=@UserName";
        SqlParameter[] param = new SqlParameter[] {
                                              new SqlParameter("@UserName",SqlDbType.NVarChar,50)};
        param[0].Value = pUserName;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 用户注册服务
    /// </summary>
    /// <param name="pUserName">用户名</param>
    /// <param name="pPassword">密码</param>
    /// <param name="pSex">性别</param>
    /// <param name="pEmail">email</param>
    /// <param name="pTrueName">真实姓名</param>
    /// <param name="pAddress">地址</param>
    /// <param name="pQuestion">提示问题</param>
    /// <param name="pAnswer">提示问题的答案</param>
    /// <param name="pShowEmail">otherUsers是否可见Email</param>
    /// <param name="pRoleID">角色ID</param>
    [SqlProcedure]
    public static void Register(string pUserName, string pPassword, int pSex, string pEmail,
                            string pTrueName, string pAddress, string pQuestion, string pAnswer,
                            int pShowEmail, int pRoleID)
    {

        // The INSERT names ten columns. CreateDate, LastLogin, Posted, Reposted and Actived, which
        // GetUserInfo reads back, are left to whatever the table supplies. The trailing SELECT
        // @@IDENTITY ends the batch with a one-row result holding the last identity value
        // generated on the connection.
        string cmdText = @"INSERT INTO [UserInfo]
           ([UserName]
           ,[Password]
           ,[Sex]
           ,[TrueName]
           ,[Address]
           ,[Email]
           ,[ProtectQuestion]
           ,[ProtectionAnswer]
           ,[ShowEmail]
           ,[RoleID])
     VALUES
           (@UserName
           ,@Password
           ,@Sex
           ,@TrueName
           ,@Address
           ,@Email
           ,@ProtectQuestion
           ,@ProtectionAnswer
           ,@ShowEmail
           ,@RoleID);
           SELECT @@IDENTITY;";
        // The array order differs from the argument order. SQL binds by name, but the index
        // assignments below depend on this order: pEmail, the fourth argument, goes into param[5],
        // the @Email slot. Keep the array and the assignments in step when adding a column.
        SqlParameter[] param = new SqlParameter[] {
                                              new SqlParameter("@UserName",SqlDbType.NVarChar,50),
                                              new SqlParameter("@Password",SqlDbType.NVarChar,50),
                                              new SqlParameter("@Sex",SqlDbType.TinyInt),
                                              new SqlParameter("@TrueName",SqlDbType.NVarChar,50),
                                              new SqlParameter("@Address",SqlDbType.NVarChar,500),
                                              new SqlParameter("@Email",SqlDbType.NVarChar,500),
                                              new SqlParameter("@ProtectQuestion",SqlDbType.NVarChar,150),
                                              new SqlParameter("@ProtectionAnswer",SqlDbType.NVarChar,150),
                                              new SqlParameter("@ShowEmail",SqlDbType.TinyInt),
                                              new SqlParameter("@RoleID",SqlDbType.Int)
                                              };


        param[0].Value = pUserName;
        param[1].Value = pPassword;
        // @Sex is TinyInt, so pSex must fit 0 to 255, or conversion fails when the command runs.
        // The same holds for pShowEmail in param[8].
        param[2].Value = pSex;
        param[3].Value = pTrueName;
        param[3].IsNullable = true;
        param[4].Value = pAddress;
        param[4].IsNullable = true;
        param[5].Value = pEmail;
        param[6].Value = pQuestion;
        param[6].IsNullable = true;
        param[7].Value = pAnswer;
        param[7].IsNullable = true;
        param[8].Value = pShowEmail;
        param[9].Value = pRoleID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 用户登入服务
    /// </summary>
    /// <param name="pUserName">用户名</param>
    /// <param name="pPassword">密码</param>
    [SqlProcedure]
    public static void Login(string pUserName, string pPassword)
    {
        // Matches on UserName and Password in one WHERE clause, so a wrong name and a wrong
        // password look the same: both give an empty result set, and only a full match yields the
        // UserID. The comparison follows the columns' collation, so case sensitivity depends on
        // the database setup.
        string cmdText = @"SELECT [UserID]
                 FROM [UserInfo]
                 WHERE [UserName]=@UserName
                 AND [Password]=@Password";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@UserName",SqlDbType.NVarChar,50),
                                            new SqlParameter("@Password",SqlDbType.NVarChar,50)
                                            };
        param[0].Value = pUserName;
        param[1].Value = pPassword;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 登入成功后返回信息
    /// </summary>
    /// <param name="pUserName">用户名</param>
    [SqlProcedure]
    public static void AfterLogin(string pUserName)
    {
        // The SELECT runs before the UPDATE, so the returned row still carries the previous
        // LastLogin value. Swapping the two statements would make the result always show the
        // current login. An unknown name gives an empty result and updates nothing.
        string cmdText = @"SELECT *
                 FROM [UserInfo]
                 WHERE [UserName]=@UserName;
                 UPDATE [UserInfo]
                 SET [LastLogin]=(getdate())
                 WHERE [UserName]=@UserName;";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@UserName",SqlDbType.NVarChar,50)};
        param[0].Value = pUserName;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 得到用户基本信息
    /// </summary>
    /// <param name="pUserID">用户ID</param>
    [SqlProcedure]
    public static void GetUserInfo(int pUserID)
    {
        // Names its columns instead of using SELECT * as AfterLogin does, so the result's column
        // order is fixed by this list. An id with no row gives an empty result set.
        string cmdText = @"SELECT [UserID]
                       ,[UserName]
                       ,[Password]
                       ,[CreateDate]
                       ,[LastLogin]
                       ,[Sex]
                       ,[TrueName]
                       ,[Address]
                       ,[RoleID]
                       ,[Posted]
                       ,[Email]
                       ,[ProtectQuestion]
                       ,[ProtectionAnswer]
                       ,[ShowEmail]
                       ,[Actived]
                       ,[Reposted]
                FROM [UserInfo]
                WHERE [UserID]=@UserID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@UserID",SqlDbType.Int)};
        param[0].Value = pUserID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 激活指定用户
    /// </summary>
    /// <param name="pUserID">用户ID</param>
    /// <param name="pActivationID">激活码ID</param>
    [SqlProcedure]
    public static void SetUserActived(int pUserID, int pActivationID)
    {
        // The UPDATE is keyed on UserID and the DELETE only on ActivationID, so the caller
        // supplies the pairing, for example with the ActivationID that IsActiveInfoCorrect
        // returned for this UserID. Running it again leaves Actived at 1, and the DELETE then
        // affects zero rows.
        string cmdText = @"UPDATE [UserInfo]
               SET [Actived]=1
               WHERE [UserID]=@UserID;
               DELETE FROM [Activation]
               WHERE [ActivationID]=@ActivationID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@UserID",SqlDbType.Int),
                                            new SqlParameter("@ActivationID",SqlDbType.Int)};
        param[0].Value = pUserID;
        param[1].Value = pActivationID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 判断用户是否已经激活
    /// </summary>
    /// <param name="pUserID">用户ID</param>
    [SqlProcedure]
    public static void IsUserActived(int pUserID)
    {
        // A row comes back only when the user exists and Actived equals 1. A missing user, an
        // inactive one and a NULL Actived all give the same empty result set.
        string cmdText = @"SELECT [UserID]
               FROM [UserInfo]
               WHERE [UserID]=@UserID
               AND [Actived]=1";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@UserID",SqlDbType.Int)};
        param[0].Value = pUserID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 设置用户信息
    /// </summary>
    /// <param name="pUserID">用户ID</param>
    /// <param name="pTrueName">昵称</param>
    /// <param name="pAddress">地址</param>
    /// <param name="pEmail">Email</param>
    /// <param name="pQuestion">提示问题</param>
    /// <param name="pAnswer">提示问题答案</param>
    /// <param name="pShowEmail">将Email对其他用户可见</param>
    [SqlProcedure]
    public static void ModifyInfo(int pUserID, string pTrueName, string pAddress, string pEmail,
                               string pQuestion, string pAnswer, int pShowEmail)
    {
        // Overwrites all six profile columns at once, so callers must pass the current values for
        // fields they do not mean to change. UserName, Password and RoleID are not touched here;
        // ModifyPassword and ModifyRoleByID handle those.
        string cmdText = @"UPDATE [UserInfo]
                 SET [TrueName] = @TrueName
                    ,[Address] = @Address
                    ,[Email] = @Email
                    ,[ProtectQuestion] = @ProtectQuestion
                    ,[ProtectionAnswer] = @ProtectionAnswer
                    ,[ShowEmail] = @ShowEmail
                 WHERE [UserID]=@UserID";
        // @UserID is last, after the six SET parameters, so param[6] carries the key. Binding is
        // by name, so the array order matters only for the index assignments below.
        SqlParameter[] param = new SqlParameter[] {
                                            new SqlParameter("@TrueName",SqlDbType.NVarChar,50),
                                            new SqlParameter("@Address",SqlDbType.NVarChar,500),
                                            new SqlParameter("@Email",SqlDbType.NVarChar,500),
                                            new SqlParameter("@ProtectQuestion",SqlDbType.NVarChar,150),
                                            new SqlParameter("@ProtectionAnswer",SqlDbType.NVarChar,150),
                                            new SqlParameter("@ShowEmail",SqlDbType.TinyInt),
                                            new SqlParameter("@UserID",SqlDbType.Int)};
        param[0].Value = pTrueName;
        param[0].IsNullable = true;
        param[1].Value = pAddress;
        param[0].IsNullable = true;
        param[2].Value = pEmail;
        param[3].Value = pQuestion;
        param[3].IsNullable = true;
        param[4].Value = pAnswer;
        param[4].IsNullable = true;
        // @ShowEmail is TinyInt, as in Register, so pShowEmail must be between 0 and 255.
        param[5].Value = pShowEmail;
        param[6].Value = pUserID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 修改用户密码
    /// </summary>
    /// <param name="pUserName">用户名</param>
    /// <param name="pPassword">密码</param>
    [SqlProcedure]
    public static void ModifyPassword(string pUserName, string pPassword)
    {
        // Keyed by UserName, not UserID, so an unknown name updates zero rows. The array puts
        // @Password first to match the index assignments that follow.
        string cmdText = @"UPDATE [UserInfo]
                 SET [Password]=@Password
                 WHERE [UserName]=@UserName";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@Password",SqlDbType.NVarChar,50),
                                            new SqlParameter("@UserName",SqlDbType.NVarChar,50)};

        param[0].Value = pPassword;
        param[1].Value = pUserName;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 删除用户
    /// </summary>
    /// <param name="pUserID">用户ID</param>
    [SqlProcedure]
    public static void DeleteUserByID(int pUserID)
    {
        // This statement deletes only the UserInfo row. It does not touch Posts rows, which refer
        // to authors by UserName, or Activation rows, which are keyed by UserID.
        string cmdText = @"DELETE FROM [UserInfo]
                 WHERE UserID=@UserID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@UserID",SqlDbType.Int)};
        param[0].Value = pUserID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 设置用户权限
    /// </summary>
    /// <param name="pUserID">用户ID</param>
    /// <param name="pRoleID">角色ID</param>
    [SqlProcedure]
    public static void ModifyRoleByID(int pUserID, int pRoleID)
    {
        // The new RoleID is written as given. A value that matches no Role row drops the user out
        // of GetUserList, whose filter accepts only the ids of roles not named '管理员' or a NULL or
        // -1 RoleID.
        string cmdText = @"UPDATE [UserInfo]
                 SET RoleID=@RoleID
                 WHERE UserID=@UserID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@UserID",SqlDbType.Int),
                                            new SqlParameter("@RoleID",SqlDbType.Int)};
        param[0].Value = pUserID;
        param[1].Value = pRoleID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }
    /// <summary>
    /// 取得所有普通用户的列表
    /// </summary>
    [SqlProcedure]
    public static void GetUserList()
    {
        // Lists a user when its RoleID belongs to a role not named '管理员', or when RoleID is NULL
        // or -1 through IsNull. Example: role 1 is '管理员' and role 2 has another name. Users with
        // RoleID 2, NULL or -1 appear; users with RoleID 1, or a RoleID 5 that has no Role row, do
        // not.
        string cmdText = @"SELECT [UserID]
                      ,[UserName]
                      ,[CreateDate]
                      ,[LastLogin]
                      ,[TrueName]
                      ,[Posted]
                      ,[Actived]
                 FROM [UserInfo]
                 WHERE [RoleID] IN (SELECT [RoleID] 
                                 FROM [Role]
                                 WHERE [RoleName]<>'管理员')
                 OR IsNull([RoleID],-1)=-1;";
        DBTools.CreateStoredProcedure(cmdText);
    }

    /// <summary>
    /// 得到提示问题
    /// </summary>
    /// <param name="pUserID">用户Id</param>
    [SqlProcedure]
    public static void GetUserQuestion(int pUserID)
    {
        // Returns only ProtectQuestion; checking the answer is left to ChecUserAnswer, which
        // compares it inside its query.
        string cmdText = @"SELECT [ProtectQuestion]
                 FROM [UserInfo]
                 WHERE [UserID]=@UserID";
        SqlParameter[] param = new SqlParameter[] { new SqlParameter("@UserID", SqlDbType.Int) };
        param[0].Value = pUserID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 检测用户提示问题的答案
    /// </summary>
    /// <param name="pUserID">用户ID</param>
    /// <param name="pAnswer">问题答案</param>
    [SqlProcedure]
    public static void ChecUserAnswer(int pUserID, string pAnswer)
    {
        // A row comes back only when both UserID and answer match. A NULL stored answer never
        // matches, because comparing NULL with = is never true.
        string cmdText = @"SELECT [UserID]
                 FROM [UserInfo]
                 WHERE [UserID]=@UserID
                 AND [ProtectionAnswer]=@Answer";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@UserID",SqlDbType.Int),
                                            new SqlParameter("@Answer",SqlDbType.NVarChar,150)};
        param[0].Value = pUserID;
        param[1].Value = pAnswer;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    #endregion

    #region 版块

    /// <summary>
    /// 取得根版块信息
    /// </summary>
    [SqlProcedure]
    public static void GetRootItem()
    {
        // IsNull(ParentID,-1)=-1 treats both a NULL and a stored -1 as having no parent. This
        // matches the -1 sentinel that AddItem accepts for pParentID and the test that IsRootItem
        // applies.
        string cmdText = @"SELECT [ItemID]
                     ,[ItemName]
                     ,[ItemIntro]
                 FROM [Item]
                 WHERE IsNull([ParentID],-1)=-1";
        DBTools.CreateStoredProcedure(cmdText);
    }

    /// <summary>
    /// 得到给定父ID下的子版块列表
    /// </summary>
    /// <param name="pParentID">父页ID</param>
    [SqlProcedure]
    public static void GetItemByParentID(int pParentID)
    {
        // Uses plain equality, so passing -1 matches only rows that literally store -1, never NULL
        // parents; use GetRootItem to list top-level boards. Only direct children come back, one
        // level deep.
        string cmdText = @"SELECT [ItemID]
                     ,[ItemName]
                     ,[ItemIntro]
                 FROM [Item]
                 WHERE [ParentID]=@ParentID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@ParentID",SqlDbType.Int)};
        param[0].Value = pParentID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 得到指定ID的版块信息
    /// </summary>
    /// <param name="pItemID">版块ID</param>
    [SqlProcedure]
    public static void GetItemByID(int pItemID)
    {
        // Unlike the two list queries, this also returns ParentID, which lets a caller step up
        // from a board to its parent.
        string cmdText = @"SELECT [ItemID]
                     ,[ItemName]
                     ,[ItemIntro]
                     ,[ParentID]
                 FROM [Item]
                 WHERE [ItemID]=@ItemID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@ItemID",SqlDbType.Int)};
        param[0].Value = pItemID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 添加版块
    /// </summary>
    /// <param name="pItemName">名称</param>
    /// <param name="pItemIntro">介绍</param>
    /// <param name="pParentID">父版块ID</param>
    [SqlProcedure]
    public static void AddItem(string pItemName, string pItemIntro, int pParentID)
    {
        // Ends with SELECT @@IDENTITY, so the batch returns the new row's identity value as a
        // one-row result.
        string cmdText = @"INSERT INTO [Item]
                  ([ItemName],[ItemIntro],[ParentID])
                 VALUES
                   (@ItemName,@ItemIntro,@ParentID);
                 SELECT @@IDENTITY;";
        // The array order is ParentID, ItemName, ItemIntro, which differs from the INSERT's column
        // order. The index assignments below follow the array.
        SqlParameter[] param = new SqlParameter[] {
                                            new SqlParameter("@ParentID",SqlDbType.Int),
                                            new SqlParameter("@ItemName",SqlDbType.NVarChar,50),
                                            new SqlParameter("@ItemIntro",SqlDbType.NVarChar,250)};
        // -1 is the no-parent sentinel. For -1 the Value is left unset and only IsNullable is
        // marked; any other number is stored as the parent id. Example: pParentID -1 asks for a
        // root board, and pParentID 4 asks for a child of board 4.
        if (pParentID != -1)
        {
            param[0].Value = pParentID;
        }
        param[0].IsNullable = true;
        param[1].Value = pItemName;
        param[2].Value = pItemIntro;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 修改指定ID的版块信息
    /// </summary>
    /// <param name="pItemName">名称</param>
    /// <param name="pItemIntro">介绍</param>
    /// <param name="pItemID">版块ID</param>
    [SqlProcedure]
    public static void ModifyItemByID(string pItemName, string pItemIntro, int pItemID)
    {
        // Changes only the name and introduction; ParentID keeps its value, so this procedure
        // cannot move a board under a different parent.
        string cmdText = @" UPDATE [Item]
                  SET [ItemName] = @ItemName,[ItemIntro] = @ItemIntro
                  WHERE [ItemID]=@ItemID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@ItemName",SqlDbType.NVarChar,50),
                                            new SqlParameter("@ItemIntro",SqlDbType.NVarChar,250),
                                            new SqlParameter("@ItemID",SqlDbType.Int)
                                            };
        param[0].Value = pItemName;
        param[1].Value = pItemIntro;
        param[2].Value = pItemID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }


    /// <summary>
    /// 删除指定ID的版块
    /// </summary>
    /// <param name="pItemID">版块ID</param>
    [SqlProcedure]
    public static void DeleteItemByID(int pItemID)
    {
        // This statement deletes only the one Item row. Posts and RoleItemMap rows with this
        // ItemID stay. Child boards whose ParentID pointed here can no longer be reached by
        // walking down from GetRootItem.
        string cmdText = @"DELETE FROM [Item]
                 WHERE [ItemID]=@ItemID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@ItemID",SqlDbType.Int)};
        param[0].Value = pItemID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 判断指定版块是否是根版块
    /// </summary>
    /// <param name="pItemID">版块ID</param>
    [SqlProcedure]
    public static void IsRootItem(int pItemID)
    {
        // Combines the id match with the same NULL-or-minus-one test as GetRootItem. An empty
        // result means the board is either a child or does not exist; this query alone cannot tell
        // which.
        string cmdText = @"SELECT [ItemID] FROM [Item]
                 WHERE [ItemID]=@ItemID
                 AND IsNull([ParentID],-1)=-1";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@ItemID",SqlDbType.Int)};
        param[0].Value = pItemID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 得到所有版块列表
    /// </summary>
    [SqlProcedure]
    public static void GetAllItem()
    {
        // SELECT * returns every Item column in table order, including any columns the other item
        // queries do not name.
        string cmdText = @"SELECT * FROM [Item]";
        DBTools.CreateStoredProcedure(cmdText);
    }

    #endregion

    #region 角色

    /// <summary>
    /// 删除指定角色的权限
    /// </summary>
    /// <param name="roleID">角色ID</param>
    [SqlProcedure]
    public static void DeleteItemByRoleID(int roleID)
    {
        // Clears every RoleItemMap row for the role but leaves the Role row itself. ChangeRoleByID
        // starts with the same DELETE before it re-inserts a new list.
        string cmdText = @"DELETE
                 FROM [RoleItemMap]
                 WHERE RoleID=@RoleID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@RoleID",SqlDbType.Int)};
        param[0].Value = roleID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }
    /// <summary>
    /// 取得指定角色的权限列表
    /// </summary>
    /// <param name="pRoleID">角色ID</param>
    [SqlProcedure]
    public static void GetItemsByRoleID(int pRoleID)
    {
        // Returns one ItemID for each RoleItemMap row of the role. An unknown role and a role with
        // no permissions both give an empty set.
        string cmdText = @"SELECT [ItemID] 
                 FROM [RoleItemMap]
                 WHERE [RoleID]=@RoleID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@RoleID",SqlDbType.Int)};

        param[0].Value = pRoleID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }
    /// <summary>
    /// 添加新角色
    /// </summary>
    /// <param name="pRoleName">角色名称</param>
    [SqlProcedure]
    public static void AddRole(string pRoleName)
    {
        // Inserts only the name and returns the new identity through SELECT @@IDENTITY. The INSERT
        // does not check for an existing name; IsRoleNameExist is the query for that.
        string cmdText = @"INSERT INTO [Role]
                       ([RoleName])
                 VALUES
                       (@RoleName);
                 SELECT @@IDENTITY";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@RoleName",SqlDbType.NVarChar,50)};

        param[0].Value = pRoleName;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 给指定角色添加权限
    /// </summary>
    /// <param name="pRoleID">角色ID</param>
    /// <param name="pItemID">版块id列表</param>
    [SqlProcedure]
    public static void AddRoleItem(int pRoleID, string pItemID)
    {
        // Builds one INSERT per board id, each with its own parameter @ItemID0, @ItemID1 and so
        // on; all of them share @RoleID in slot 0. For pItemID "3,5,,7", RemoveEmptyEntries yields
        // three ids, the array gets four slots, and the batch holds three INSERTs bound to 3, 5
        // and 7. A null pItemID makes Split throw before any SQL is sent.
        string cmdText = "";
        string[] itemIDs = pItemID.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        // An empty or all-comma list leaves nothing to insert, so no batch is sent at all.
        // ChangeRoleByID, by contrast, still runs its DELETE in that case.
        if (itemIDs.Length != 0)
        {
            SqlParameter[] param = new SqlParameter[itemIDs.Length + 1];
            param[0] = new SqlParameter("@RoleID", SqlDbType.Int);
            // GetLength(0) equals Length for this one-dimensional array, so the loop visits every
            // id and slot i + 1 always stays within the array.
            for (int i = 0; i < itemIDs.GetLength(0); i++)
            {
                // The three-part name LocaleBBS.dbo.RoleItemMap makes these INSERTs target that
                // database by name, whichever database the connection is using.
                cmdText += @"INSERT INTO [LocaleBBS].[dbo].[RoleItemMap]
           ([RoleID]
           ,[ItemID])
     VALUES
           (@RoleID
           ,@ItemID" + i + ");";
                param[i + 1] = new SqlParameter("@ItemID" + i, SqlDbType.Int);
                // The id is assigned as a string to an Int parameter and converted when the
                // command runs, so each entry must parse as a whole number or execution fails.
                param[i + 1].Value = itemIDs[i];
            }
            // @RoleID is filled after the loop; it only has to be set before the single
            // CreateStoredProcedure call.
            param[0].Value = pRoleID;
            DBTools.CreateStoredProcedure(cmdText, param);
        }
    }

    /// <summary>
    /// 取得所有角色
    /// </summary>
    [SqlProcedure]
    public static void GetRoleList()
    {
        // Leaves out the role named '管理员', the same literal GetUserList filters on, so that role
        // never appears here. SELECT * returns every Role column.
        string cmdText = @"SELECT * FROM [Role]
                 WHERE [RoleName]<>'管理员';";
        DBTools.CreateStoredProcedure(cmdText);
    }

    /// <summary>
    /// 设置指定角色的名称
    /// </summary>
    /// <param name="pRoleID">角色ID</param>
    /// <param name="pRoleName">新名称</param>
    [SqlProcedure]
    public static void ChangeRoleNameByID(int pRoleID, string pRoleName)
    {
        // Renames without any uniqueness test; IsRoleNameExist is the separate check. Renaming a
        // role to or from '管理員' is not the point: renaming to or from '管理员' changes whether the
        // role and its users appear in GetRoleList and GetUserList, because both filter by name.
        string cmdText = @"UPDATE [Role]
                 SET [RoleName] = @RoleName
                 WHERE [RoleID]=@RoleID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@RoleID",SqlDbType.Int),
                                            new SqlParameter("@RoleName",SqlDbType.NVarChar,50)};
        param[0].Value = pRoleID;
        param[1].Value = pRoleName;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 设置指定角色的权限
    /// </summary>
    /// <param name="pRoleID">角色id</param>
    /// <param name="pItemID">版块id列表</param>
    [SqlProcedure]
    public static void ChangeRoleByID(int pRoleID, string pItemID)
    {
        // Replaces a role's permissions in one batch: the DELETE clears the old mappings, then the
        // appended INSERTs add the new list. For pItemID "2,4", the batch is the DELETE plus
        // INSERTs with @ItemID0 = 2 and @ItemID1 = 4. An empty list leaves only the DELETE, so the
        // role ends up with no boards.
        string cmdText = @"DELETE FROM [RoleItemMap]
                 WHERE [RoleID]=@RoleID;";
        string[] itemIDs = pItemID.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        // One slot holds @RoleID and one more is added per id. With no ids, the array keeps only
        // the @RoleID slot, which the DELETE still needs.
        SqlParameter[] param = new SqlParameter[itemIDs.Length + 1];
        param[0] = new SqlParameter("@RoleID", SqlDbType.Int);
        for (int i = 0; i < itemIDs.GetLength(0); i++)
        {
            // These INSERTs use the three-part table name, while the DELETE above names
            // RoleItemMap unqualified. Both refer to the same table only when the connection's
            // current database is LocaleBBS.
            cmdText += @"INSERT INTO [LocaleBBS].[dbo].[RoleItemMap]
           ([RoleID]
           ,[ItemID])
     VALUES
           (@RoleID
           ,@ItemID" + i + ");";
            param[i + 1] = new SqlParameter("@ItemID" + i, SqlDbType.Int);
            param[i + 1].Value = itemIDs[i];
        }
        param[0].Value = pRoleID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 根据角色ID得到角色名
    /// </summary>
    /// <param name="pRoleID">角色ID</param>
    [SqlProcedure]
    public static void GetRoleNameByRoleID(int pRoleID)
    {
        // Returns one RoleName for a known id and an empty result otherwise, including for the -1
        // that marks a user with no role.
        string cmdText = @"SELECT [RoleName] 
                 FROM [Role]
                 WHERE [RoleID]=@RoleID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@RoleID",SqlDbType.Int)};
        param[0].Value = pRoleID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 检测角色是否存在
    /// </summary>
    /// <param name="pRoleName">角色名</param>
    [SqlProcedure]
    public static void IsRoleNameExist(string pRoleName)
    {
        // A returned RoleID means the name is taken. AddRole and ChangeRoleNameByID do not test
        // this themselves, so call this check before them.
        string cmdText = @"SELECT [RoleID] 
                 FROM [Role]
                 WHERE [RoleName]=@RoleName";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@RoleName",SqlDbType.NVarChar,50)};
        param[0].Value = pRoleName;
        DBTools.CreateStoredProcedure(cmdText, param);
    }
    #endregion

    #region 激活
    /// <summary>
    /// 检测激活信息是否正确
    /// </summary>
    /// <param name="pUserID">用户ID</param>
    /// <param name="pActiveCode">激活码</param>
    [SqlProcedure]
    public static void IsActiveInfoCorrect(int pUserID, string pActiveCode)
    {
        // The user and the code must match on the same Activation row. The returned ActivationID
        // is the value SetUserActived deletes, and a code stored for a different user gives an
        // empty result.
        string cmdText = @"SELECT [ActivationID]
                FROM [Activation]
                WHERE [UserID]=@UserID
                AND [ActivationCode]=@ActivationCode";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@UserID",SqlDbType.Int),
                                            new SqlParameter("@ActivationCode",SqlDbType.NVarChar,50)};
        param[0].Value = pUserID;
        param[1].Value = pActiveCode;
        DBTools.CreateStoredProcedure(cmdText, param);
    }
    /// <summary>
    /// 添加激活信息
    /// </summary>
    /// <param name="pUserID">用户ID</param>
    /// <param name="pActivationCode">激活码</param>
    [SqlProcedure]
    public static void AddActiveInfo(int pUserID, string pActivationCode)
    {
        // Adds a code row without returning its id and without removing earlier rows for the user.
        // IsActiveInfoCorrect matches whichever row holds the given code.
        string cmdText = @"INSERT INTO [Activation]
                       ([UserID],[ActivationCode])
                 VALUES
                       (@UserID,@ActivationCode)";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@UserID",SqlDbType.Int),
                                            new SqlParameter("@ActivationCode",SqlDbType.NVarChar,50)};
        param[0].Value = pUserID;
        param[1].Value = pActivationCode;
        DBTools.CreateStoredProcedure(cmdText, param);
    }
    #endregion

    #region 贴子

    /// <summary>
    /// 得到指定版块下所有的根贴
    /// </summary>
    /// <param name="pItemID">版块ID</param>
    [SqlProcedure]
    public static void GetArticleByItemID(int pItemID)
    {
        // Lists only the board's root posts, meaning rows whose PostRePostID is NULL or -1, newest
        // first by PostTime. Replies, which AddRePost stores with PostRePostID set, are fetched
        // with GetArticleByPostID instead.
        string cmdText = @"SELECT [PostID]
                       ,[UserName]
                       ,[Title]
                       ,[Content]
                       ,[AttachmentID]
                       ,[PostTime]
                       ,[LastModified]
                 FROM [Posts]
                 WHERE [ItemID]=@ItemID
                 AND IsNull(PostRePostID,-1)=-1
                 ORDER BY PostTime DESC";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@ItemID",SqlDbType.Int)};
        param[0].Value = pItemID;
        DBTools.CreateStoredProcedure(cmdText,param);
    }

    /// <summary>
    /// 得到某帖子下的所有帖子和回复
    /// </summary>
    /// <param name="pPostID">帖子ID</param>
    [SqlProcedure]
    public static void GetArticleByPostID(int pPostID)
    {
        // Returns a thread: the post matched by PostID plus the rows whose PostRePostID points at
        // it, ordered by PostTime ascending. Only one level of replies is matched. ItemID is
        // included, which is the board value AddRePost takes as pItemID.
        string cmdText = @"SELECT [PostID]
                       ,[UserName]
                       ,[Title]
                       ,[Content]
                       ,[AttachmentID]
                       ,[PostTime]
                       ,[LastModified]
                       ,[ItemID]
                 FROM [Posts]
                 WHERE PostRePostID=@PostID
                 OR PostID=@PostID
                 ORDER BY PostTime ASC";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@PostID",SqlDbType.Int)};

        param[0].Value = pPostID;
        DBTools.CreateStoredProcedure(cmdText,param);
    }

    /// <summary>
    /// 得到指定ID的帖子信息
    /// </summary>
    /// <param name="pPostID">帖子ID</param>
    [SqlProcedure]
    public static void GetPostByPostID(int pPostID)
    {
        // Looks up a single post by PostID and returns its board, author and content. It matches
        // replies as well as root posts.
        string cmdText = @"SELECT [ItemID]
                       ,[UserName]
                       ,[Title]
                       ,[Content]
                       ,[AttachmentID]
                       ,[PostTime]
                       ,[LastModified]
                 FROM [Posts]
                 WHERE [PostID]=@PostID
                 ORDER BY PostTime DESC";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@PostID",SqlDbType.Int)};
        param[0].Value = pPostID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 添加一个帖子
    /// </summary>
    /// <param name="pItemID">版块ID</param>
    /// <param name="pUserName">发表者姓名</param>
    /// <param name="pTitle">标题</param>
    /// <param name="pContent">内容</param>
    /// <param name="pAttachmentID">附件ID</param>
    [SqlProcedure]
    public static void AddPost(int pItemID, string pUserName, string pTitle, string pContent, int pAttachmentID)
    {
        // Runs three statements in order: insert the post, increase the author's Posted count by
        // UserName, then return @@IDENTITY. The UPDATE inserts no row itself, so the returned
        // value is the one the post insert generated. An author name missing from UserInfo still
        // gets the post; the UPDATE then just affects zero rows.
        string cmdText = @"INSERT INTO [Posts]
                       ([ItemID]
                       ,[UserName]
                       ,[Title]
                       ,[Content]
                       ,[AttachmentID])
                 VALUES
                       (@ItemID
                       ,@UserName
                       ,@Title
                       ,@Content
                       ,@AttachmentID);
                 UPDATE [UserInfo]
                 SET [Posted]=[Posted]+1
                 WHERE [UserName]=@UserName;
                 SELECT @@IDENTITY;";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@ItemID",SqlDbType.Int),
                                            new SqlParameter("@UserName",SqlDbType.NVarChar,50),
                                            new SqlParameter("@Title",SqlDbType.NVarChar,150),
                                            new SqlParameter("@Content",SqlDbType.NText),
                                            new SqlParameter("@AttachmentID",SqlDbType.Int)};
        param[0].Value = pItemID;
        param[1].Value = pUserName;
        param[2].Value = pTitle;
        param[3].Value = pContent;
        // -1 is the no-attachment sentinel. For -1 the Value is left unset and only IsNullable is
        // marked; any other number is stored, normally an id returned by AddAttachment.
        // PostRePostID is not written, so it takes whatever the table supplies.
        if (pAttachmentID != -1)  param[4].Value = pAttachmentID;
        param[4].IsNullable = true;
        DBTools.CreateStoredProcedure(cmdText,param);
    }

    /// <summary>
    /// 添加一条回复
    /// </summary>
    /// <param name="pItemID">版块ID</param>
    /// <param name="pUserName">发表者姓名</param>
    /// <param name="pTitle">标题</param>
    /// <param name="pContent">内容</param>
    /// <param name="pRePostID">帖子ID</param>
    [SqlProcedure]
    public static void AddRePost(int pItemID, string pUserName,
        string pTitle, string pContent, int pRePostID)
    {
        // Differs from AddPost in several ways: it stores pRePostID as the parent link, leaves
        // AttachmentID out, increases RePosted instead of Posted, and has no SELECT @@IDENTITY, so
        // no new id comes back.
        string cmdText = @"INSERT INTO [Posts]
                       ([ItemID]
                       ,[UserName]
                       ,[Title]
                       ,[Content]
                       ,[PostRePostID])
                 VALUES
                       (@ItemID
                       ,@UserName
                       ,@Title
                       ,@Content
                       ,@PostRePostID);
                 UPDATE [UserInfo]
                 SET [RePosted]=[RePosted]+1
                 WHERE [UserName]=@UserName;";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@ItemID",SqlDbType.Int),
                                            new SqlParameter("@UserName",SqlDbType.NVarChar,50),
                                            new SqlParameter("@Title",SqlDbType.NVarChar,150),
                                            new SqlParameter("@Content",SqlDbType.NText),
                                            new SqlParameter("@PostRePostID",SqlDbType.Int)};
        param[0].Value = pItemID;
        param[1].Value = pUserName;
        param[2].Value = pTitle;
        param[3].Value = pContent;
        param[4].Value = pRePostID;
        DBTools.CreateStoredProcedure(cmdText,param);
    }

    /// <summary>
    /// 修改指定帖子的信息
    /// </summary>
    /// <param name="pPostID">帖子ID</param>
    /// <param name="pTitle">标题</param>
    /// <param name="pContent">内容</param>
    [SqlProcedure]
    public static void ModifyArticleByID(string pTitle, string pContent, int pPostID)
    {
        // Rewrites the title and content and stamps LastModified with getdate(); PostTime, author
        // and board keep their values. The array puts @PostID first even though it is the last
        // argument, so param[0] takes pPostID.
        string cmdText = @"UPDATE [Posts]
                 SET [Title] = @Title
                    ,[Content] = @Content
                    ,[LastModified] =getdate() 
                 WHERE [PostID]=@PostID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@PostID",SqlDbType.Int),
                                            new SqlParameter("@Title",SqlDbType.NVarChar,150),
                                            new SqlParameter("@Content",SqlDbType.NText)};
        param[0].Value = pPostID;
        param[1].Value = pTitle;
        param[2].Value = pContent;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 删除指定ID的主贴及其下的所有回复
    /// </summary>
    /// <param name="pPostID">帖子ID</param>
    [SqlProcedure]
    public static void DeletePost(int pPostID)
    {
        // First removes the post, then every row whose PostRePostID is that id, which are its
        // direct replies. Replies nested more than one level down are not reached. The UserInfo
        // Posted and RePosted counters are not adjusted here.
        string cmdText = @"DELETE FROM [Posts]
                 WHERE [PostID]=@PostID;
                 DELETE FROM [Posts]
                 WHERE [PostRePostID]=@PostID;
";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@PostID",SqlDbType.Int)};
        param[0].Value = pPostID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }
    #endregion

    #region 系统

    /// <summary>
    /// 通过key得到Value
    /// </summary>
    /// <param name="pSystemKey">键</param>
    [SqlProcedure]
    public static void GetSystemValueByKey(string pSystemKey)
    {
        // Returns the SystemValue for the key, or an empty result when the key was never added.
        // Keys longer than the 20-character parameter size are cut to that length before the
        // comparison.
        string cmdText = @"SELECT [SystemValue]
                    FROM  [SystemSetting]
                    WHERE SystemKey=@SystemKey";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@SystemKey",SqlDbType.NVarChar,20)};
        param[0].Value = pSystemKey;
        DBTools.CreateStoredProcedure(cmdText,param);
    }

    /// <summary>
    /// 删除所有设置
    /// </summary>
    [SqlProcedure]
    public static void DeleteAllSetting()
    {
        // Empties SystemSetting. Afterwards SetSystemValueByKey finds nothing to update until
        // AddSystemValue creates the keys again.
        string cmdText = @"DELETE FROM [SystemSetting];";
        DBTools.CreateStoredProcedure(cmdText);
    }

    /// <summary>
    /// 初始化系统
    /// </summary>
    [SqlProcedure]
    public static void Initialize()
    {
        // Clears eight tables in one batch: settings and role mappings first, then roles, boards,
        // attachments, posts, users and activation codes. DELETE leaves identity seeds unchanged,
        // so new ids continue from the old values instead of restarting.
        string cmdText = @"DELETE FROM [SystemSetting];
                    DELETE FROM [RoleItemMap];
                    DELETE FROM [Role];
                    DELETE FROM [Item];
                    DELETE FROM [Attachment];
                    DELETE FROM [Posts];
                    DELETE FROM [UserInfo];
                    DELETE FROM [Activation];
                    ";
        DBTools.CreateStoredProcedure(cmdText);
    }

    /// <summary>
    /// 根据key设置值
    /// </summary>
    /// <param name="pSystemKey">键</param>
    /// <param name="pSystemValue">值</param>
    [SqlProcedure]
    public static void SetSystemValueByKey(string pSystemKey, string pSystemValue)
    {
        // Updates only an existing key. For a key that AddSystemValue never created, the UPDATE
        // matches zero rows and adds nothing. Values longer than 500 characters are cut to the
        // parameter size.
        string cmdText = @"UPDATE [SystemSetting]
                    SET [SystemValue] = @SystemValue
                    WHERE SystemKey=@SystemKey";
        SqlParameter[] param = new SqlParameter[]{
                                            new SqlParameter("@SystemValue",SqlDbType.NVarChar,500),
                                            new SqlParameter("@SystemKey",SqlDbType.NVarChar,20)                                            
                                        };
        param[0].Value = pSystemValue;
        param[1].Value = pSystemKey;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 添加键值
    /// </summary>
    /// <param name="pSystemKey">键</param>
    /// <param name="pSystemValue">值</param>
    [SqlProcedure]
    public static void AddSystemValue(string pSystemKey, string pSystemValue)
    {
        // A plain INSERT with no existence test. Adding a key that already exists either creates
        // another row or fails, depending on the table's constraints. If another row is created,
        // GetSystemValueByKey returns every matching row.
        string cmdText = @"INSERT INTO [LocaleBBS].[dbo].[SystemSetting]
                       ([SystemKey],[SystemValue])
                     VALUES
                       (@SystemKey,@SystemValue)";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@SystemKey",SqlDbType.NVarChar,20),
                                            new SqlParameter("@SystemValue",SqlDbType.NVarChar,500)};
        param[0].Value = pSystemKey;
        param[1].Value = pSystemValue;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 删除键值对
    /// </summary>
    /// <param name="pSystemKey">键</param>
    [SqlProcedure]
    public static void DeleteSystemValue(string pSystemKey)
    {
        // Removes the key's row, so later SetSystemValueByKey calls for that key update nothing.
        // The two-part dbo name resolves in the connection's current database.
        string cmdText = @"DELETE FROM [dbo].[SystemSetting]
                       WHERE [SystemKey]=@SystemKey";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@SystemKey",SqlDbType.NVarChar,20)};
        param[0].Value = pSystemKey;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    #endregion

    #region 附件

    /// <summary>
    /// 得到附件URL
    /// </summary>
    /// <param name="pAttachmentID">附件ID</param>
    [SqlProcedure]
    public static void GetAttachmentByID(int pAttachmentID)
    {
        // Returns only AttachmentURL. An unknown id gives an empty result, including the -1 that
        // AddPost treats as no attachment.
        string cmdText = @"SELECT [AttachmentURL]
                 FROM [Attachment]
                 WHERE [AttachmentID]=@AttachmentID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@AttachmentID",SqlDbType.Int)};
        param[0].Value = pAttachmentID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 添加附件
    /// </summary>
    /// <param name="pAttachmentURL">附件地址</param>
    [SqlProcedure]
    public static void AddAttachment(string pAttachmentURL)
    {
        // Returns the new identity through SELECT @@IDENTITY. That value is what AddPost expects
        // as pAttachmentID, so the attachment is added before the post that refers to it.
        string cmdText = @"INSERT INTO [Attachment]
                       ([AttachmentURL])
                 VALUES
                       (@AttachmentURL);
                 SELECT @@IDENTITY";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@AttachmentURL",SqlDbType.NVarChar,150)};
        param[0].Value = pAttachmentURL;
        DBTools.CreateStoredProcedure(cmdText, param);
    }

    /// <summary>
    /// 删除指定附件
    /// </summary>
    /// <param name="pAttachmentID">附件ID</param>
    [SqlProcedure]
    public static void DeleteAttachmentByID(int pAttachmentID)
    {
        // Deletes only the Attachment row. Posts rows still holding this AttachmentID are not
        // changed, and GetAttachmentByID then returns nothing for them.
        string cmdText = @"DELETE FROM [Attachment]
                 WHERE [AttachmentID]=@AttachmentID";
        SqlParameter[] param = new SqlParameter[] { 
                                            new SqlParameter("@AttachmentID",SqlDbType.Int)};
        param[0].Value = pAttachmentID;
        DBTools.CreateStoredProcedure(cmdText, param);
    }
    #endregion

}
