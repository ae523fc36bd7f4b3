/*
 * Reads and writes a user's article categories through named DbTools commands. The list read walks
 * a SqlDataReader into new UserCategoryEntity objects. The single read fills a caller-supplied
 * entity from the first row. Add and modify report success as a returned count above zero, while
 * delete ignores the count. Lookups read only CateID or UserID from the entity, so callers may
 * leave other fields unset.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using Entity;
using Common;
using System.Collections;
namespace DataAccess
{
    public class UserCategoryAccess
    {
        /// <summary>
        /// 根据用户编号获取该用户所创建的分类
        /// </summary>
        /// <param name="userInfo">包含UserID的用户实体类对象</param>
        /// <returns>ArrayList</returns>
        public ArrayList GetCategoryByUserID(UserInfoEntity userInfo)
        {
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserID",SqlDbType.Int)
                                                      };
            parms[0].Value = userInfo.UserID;
            // Starts empty, so a user with no categories gets an empty list rather than null.
            ArrayList cates = new ArrayList();
            SqlDataReader dr = DbTools.ExecuteReader("GetCategoryByUserID", parms);
            // Each row becomes a new entity. All four columns are read without DBNull checks, so a
            // null in any of them makes the conversion throw.
            while (dr.Read())
            {
                UserCategoryEntity cate = new UserCategoryEntity();
                cate.ArticleCount = Convert.ToInt32(dr["ArticleCount"]);
                cate.CategoryName = dr["CategoryName"].ToString();
                cate.CateID = Convert.ToInt32(dr["CateID"]);
                cate.Date = Convert.ToDateTime(dr["Date"]);
                // UserID is copied from the input instead of read from the row, so every entity in
                // the list carries the requested user's ID.
                cate.UserID = userInfo.UserID;

                cates.Add(cate);
            }
            // Closed after the loop ends, so the list is returned only once the reader is done.
            dr.Close();
            return cates;
        }
        /// <summary>
        /// 创建一个新的分类
        /// </summary>
        /// <param name="cateEntity">包含相关信息的UserCategoryEntity实体类对象</param>
        /// <returns>true成功，false不成功(bool型)</returns>
        public bool AddCategory(UserCategoryEntity cateEntity)
        {
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@UserID",SqlDbType.Int),
                                                      new SqlParameter("@CategoryName",SqlDbType.NVarChar,50),
                                                      new SqlParameter("@Date",SqlDbType.DateTime)
                                                      };
            parms[0].Value = cateEntity.UserID;
            parms[1].Value = cateEntity.CategoryName;
            parms[2].Value = cateEntity.Date;
            
            // A returned count above zero means the category was added; 0 gives false.
            if (DbTools.ExectueNoQuery("AddCategory", parms) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 修改新的用户分类
        /// </summary>
        /// <param name="cateEntity">包含相关信息的UserCategoryEntity实体类对象</param>
        /// <returns>true成功，false不成功(bool型)</returns>
        public bool ModifyCategory(UserCategoryEntity cateEntity)
        {
            // Only CateID and CategoryName are sent, so the owning user and the date are not
            // changed through this call.
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@CategoryID",SqlDbType.Int),
                                                      new SqlParameter("@CategoryName",SqlDbType.NVarChar,50)
                                                      };
            parms[0].Value = cateEntity.CateID;
            parms[1].Value = cateEntity.CategoryName;

            if (DbTools.ExectueNoQuery("[ModifyCategory]", parms) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 根据属性CateID给实体类对象的其它属性赋值
        /// </summary>
        /// <param name="cate">包含CateID属性的实体类对象</param>
        /// <returns>true成功，false不成功(bool型)</returns>
        public bool GetCategoryByCateID(ref UserCategoryEntity cate)
        {
            // Stays false when no row comes back, leaving the entity as it was passed in.
            bool result = false;
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@CategoryID",SqlDbType.Int)
                                                      };
            parms[0].Value = cate.CateID;
            SqlDataReader dr = DbTools.ExecuteReader("GetCategoryByCategoryID", parms);
            if (dr.Read())
            {
                result = true;
                // CateID is not overwritten and UserID is not read at all, so both keep the
                // caller's values.
                cate.ArticleCount = Convert.ToInt32(dr["ArticleCount"]);
                cate.CategoryName = dr["Categoryname"].ToString();
                cate.Date = Convert.ToDateTime(dr["Date"]);
            }
            dr.Close();
            return result;
        }
        /// <summary>
        /// 删除一个文章分类
        /// </summary>
        /// <param name="cate">包含CateID属性的实体类对象</param>
        public void DeleteCategoryByID(UserCategoryEntity cate)
        {
            SqlParameter[] parms = new SqlParameter[]{
                                                      new SqlParameter("@CategoryID",SqlDbType.Int),
                                                      };
            parms[0].Value = cate.CateID;
            // The returned count is discarded, so the caller gets no sign of whether anything was
            // deleted.
            DbTools.ExectueNoQuery("DeleteCategoryByID", parms);
        }
    }
}
