/*
 * Maps user account operations onto named DbTools commands: registration, login, profile read and
 * update, password and icon changes, email lookup, and reset-code records. Writes return true for
 * a returned count above zero. Lookups fill a caller-supplied entity from the first reader row or
 * from output parameters. Register and Login read the user ID back through an output parameter
 * after the command runs. DeleteActiveCode needs the ActiveCodeID that GetActiveCodeByUserName
 * fills in, since AddActiveCode never learns it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Entity;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Stateless: each method builds fresh parameters, so one instance can be shared across calls.
    /// </summary>
    public class UserInfoAccess
    {
        /// <summary>
        /// 用户注册
        /// </summary>
        /// <param name="userInfo">包含相关信息的用户实体类对象</param>
        /// <returns>true注册成功(bool型变量)</returns>
        public bool Register(ref UserInfoEntity userInfo)
        {
            // @UserID is last and is made an output below; the other five carry the new account's
            // details.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserName",SqlDbType.NVarChar,50),
                                                      new SqlParameter("@Password",SqlDbType.NVarChar,32),
                                                      new SqlParameter("@BlogName",SqlDbType.NVarChar,200),
                                                      new SqlParameter("@Email",SqlDbType.NVarChar,200),
                                                      new SqlParameter("@RegisterDate",SqlDbType.DateTime),
                                                      new SqlParameter("@UserID",SqlDbType.Int)
                                                     };
            parms[0].Value = userInfo.UserName;
            parms[1].Value = userInfo.Password;
            parms[2].Value = userInfo.BlogName;
            parms[3].Value = userInfo.Email;
            parms[4].Value = userInfo.RegisterDate;
            // Marked as output so the command can hand back the new user's ID; nothing is assigned
            // to its Value beforehand.
            parms[5].Direction = ParameterDirection.Output;
            if (DbTools.ExectueNoQuery("[Register]", parms) > 0)
            {
                // The ID is read only after a count above zero, so on failure the entity's UserID
                // is left as it was.
                userInfo.UserID = Convert.ToInt32(parms[5].Value);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 判断用户名是否存在
        /// </summary>
        /// <param name="userInfo">包含用户名的用户实体类对象</param>
        /// <returns>true存在，false不存在(bool型变量)</returns>
        public bool IsUserNameExist(UserInfoEntity userInfo)
        {
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserName",SqlDbType.NVarChar,50)
                                                      };
            parms[0].Value = userInfo.UserName;
            SqlDataReader dr = DbTools.ExecuteReader("IsUserNameExist", parms);
            // HasRows is checked without calling Read, so any returned row, whatever its content,
            // counts as the name existing.
            if (dr.HasRows)
            {
                // The reader is closed on both branches before returning.
                dr.Close();
                return true;
            }
            dr.Close();
            return false;
        }
        /// <summary>
        /// 根据属性UserName给实体类对象赋值
        /// </summary>
       ///<param name="active">包含UserName值的用户实体类对象</param>
        /// <returns>true成功，false不成功(bool型)</returns>
        public bool GetActiveCodeByUserName(ref UserActiveCodeEntity active)
        {
            bool result = false;
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserName",SqlDbType.NVarChar,50)
                                                      };
            // The user name comes from the nested FromUser entity, so FromUser must be set before
            // the call.
            parms[0].Value = active.FromUser.UserName;
            SqlDataReader dr = DbTools.ExecuteReader("[GetActiveCodeByUserName]", parms);
            if (dr.Read())
            {
                result = true;
                // Columns are read by position (code string at 0, integer ID at 1, date at 2), so
                // the command's column order must match exactly.
                active.ActiveCode = dr.GetString(0);
                active.ActiveCodeID = dr.GetInt32(1);
                active.Date = dr.GetDateTime(2);
            }
            dr.Close();
            return result;
        }
        /// <summary>
        /// 根据属性UserID给实体类对象赋值
        /// </summary>
        /// <param name="userInfo">包含UserID值的用户实体类对象</param>
        /// <returns>true成功，false不成功(bool型)</returns>
        public bool GetUserInfoByUserID(ref UserInfoEntity userInfo)
        {
            bool result = false;
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserID",SqlDbType.Int)
                                                      };
            parms[0].Value = userInfo.UserID;
            SqlDataReader dr = DbTools.ExecuteReader("GetUserInfoByUserID", parms);
            if (dr.Read())
            {
                // Address, Birthday, Description and IconURL may be null and are skipped when they
                // are, keeping the entity's existing values. BlogName, Email, UserName and
                // RegisterDate are read unguarded.
                if (!dr.IsDBNull(dr.GetOrdinal("Address")))
                    userInfo.Address = dr["Address"].ToString();
                if (!dr.IsDBNull(dr.GetOrdinal("Birthday")))
                    userInfo.Birthday = Convert.ToDateTime(dr["Birthday"]);
                userInfo.BlogName = dr["BlogName"].ToString();
                if (!dr.IsDBNull(dr.GetOrdinal("Description")))
                    userInfo.Description = dr["Description"].ToString();
                userInfo.Email = dr["Email"].ToString();
                if (!dr.IsDBNull(dr.GetOrdinal("IconURL")))
                    userInfo.IconURL = dr["IconURL"].ToString();
                userInfo.UserName = dr["UserName"].ToString();
                userInfo.RegisterDate = Convert.ToDateTime(dr["RegisterDate"]);
                result = true;
            }
            dr.Close();
            return result;
        }
        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="userInfo">要登录的用户实体类对象</param>
        /// <returns>true：登录成功，false:登录失败(bool类型)</returns>
        public bool Login(ref UserInfoEntity userInfo)
        {
            // Defaults to false; only a non-empty output user ID flips it.
            bool isSuceess = false;
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserName",SqlDbType.NVarChar,50),
                                                      new SqlParameter("@Password",SqlDbType.NVarChar,32),
                                                      new SqlParameter("@UserID",SqlDbType.Int)
                                                      };
            parms[0].Value = userInfo.UserName;
            parms[1].Value = userInfo.Password;
            // Output parameter that the command fills with the matching user's ID.
            parms[2].Direction = ParameterDirection.Output;
            // The returned count is not used; success is judged only by the output value.
            DbTools.ExectueNoQuery("[Login]", parms);
            // A DBNull output turns into an empty string through ToString, so a missing ID means a
            // failed login. Any other value, e.g. 42, is converted and stored in userInfo.UserID.
            if (parms[2].Value.ToString() != string.Empty)
            {
                userInfo.UserID = Convert.ToInt32(parms[2].Value);
                isSuceess = true;
            }
            return isSuceess;
        }
        /// <summary>
        /// 修改用户密码
        /// </summary>
        /// <param name="userInfo">包含UserName和Password属性的实体类对象</param>
        /// <returns>true修改成功(bool类型)</returns>
        public bool ModifyPassword(UserInfoEntity userInfo)
        {
            // The account is picked by UserName, not UserID, and Password is sent as held in the
            // entity.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserName",SqlDbType.NVarChar,50),
                                                      new SqlParameter("@Password",SqlDbType.NVarChar,32)
                                                      };
            parms[0].Value = userInfo.UserName;
            parms[1].Value = userInfo.Password;
            if (DbTools.ExectueNoQuery("ModifyPassword", parms) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 更新用户头像信息
        /// </summary>
        /// <param name="userInfo">包含UserName和IconURL值的用户实体类对象</param>
        /// <returns>true成功，false不成功(bool类型)</returns>
        public bool UpdateUserIcon(UserInfoEntity userInfo)
        {
            // Also keyed by UserName; the parameter definition limits IconURL to 100 characters.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserName",SqlDbType.NVarChar,50),
                                                      new SqlParameter("@IconURL",SqlDbType.NVarChar,100)
                                                      };
            parms[0].Value = userInfo.UserName;
            parms[1].Value = userInfo.IconURL;
            if (DbTools.ExectueNoQuery("[UpdateUserIcon]", parms) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 更新用户信息
        /// </summary>
        /// <param name="userInfo">包含UserName值及要更新信息的用户实体类对象</param>
        /// <returns>true成功，false不成功(bool类型)</returns>
        public bool UpdateUserInfo(UserInfoEntity userInfo)
        {
            // Keyed by UserName; UserID is not sent, so it plays no part in choosing the row.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserName",SqlDbType.NVarChar,50),
                                                      new SqlParameter("@Email",SqlDbType.NVarChar,200),
                                                      new SqlParameter("@BlogName",SqlDbType.NVarChar,200),
                                                      new SqlParameter("@Address",SqlDbType.NVarChar,500),
                                                      new SqlParameter("@Description",SqlDbType.NVarChar,500),
                                                      new SqlParameter("@Birthday",SqlDbType.DateTime)
                                                      };
            parms[0].Value = userInfo.UserName;
            parms[1].Value = userInfo.Email;
            parms[2].Value = userInfo.BlogName;
            parms[3].Value = userInfo.Address;
            parms[4].Value = userInfo.Description;
            // DateTime.MinValue marks an unset birthday. It also lies before the earliest SQL
            // Server datetime, so it is never sent: a default-initialised Birthday leaves
            // @Birthday without a value, while any later date is passed through.
            if (userInfo.Birthday != DateTime.MinValue)
                parms[5].Value = userInfo.Birthday;
            // Success is a returned count above zero.
            if (DbTools.ExectueNoQuery("UpdateUserInfo", parms) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 添加重设密码码，用来重设密用户密码
        /// </summary>
        /// <param name="active">包含相关信息的实体类对象</param>
        /// <returns>true成功，false不成功(bool类型)</returns>
        public bool AddActiveCode(UserActiveCodeEntity active)
        {
            // Code, date and owning user name are stored together. ActiveCodeID is not sent and
            // comes back only through GetActiveCodeByUserName.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserName",SqlDbType.NVarChar,50),
                                                      new SqlParameter("@ActiveCode",SqlDbType.NVarChar,32),
                                                      new SqlParameter("@Date",SqlDbType.DateTime)
                                                      };
            parms[0].Value = active.FromUser.UserName;
            parms[1].Value = active.ActiveCode;
            parms[2].Value = active.Date;
            if (DbTools.ExectueNoQuery("[AddActiveCode]", parms) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 通过UserName获取Email信息
        /// </summary>
        /// <param name="user">包含UserName属性的实体类对象</param>
        public void GetEmailByUserName(ref UserInfoEntity user)
        {
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserName",SqlDbType.NVarChar,50),
                                                      new SqlParameter("@Email",SqlDbType.NVarChar,200)
                                                      };
            parms[0].Value = user.UserName;
            // Email is an output, and its declared size of 200 is what lets a string value come
            // back through it.
            parms[1].Direction = ParameterDirection.Output;
            // The returned count is ignored; the email is taken from the output parameter either
            // way.
            DbTools.ExectueNoQuery("[GetEmailByUsername]", parms);
            // If the command sets no email, the DBNull output becomes an empty string here rather
            // than null.
            user.Email = parms[1].Value.ToString();
        }
        /// <summary>
        /// 删除修改密码代表(激活码)
        /// </summary>
        /// <param name="active">包含ActiveCodeID属性的实体类对象</param>
        public void DeleteActiveCode(UserActiveCodeEntity active)
        {
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@ActiveID",SqlDbType.Int)
                                                      };
            // Only ActiveCodeID is used, as filled in by GetActiveCodeByUserName; the returned
            // count is discarded.
            parms[0].Value = active.ActiveCodeID;
            DbTools.ExectueNoQuery("DeleteActiveCode", parms);
        }
        /// <summary>
        /// 获取最新的灌篮的博客
        /// </summary>
        /// <param name="count">获取数量(int类型)</param>
        /// <returns>DataSet</returns>
        public DataSet GetNewBlog(int count)
        {
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@Count",SqlDbType.Int),
                                                      };
            // count is forwarded as @Count with no range check.
            parms[0].Value = count;
            return DbTools.ExecuteQuery("GetNewBlog", parms);
        }
    }
}
