using System;

namespace Entity
{
    /// <summary>
    /// 文章实体类
    /// </summary>
    public class ArticleEntity
    {
        /// <summary>
        /// 文章编号
        /// </summary>
        public int ArticleID { get; set; }
        /// <summary>
        /// 作者的用户编号
        /// </summary>
        public int UserID { get; set; }
        /// <summary>
        /// 文章分类编号
        /// </summary>
        public int CateID { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Abstract { get; set; }
        /// <summary>
        /// 发表时间
        /// </summary>
        public DateTime PubDate { get; set; }
        /// <summary>
        /// 点击数
        /// </summary>
        public int Clicks { get; set; }
        /// <summary>
        /// 评论数
        /// </summary>
        public int Comments { get; set; }
    }
}
