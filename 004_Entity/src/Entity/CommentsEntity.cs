using System;

namespace Entity
{
    /// <summary>
    /// 评论实体类
    /// </summary>
    public class CommentsEntity
    {
        /// <summary>
        /// 被评论的文章编号
        /// </summary>
        public int ArticleID { get; set; }
        /// <summary>
        /// 评论者
        /// </summary>
        public string Commenter { get; set; }
        /// <summary>
        /// 评论内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 评论时间
        /// </summary>
        public DateTime Date { get; set; }
        /// <summary>
        /// 评论者的主页地址
        /// </summary>
        public string CommenterURL { get; set; }
    }
}
