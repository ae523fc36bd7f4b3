/*
 * Wraps UserInfoAccess for user accounts, activation codes and new-blog listings, creating a new
 * access object per call. Register, Login and ModifyPassword first replace the entity's plain
 * password with the value from Common.Common.md5. Stored and compared passwords are therefore both
 * in that hashed form.
 */
using DataAccess;
using Entity;
using System.Data;

namespace Bussiness
{
    public class UserInfoBussiness
    {
        public bool Register(ref UserInfoEntity ue)
        {
            ue.Password = Common.Common.md5(ue.Password);
            return new UserInfoAccess().Register(ref ue);
        }

        public bool GetActiveCodeByUserName(ref UserActiveCodeEntity active)
        {
            return new UserInfoAccess().GetActiveCodeByUserName(ref active);
        }

        public bool GetUserInfoByUserID(ref UserInfoEntity ue)
        {
            return new UserInfoAccess().GetUserInfoByUserID(ref ue);
        }

        public bool IsUserNameExist(UserInfoEntity ue)
        {
            return new UserInfoAccess().IsUserNameExist(ue);
        }

        /// <summary>
        /// Checks the user name first and returns false, without hashing, if it is unknown.
        /// Otherwise the password on ue is overwritten with its md5 form, so after the call the
        /// caller's entity holds the hash rather than the entered text.
        /// </summary>
        public bool Login(ref UserInfoEntity ue)
        {
            if (!IsUserNameExist(ue))
                return false;
            ue.Password = Common.Common.md5(ue.Password);
            return new UserInfoAccess().Login(ref ue);
        }

        public bool ModifyPassword(UserInfoEntity ue)
        {
            ue.Password = Common.Common.md5(ue.Password);
            return new UserInfoAccess().ModifyPassword(ue);
        }

        public bool UpdateUserIcon(UserInfoEntity ue)
        {
            return new UserInfoAccess().UpdateUserIcon(ue);
        }

        public bool UpateUserInfo(UserInfoEntity ue)
        {
            return new UserInfoAccess().UpdateUserInfo(ue);
        }

        public bool AddActiveCode(UserActiveCodeEntity active)
        {
            return new UserInfoAccess().AddActiveCode(active);
        }

        /// <summary>
        /// Returns nothing; any result reaches the caller only through the ref entity.
        /// </summary>
        public void GetEmailByUserName(ref UserInfoEntity user)
        {
            new UserInfoAccess().GetEmailByUserName(ref user);
        }

        public void DeleteActiveCode(UserActiveCodeEntity active)
        {
            new UserInfoAccess().DeleteActiveCode(active);
        }

        public DataSet GetNewBlog(int count)
        {
            return new UserInfoAccess().GetNewBlog(count);
        }
    }
}
