using System;
using System.Collections.Generic;

namespace Service.Export.Model.SocailModel
{
    /// <summary>
    /// Summary of one Android chat thread. MsgModels is not initialized, so it stays null until
    /// set.
    /// </summary>
    public class AndroidChatModel
    {
        /// <summary>
        /// 联系人
        /// </summary>
        public string Recipient { get; set; }

        /// <summary>
        /// 是否是群聊
        /// </summary>
        public bool IsGroup { get; set; }

        /// <summary>
        /// 最后收发消息
        /// </summary>
        public string LastMessage { get; set; }

        /// <summary>
        /// 最后一条记录时间
        /// </summary>
        public DateTime LastDateTime { get; set; }

        /// <summary>
        /// 消息记录
        /// </summary>
        public List<SocialMsgModel> MsgModels { get; set; }
    }
}
