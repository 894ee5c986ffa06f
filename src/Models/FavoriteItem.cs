/*
 * Holds one favorite record as plain mutable data. Six backing fields are each exposed by a public
 * property whose getter and setter pass the value through unchanged, with no validation and no
 * link between fields.
 */
using System.Xml.Serialization;

namespace LandaTix.Code.Models
{
    public class FavoriteItem
    {
        /// <summary>
        /// Ints default to zero and strings to null until set, so a new item has id, contenttype,
        /// ownerid and seq of 0 and a null title and content.
        /// </summary>
        private int _id;

        private string _title;

        private int _contenttype;

        private string _content;

        private int _ownerid;

        private int _seq;

        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public int contenttype
        {
            get
            {
                return _contenttype;
            }
            set
            {
                _contenttype = value;
            }
        }

        public string content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }

        public int ownerid
        {
            get
            {
                return _ownerid;
            }
            set
            {
                _ownerid = value;
            }
        }

        /// <summary>
        /// Stored as given; this class neither orders items by seq nor keeps seq values unique.
        /// </summary>
        public int seq
        {
            get
            {
                return _seq;
            }
            set
            {
                _seq = value;
            }
        }

        /// <summary>
        /// Empty constructor; callers create the item and then fill it through the setters.
        /// </summary>
        public FavoriteItem()
        {
        }
    }
}
