/*
 * Runs the LocaleBBS stored procedures end to end through DbTools and checks what each one
 * returns. BBSServer starts a TdsServer loaded with LocaleBBS.sql and the assembly holding
 * StoredProcedures, then points DbTools.ConnectionString at its port, so every call the tests make
 * goes to that server. The fixture is shared by every test in BBSTests, so rows one test creates
 * are still there for the others. Each test therefore reads back only the ids and names it created
 * itself. The helpers turn name/value pairs into SqlParameters and pick single cells or columns
 * out of the first result table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Common;
using SqlServerStandIn;
using Xunit;

namespace BBSTests
{
    /// <summary>
    /// 在空闲端口上启动装有 LocaleBBS 表和 SQLBBS.dll 的 SQL Server 替代品
    /// </summary>
    public class BBSServer : IDisposable
    {
        /// <summary>
        /// Built from the table script copied next to the test binaries plus the assembly that
        /// defines StoredProcedures, so the procedure names used below resolve in that server.
        /// </summary>
        private readonly TdsServer server = new TdsServer(Path.Combine(AppContext.BaseDirectory, "LocaleBBS.sql"), typeof(StoredProcedures).Assembly.Location);

        /// <summary>
        /// Start(0) lets the server pick a free port, so Port is read only after Start returns.
        /// Setting the static DbTools.ConnectionString makes every later DbTools call in the
        /// process use this server.
        /// </summary>
        public BBSServer()
        {
            server.Start(0);
            DbTools.ConnectionString = "Data Source=127.0.0.1," + server.Port;
        }

        /// <summary>
        /// Stops the server once every test in the class has run.
        /// </summary>
        public void Dispose()
        {
            server.Stop();
        }
    }

    public class BBSTests : IClassFixture<BBSServer>
    {
        /// <summary>
        /// 按名称调用存储过程，参数为名称与值交替
        /// </summary>
        private static DataTable Call(string proc, params object[] args)
        {
            // The length is halved with integer division: Call("Login", "@pUserName", "tom",
            // "@pPassword", "pw") gives 4 / 2 = 2 parameters. With an odd count the last value is
            // dropped.
            SqlParameter[] parms = new SqlParameter[args.Length / 2];
            for (int i = 0; i < parms.Length; i++)
                parms[i] = new SqlParameter((string)args[2 * i], args[2 * i + 1]);
            DataSet ds = DbTools.ExecuteQuery(proc, parms);
            // Procedures that send no result set give an empty DataTable rather than null, so
            // callers can always check Rows.
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }

        /// <summary>
        /// Takes the first cell of the first row, which is where the Add* and Is*Exist procedures
        /// return a new or matching id. It throws when the table has no rows, so a missing id fails
        /// the test right here.
        /// </summary>
        private static int Id(DataTable table)
        {
            return Convert.ToInt32(table.Rows[0][0]);
        }

        /// <summary>
        /// Returns the boxed column values in row order, ready for Assert.Equal against object[] {
        /// 1, 2 } or for Contains checks.
        /// </summary>
        private static object[] Column(DataTable table, string name)
        {
            return table.Rows.Cast<DataRow>().Select(r => r[name]).ToArray();
        }

        private static int Register(string name, int roleID = -1)
        {
            return Id(Call("Register", "@pUserName", name, "@pPassword", "pw", "@pSex", 1, "@pEmail", name + "@example.com", "@pTrueName", name,
                "@pAddress", "Somewhere", "@pQuestion", "Pet?", "@pAnswer", "Cat", "@pShowEmail", 0, "@pRoleID", roleID));
        }

        private static int AddItem(string name, int parentID)
        {
            return Id(Call("AddItem", "@pItemName", name, "@pItemIntro", "About " + name, "@pParentID", parentID));
        }

        private static int AddPost(int itemID, string user, string title, int attachmentID)
        {
            return Id(Call("AddPost", "@pItemID", itemID, "@pUserName", user, "@pTitle", title, "@pContent", "Content of " + title, "@pAttachmentID", attachmentID));
        }

        [Fact]
        public void Users_RegisterLogInAndAreManaged()
        {
            // The lookup returns no rows before registration and returns the new user's id after
            // it.
            Assert.Empty(Call("IsUserNameExist", "@pUserName", "tom").Rows);
            int id = Register("tom");
            Assert.Equal(id, Id(Call("IsUserNameExist", "@pUserName", "tom")));
            Assert.Equal(id, Id(Call("Login", "@pUserName", "tom", "@pPassword", "pw")));
            Assert.Empty(Call("Login", "@pUserName", "tom", "@pPassword", "wrong").Rows);
            Assert.Equal("tom@example.com", Call("AfterLogin", "@pUserName", "tom").Rows[0]["Email"]);

            Call("ModifyInfo", "@pUserID", id, "@pTrueName", "Tom T", "@pAddress", "Here", "@pEmail", "t@example.com", "@pQuestion", "Color?", "@pAnswer", "Red", "@pShowEmail", 1);
            DataRow info = Call("GetUserInfo", "@pUserID", id).Rows[0];
            // The object arrays are compared element by element with Equals, so the boxed types
            // must match the column types exactly: ShowEmail comes back as byte 1, Posted as int 0
            // and Actived as bool false.
            Assert.Equal(new object[] { "Tom T", "Here", "t@example.com", (byte)1, 0, false }, new[] { info["TrueName"], info["Address"], info["Email"], info["ShowEmail"], info["Posted"], info["Actived"] });
            Assert.IsType<DateTime>(info["LastLogin"]);
            Assert.Equal("Color?", Call("GetUserQuestion", "@pUserID", id).Rows[0][0]);
            // The procedure name is spelled ChecUserAnswer. A matching answer gives exactly one
            // row and a wrong one gives none.
            Assert.Single(Call("ChecUserAnswer", "@pUserID", id, "@pAnswer", "Red").Rows);
            Assert.Empty(Call("ChecUserAnswer", "@pUserID", id, "@pAnswer", "Blue").Rows);

            // The password is changed by user name, after which only the new password logs in.
            Call("ModifyPassword", "@pUserName", "tom", "@pPassword", "new");
            Assert.Empty(Call("Login", "@pUserName", "tom", "@pPassword", "pw").Rows);
            Assert.Equal(id, Id(Call("Login", "@pUserName", "tom", "@pPassword", "new")));

            int members = Id(Call("AddRole", "@pRoleName", "Members"));
            // A role named 管理员 is created, and root is registered into it on the next line.
            int admins = Id(Call("AddRole", "@pRoleName", "管理员"));
            Register("root", admins);
            Call("ModifyRoleByID", "@pUserID", id, "@pRoleID", members);
            Assert.Equal(members, Call("GetUserInfo", "@pUserID", id).Rows[0]["RoleID"]);
            // GetUserList includes tom but leaves out root, who holds the 管理员 role.
            object[] listed = Column(Call("GetUserList"), "UserName");
            Assert.Contains("tom", listed);
            Assert.DoesNotContain("root", listed);

            Call("DeleteUserByID", "@pUserID", id);
            Assert.Empty(Call("GetUserInfo", "@pUserID", id).Rows);
        }

        [Fact]
        public void Activation_ActivatesTheUserWithTheRightCode()
        {
            int id = Register("newbie");
            // Before an activation row is added and used, IsUserActived returns no rows.
            Assert.Empty(Call("IsUserActived", "@pUserID", id).Rows);
            Call("AddActiveInfo", "@pUserID", id, "@pActivationCode", "CODE");
            Assert.Empty(Call("IsActiveInfoCorrect", "@pUserID", id, "@pActiveCode", "WRONG").Rows);
            // A matching code returns the activation id, which SetUserActived takes on the next
            // call.
            int activation = Id(Call("IsActiveInfoCorrect", "@pUserID", id, "@pActiveCode", "CODE"));

            Call("SetUserActived", "@pUserID", id, "@pActivationID", activation);
            Assert.Single(Call("IsUserActived", "@pUserID", id).Rows);
            // Once the user is activated, the same code no longer matches.
            Assert.Empty(Call("IsActiveInfoCorrect", "@pUserID", id, "@pActiveCode", "CODE").Rows);
        }

        [Fact]
        public void Boards_FormATreeOfRootAndChildBoards()
        {
            int root = AddItem("Root", -1);
            int child = AddItem("Child", root);
            // GetRootItem lists only boards without a parent, so the child is missing from it.
            Assert.Contains(root, Column(Call("GetRootItem"), "ItemID"));
            Assert.DoesNotContain(child, Column(Call("GetRootItem"), "ItemID"));
            // Only the one child created here has this root as its parent, so the list is exactly
            // { child }.
            Assert.Equal(new object[] { child }, Column(Call("GetItemByParentID", "@pParentID", root), "ItemID"));
            Assert.Equal(root, Call("GetItemByID", "@pItemID", child).Rows[0]["ParentID"]);
            Assert.Equal(DBNull.Value, Call("GetItemByID", "@pItemID", root).Rows[0]["ParentID"]);
            Assert.Single(Call("IsRootItem", "@pItemID", root).Rows);
            Assert.Empty(Call("IsRootItem", "@pItemID", child).Rows);
            Assert.Contains(child, Column(Call("GetAllItem"), "ItemID"));

            Call("ModifyItemByID", "@pItemName", "Renamed", "@pItemIntro", "New intro", "@pItemID", child);
            Assert.Equal("Renamed", Call("GetItemByID", "@pItemID", child).Rows[0]["ItemName"]);
            Call("DeleteItemByID", "@pItemID", child);
            Assert.Empty(Call("GetItemByID", "@pItemID", child).Rows);
        }

        [Fact]
        public void Roles_HoldBoardsThatCanBeReplacedAndRemoved()
        {
            Assert.Empty(Call("IsRoleNameExist", "@pRoleName", "Mods").Rows);
            int role = Id(Call("AddRole", "@pRoleName", "Mods"));
            Assert.Equal(role, Id(Call("IsRoleNameExist", "@pRoleName", "Mods")));

            // Board ids are passed as one comma-separated string with a trailing comma, so "1,2,"
            // links boards 1 and 2 to the role.
            Call("AddRoleItem", "@pRoleID", role, "@pItemID", "1,2,");
            Assert.Equal(new object[] { 1, 2 }, Column(Call("GetItemsByRoleID", "@pRoleID", role), "ItemID"));
            // ChangeRoleByID replaces the whole set: "" leaves the role with no boards, and "3,"
            // then leaves only board 3.
            Call("ChangeRoleByID", "@pRoleID", role, "@pItemID", "");
            Assert.Empty(Call("GetItemsByRoleID", "@pRoleID", role).Rows);
            Call("ChangeRoleByID", "@pRoleID", role, "@pItemID", "3,");
            Assert.Equal(new object[] { 3 }, Column(Call("GetItemsByRoleID", "@pRoleID", role), "ItemID"));

            Call("ChangeRoleNameByID", "@pRoleID", role, "@pRoleName", "Moderators");
            Assert.Equal("Moderators", Call("GetRoleNameByRoleID", "@pRoleID", role).Rows[0][0]);
            Call("AddRole", "@pRoleName", "管理员");
            // As with GetUserList, the 管理员 role is left out of GetRoleList while other roles are
            // listed.
            object[] roles = Column(Call("GetRoleList"), "RoleName");
            Assert.Contains("Moderators", roles);
            Assert.DoesNotContain("管理员", roles);

            // This procedure's parameter is named @roleID, unlike the @pRoleID used by the others.
            Call("DeleteItemByRoleID", "@roleID", role);
            Assert.Empty(Call("GetItemsByRoleID", "@pRoleID", role).Rows);
        }

        [Fact]
        public void Posts_AreAddedRepliedEditedAndDeletedWithTheirReplies()
        {
            int item = AddItem("Talk", -1);
            Register("poster");
            int attachment = Id(Call("AddAttachment", "@pAttachmentURL", "/files/a.zip"));
            int post = AddPost(item, "poster", "Hello", attachment);
            int plain = AddPost(item, "poster", "Plain", -1);
            // The reply points at its parent through @pRePostID, and GetArticleByPostID then
            // returns the post together with its replies.
            Call("AddRePost", "@pItemID", item, "@pUserName", "poster", "@pTitle", "Re: Hello", "@pContent", "A reply", "@pRePostID", post);

            // The titles are sorted before comparing because the test does not rely on the
            // procedures' row order.
            Assert.Equal(new object[] { "Hello", "Plain" }, Column(Call("GetArticleByItemID", "@pItemID", item), "Title").OrderBy(t => t));
            Assert.Equal(new object[] { "Hello", "Re: Hello" }, Column(Call("GetArticleByPostID", "@pPostID", post), "Title").OrderBy(t => t));
            Assert.Equal(attachment, Call("GetPostByPostID", "@pPostID", post).Rows[0]["AttachmentID"]);
            Assert.Equal(DBNull.Value, Call("GetPostByPostID", "@pPostID", plain).Rows[0]["AttachmentID"]);
            DataRow poster = Call("AfterLogin", "@pUserName", "poster").Rows[0];
            // Posted counts the two new posts and RePosted counts the single reply made by the
            // same user.
            Assert.Equal(new object[] { 2, 1 }, new[] { poster["Posted"], poster["RePosted"] });

            Call("ModifyArticleByID", "@pTitle", "Hello!", "@pContent", "Edited", "@pPostID", post);
            DataRow edited = Call("GetPostByPostID", "@pPostID", post).Rows[0];
            Assert.Equal(new object[] { "Hello!", "Edited" }, new[] { edited["Title"], edited["Content"] });
            // Editing a post sets LastModified to a date.
            Assert.IsType<DateTime>(edited["LastModified"]);

            // Deleting a post also removes its reply, while the other post on the board stays.
            Call("DeletePost", "@pPostID", post);
            Assert.Empty(Call("GetArticleByPostID", "@pPostID", post).Rows);
            Assert.Equal(new object[] { "Plain" }, Column(Call("GetArticleByItemID", "@pItemID", item), "Title"));
        }

        [Fact]
        public void SystemSettings_AreAddedChangedAndDeleted()
        {
            Call("AddSystemValue", "@pSystemKey", "SiteName", "@pSystemValue", "Locale");
            Assert.Equal("Locale", Call("GetSystemValueByKey", "@pSystemKey", "SiteName").Rows[0][0]);
            Call("SetSystemValueByKey", "@pSystemKey", "SiteName", "@pSystemValue", "LocaleBBS");
            Assert.Equal("LocaleBBS", Call("GetSystemValueByKey", "@pSystemKey", "SiteName").Rows[0][0]);
            Call("DeleteSystemValue", "@pSystemKey", "SiteName");
            Assert.Empty(Call("GetSystemValueByKey", "@pSystemKey", "SiteName").Rows);

            Call("AddSystemValue", "@pSystemKey", "A", "@pSystemValue", "1");
            Call("AddSystemValue", "@pSystemKey", "B", "@pSystemValue", "2");
            // DeleteAllSetting removes every key at once, shown here with the two keys A and B.
            Call("DeleteAllSetting");
            Assert.Empty(Call("GetSystemValueByKey", "@pSystemKey", "A").Rows);
            Assert.Empty(Call("GetSystemValueByKey", "@pSystemKey", "B").Rows);
        }

        [Fact]
        public void Initialize_EmptiesEveryTable()
        {
            // Puts a row into each table first (board, role, role-board link, user, activation,
            // post, attachment and setting), so each empty result after Initialize shows that
            // table was cleared.
            int item = AddItem("Board", -1);
            int role = Id(Call("AddRole", "@pRoleName", "Role"));
            Call("AddRoleItem", "@pRoleID", role, "@pItemID", item.ToString());
            int user = Register("someone");
            Call("AddActiveInfo", "@pUserID", user, "@pActivationCode", "X");
            int post = AddPost(item, "someone", "Post", -1);
            int attachment = Id(Call("AddAttachment", "@pAttachmentURL", "/a"));
            Call("AddSystemValue", "@pSystemKey", "K", "@pSystemValue", "V");

            Call("Initialize");
            Assert.Empty(Call("GetAllItem").Rows);
            Assert.Empty(Call("GetRoleList").Rows);
            Assert.Empty(Call("GetItemsByRoleID", "@pRoleID", role).Rows);
            Assert.Empty(Call("GetUserList").Rows);
            Assert.Empty(Call("IsActiveInfoCorrect", "@pUserID", user, "@pActiveCode", "X").Rows);
            Assert.Empty(Call("GetPostByPostID", "@pPostID", post).Rows);
            Assert.Empty(Call("GetAttachmentByID", "@pAttachmentID", attachment).Rows);
            Assert.Empty(Call("GetSystemValueByKey", "@pSystemKey", "K").Rows);
        }

        [Fact]
        public void Attachments_AreAddedReadAndDeleted()
        {
            int id = Id(Call("AddAttachment", "@pAttachmentURL", "/files/b.png"));
            // The first cell of the result is the stored URL.
            Assert.Equal("/files/b.png", Call("GetAttachmentByID", "@pAttachmentID", id).Rows[0][0]);
            Call("DeleteAttachmentByID", "@pAttachmentID", id);
            Assert.Empty(Call("GetAttachmentByID", "@pAttachmentID", id).Rows);
        }
    }
}
