using System;

namespace Entity
{
    /// <summary>
    /// 用户文章分类实体类
    /// </summary>
    public class UserCategoryEntity
    {
        /// <summary>
        /// 分类编号
        /// </summary>
        public int CateID { get; set; }
        /// <summary>
        /// 所属用户编号
        /// </summary>
        public int UserID { get; set; }
        /// <summary>
        /// 分类名称
        /// </summary>
        public string CategoryName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime Date { get; set; }
        /// <summary>
        /// 分类下的文章数
        /// </summary>
        public int ArticleCount { get; set; }
    }
}
