/*
 * Carries one row of online-time export data as text. Eight string fields each sit behind a public
 * read-write property that stores and returns the value unchanged. No member parses, formats or
 * cross-checks the values, so the row holds exactly the strings the caller supplies.
 */
using System.Xml.Serialization;

namespace LandaTix.Code.Models
{
    public class OnlinetimeExportItem
    {
        /// <summary>
        /// Every field is a string and defaults to null, so an unset column stays null rather than
        /// empty.
        /// </summary>
        private string _oprname;

        private string _oprgroup;

        private string _total;

        private string _online;

        private string _busy;

        private string _leave;

        private string _hide;

        private string _rate;

        public string oprname
        {
            get
            {
                return _oprname;
            }
            set
            {
                _oprname = value;
            }
        }

        public string oprgroup
        {
            get
            {
                return _oprgroup;
            }
            set
            {
                _oprgroup = value;
            }
        }

        /// <summary>
        /// total is plain text here, so nothing keeps it consistent with online, busy, leave and
        /// hide.
        /// </summary>
        public string total
        {
            get
            {
                return _total;
            }
            set
            {
                _total = value;
            }
        }

        public string online
        {
            get
            {
                return _online;
            }
            set
            {
                _online = value;
            }
        }

        public string busy
        {
            get
            {
                return _busy;
            }
            set
            {
                _busy = value;
            }
        }

        public string leave
        {
            get
            {
                return _leave;
            }
            set
            {
                _leave = value;
            }
        }

        public string hide
        {
            get
            {
                return _hide;
            }
            set
            {
                _hide = value;
            }
        }
        /// <summary>
        /// rate is likewise stored as supplied; this class does not compute it from the other
        /// columns.
        /// </summary>
        public string rate
        {
            get
            {
                return _rate;
            }
            set
            {
                _rate = value;
            }
        }

        /// <summary>
        /// Parameterless constructor leaves all eight columns null until their setters run.
        /// </summary>
        public OnlinetimeExportItem()
        {
        }
    }
}
