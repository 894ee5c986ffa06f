/*
 * Data record for a question and its answer text, carrying integer codes qakind, answertype,
 * typeid and status, plus creation and update timestamps; it only holds values.
 */
using System;

namespace LandaTix.Code.Models
{
    public class QuestionAnswerItem
    {
        public int id { get; set; }
        public int qakind { get; set; }
        public string question { get; set; }
        public string answer { get; set; }
        public int answertype { get; set; }
        public int typeid { get; set; }
        public int status { get; set; }
        public DateTime createtime { get; set; }
        public DateTime updatetime { get; set; }
    }
}
