using System;

namespace Entity
{
    /// <summary>
    /// 重设密码码(激活码)实体类
    /// </summary>
    public class UserActiveCodeEntity
    {
        /// <summary>
        /// 激活码所属的用户
        /// </summary>
        public UserInfoEntity FromUser { get; set; }
        /// <summary>
        /// 激活码
        /// </summary>
        public string ActiveCode { get; set; }
        /// <summary>
        /// 激活码编号
        /// </summary>
        public int ActiveCodeID { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime Date { get; set; }
    }
}
