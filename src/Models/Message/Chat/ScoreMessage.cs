/*
 * Rating chat message: an int score, plus a remark whose meaning changes with score, as the
 * remark's own comment describes.
 */
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;

namespace LandaTix.Code.Models.Message.Chat
{
    // 评价消息
    public class ScoreMessage : ChatMessage
    {
        // 分值
        public int score { get; set; }
        // 描述:如果score=0,则描述是评价理由，如果score=1，描述是获得会员卡的标识
        public string scoreremark { get; set; }

        public ScoreMessage() : base()
        {

        }      
    }
}
