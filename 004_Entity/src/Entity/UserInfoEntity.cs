using System;

namespace Entity
{
    /// <summary>
    /// 用户(博主)实体类
    /// </summary>
    public class UserInfoEntity
    {
        /// <summary>
        /// 用户编号
        /// </summary>
        public int UserID { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 博客名称
        /// </summary>
        public string BlogName { get; set; }
        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// 注册时间
        /// </summary>
        public DateTime RegisterDate { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 生日(DateTime.MinValue为未设置)
        /// </summary>
        public DateTime Birthday { get; set; }
        /// <summary>
        /// 个人简介
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 头像地址
        /// </summary>
        public string IconURL { get; set; }
    }
}
