using System;
using System.Text;

namespace LandaTix.Controls.SoundCapture.MP3
{
    /// <summary>Encoding mode for MP3</summary>
    [Serializable]
    public struct MP3
    {
        public uint dwSampleRate;
        /// <summary>
        /// Held as a byte, while MpegMode is uint-backed, so storing a MpegMode here needs an
        /// explicit cast; all its values (0 to 5) fit.
        /// </summary>
        public byte byMode;
        public ushort wBitrate;
        /// <summary>
        /// These four flags are int rather than bool, so each takes four bytes in the struct.
        /// </summary>
        public int bPrivate;
        public int bCRC;
        public int bCopyright;
        public int bOriginal;
    }

    /// <summary>Encoding mode for ACC</summary>
    [Serializable]
    public struct ACC
    {
        /// <summary>
        /// Same first three fields as MP3, then one encoding-method byte in place of MP3's four
        /// flags.
        /// </summary>
        public uint dwSampleRate;
        public byte byMode;
        public ushort wBitrate;
        public byte byEncodingMethod;
    }

    /// <summary>
    /// MPEG modes
    /// </summary>
    public enum MpegMode : uint
    {
        /// <summary>Stereo.</summary>
        STEREO = 0,       // LR
        /// <summary>Joint stereo.</summary>
        JOINT_STEREO = 1, // mid = 0.5*(l+r), side = 0.5*(l-r) 
        /// <summary>Dual channel.</summary>
        DUAL_CHANNEL = 2, // LR
        /// <summary>Single channel.</summary>
        MONO = 3,         // mono
        /// <summary>Not set.</summary>
        NOT_SET = 4,
        /// <summary>Maximum indicator.</summary>
        MAX_INDICATOR = 5     // Don't use this! It's used for sanity checks.        
    };

    /// <summary>
    /// VBR methods
    /// </summary>
    public enum VBRMETHOD
    {
        /// <summary>Disable.</summary>
        VBR_METHOD_NONE = -1,
        /// <summary>Default method.</summary>
        VBR_METHOD_DEFAULT = 0,
        /// <summary>Old method.</summary>
        VBR_METHOD_OLD = 1,
        /// <summary>New method.</summary>
        VBR_METHOD_NEW = 2,
        /// <summary>Mtrh method.</summary>
        VBR_METHOD_MTRH = 3,
        /// <summary>Average bitrate method.</summary>
        VBR_METHOD_ABR = 4
    };
}
