/*
 * Settable data record with an id, a name and integer pid, seq and kind fields.
 */
namespace LandaTix.Code.Models
{
    public class QuestionAnswerTypeItem
    {
        public int id { get; set; }
        public string name { get; set; }
        public int pid { get; set; }
        public int seq { get; set; }
        public int kind { get; set; }
    }
}
