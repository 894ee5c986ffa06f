/*
 * Plain data holder pairing one word string with a synonyms string.
 */
namespace LandaTix.Code.Models
{
    public class CustomWordEntryItem
    {
        public string word { get; set; }
        public string synonyms { get; set; }
    }
}
