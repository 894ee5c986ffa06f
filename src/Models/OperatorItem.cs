/*
 * Holds one operator's profile as a flat, mutable record: an integer id, identity and display
 * text, group and role numbers, contact and location strings, and several integer status values.
 * Each public property reads or writes exactly one private field, with no validation, conversion,
 * events or side effects, so whatever a caller assigns is what any later reader gets back. Every
 * getter and setter is marked not to be inlined, so each property access stays a real method call
 * at run time. The class has no constructor logic and no methods, so callers fill the object field
 * by field in any order.
 */
namespace LandaTix.Code.Models
{
    /// <summary>
    /// Uses the implicit parameterless constructor, so a new instance starts with every string null
    /// and every integer zero until a caller assigns it. Nothing locks or coordinates access, so an
    /// instance shared across threads needs outside synchronization.
    /// </summary>
    public class OperatorItem
    {
        /// <summary>
        /// Each of these backing fields is read and written through exactly one public property
        /// below, and no other code in the class touches them.
        /// </summary>
        private int _id;
        private string _jobnum;
        private string _operatorname;
        /// <summary>
        /// Kept as an int rather than a bool, so the class accepts any integer here and does not
        /// limit it to two values.
        /// </summary>
        private int _isadmin;
        private string _friendlyname;
        private string _signature;
        /// <summary>
        /// Group and role are stored only as numeric ids; this class holds no reference to the
        /// objects they point at and does not check that they exist.
        /// </summary>
        private int _groupid;
        private int _roleid;
        /// <summary>
        /// No upper or lower bound is enforced, so zero or a negative count is stored as given.
        /// </summary>
        private int _maxreception;
        private string _avatar;
        /// <summary>
        /// An int whose meaning is not defined here; any integer is accepted and stored unchanged.
        /// </summary>
        private int _sex;
        private string _mobile;
        private string _tel;
        private string _address;
        private string _email;
        private string _weixin;
        private string _qq;
        private string _postcode;
        /// <summary>
        /// Age is stored as a plain int, not derived from a birth date, so it changes only when
        /// someone assigns it again.
        /// </summary>
        private int _age;
        private string _country;
        private string _province;
        private string _city;
        private string _wxqrcode;
        private int _seq;
        private int _status;
        /// <summary>
        /// These two fields sit behind the properties pc_online and m_online, whose names are
        /// spelled differently from the fields; search for both spellings when renaming.
        /// </summary>
        private int _pcOnline;
        private int _mOnline;

        /// <summary>
        /// Plain pass-through property: the getter returns _id and the setter overwrites it, with
        /// no checks for zero, negative or duplicate ids.
        /// </summary>
        public int id
        {
            // NoInlining tells the JIT to keep this accessor as a separate call instead of copying
            // its body into the caller. Behaviour stays the same, but each read costs a call, and
            // the accessor keeps its own stack frame.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _id;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Stored as a string, so leading zeros or letters are kept exactly as assigned; a fresh
        /// instance returns null here, not an empty string.
        /// </summary>
        public string jobnum
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _jobnum;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _jobnum = value;
            }
        }

        /// <summary>
        /// Assigning null or an empty string is accepted; nothing here requires a name to be
        /// present.
        /// </summary>
        public string operatorname
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _operatorname;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _operatorname = value;
            }
        }

        /// <summary>
        /// Returns whatever integer was last assigned; callers that treat it as a flag must decide
        /// for themselves how values other than 0 and 1 are handled.
        /// </summary>
        public int isadmin
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _isadmin;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _isadmin = value;
            }
        }

        public string friendlyname
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _friendlyname;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _friendlyname = value;
            }
        }

        /// <summary>
        /// Free text with no length limit applied by this class.
        /// </summary>
        public string signature
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _signature;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _signature = value;
            }
        }

        /// <summary>
        /// Setter stores the id unchanged; setting it does not update any related role or group
        /// data.
        /// </summary>
        public int groupid
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _groupid;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _groupid = value;
            }
        }

        public int roleid
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _roleid;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _roleid = value;
            }
        }

        /// <summary>
        /// Getter returns the raw stored number; for example, after setting 5 and then 0, it
        /// returns 0.
        /// </summary>
        public int maxreception
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _maxreception;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _maxreception = value;
            }
        }

        /// <summary>
        /// Holds a string as given; nothing here loads or checks what the value refers to.
        /// </summary>
        public string avatar
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _avatar;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _avatar = value;
            }
        }

        /// <summary>
        /// Any integer is stored; the class attaches no meaning to particular values.
        /// </summary>
        public int sex
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _sex;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _sex = value;
            }
        }

        /// <summary>
        /// The contact strings from here on are stored verbatim, with no format checks or trimming,
        /// so "  123 " keeps its spaces.
        /// </summary>
        public string mobile
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _mobile;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _mobile = value;
            }
        }

        public string tel
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _tel;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _tel = value;
            }
        }

        public string address
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _address;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _address = value;
            }
        }

        public string email
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _email;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _email = value;
            }
        }

        /// <summary>
        /// Names are used as they stand; like the other contact fields, this one is plain text that
        /// defaults to null.
        /// </summary>
        public string weixin
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _weixin;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _weixin = value;
            }
        }

        public string qq
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _qq;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _qq = value;
            }
        }

        public string postcode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _postcode;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _postcode = value;
            }
        }

        /// <summary>
        /// A value such as -1 or 500 is stored without complaint, so range checks belong to the
        /// caller.
        /// </summary>
        public int age
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _age;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _age = value;
            }
        }

        /// <summary>
        /// Country, province and city are independent strings; setting one does not clear or check
        /// the others.
        /// </summary>
        public string country
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _country;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _country = value;
            }
        }

        public string province
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _province;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _province = value;
            }
        }

        public string city
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _city;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _city = value;
            }
        }

        /// <summary>
        /// Another pass-through string, null until assigned.
        /// </summary>
        public string wxqrcode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _wxqrcode;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _wxqrcode = value;
            }
        }

        /// <summary>
        /// Stored as given; the class does not sort anything by it or keep values unique, so two
        /// instances can hold the same number.
        /// </summary>
        public int seq
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _seq;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _seq = value;
            }
        }

        /// <summary>
        /// Any integer is accepted; this class defines no set of allowed status values.
        /// </summary>
        public int status
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _status;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _status = value;
            }
        }

        /// <summary>
        /// Public name uses an underscore while the backing field is _pcOnline; both still refer to
        /// the same single value.
        /// </summary>
        public int pc_online
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _pcOnline;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _pcOnline = value;
            }
        }

        /// <summary>
        /// Same pattern as pc_online: the public name m_online is backed by _mOnline, and the value
        /// is stored and returned unchanged.
        /// </summary>
        public int m_online
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _mOnline;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Last setter in the class; like every other setter, it only stores the incoming
                // value and returns nothing.
                _mOnline = value;
            }
        }
    }
}
