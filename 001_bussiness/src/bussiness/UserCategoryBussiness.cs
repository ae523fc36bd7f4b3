/*
 * Forwards category create, read, update and delete requests to UserCategoryAccess, one new
 * instance per call. Each method returns the access layer's ArrayList or bool unchanged, or
 * nothing.
 */
using Entity;
using DataAccess;
using System.Collections;

namespace Bussiness
{
    public class UserCategoryBussiness
    {
        public bool AddCategory(UserCategoryEntity uce)
        {
            return new UserCategoryAccess().AddCategory(uce);
        }

        public ArrayList GetCategoryByUserID(UserInfoEntity ue)
        {
            return new UserCategoryAccess().GetCategoryByUserID(ue);
        }

        public bool ModifyCategory(UserCategoryEntity uce)
        {
            return new UserCategoryAccess().ModifyCategory(uce);
        }

        public bool GetCategoryByCateID(ref UserCategoryEntity cate)
        {
            return new UserCategoryAccess().GetCategoryByCateID(ref cate);
        }
 
        /// <summary>
        /// Returns nothing, so callers get no sign from this layer of whether the delete took
        /// effect.
        /// </summary>
        public void DeleteCategoryByID(UserCategoryEntity cate)
        {
            new UserCategoryAccess().DeleteCategoryByID(cate);
        }
    }
}
