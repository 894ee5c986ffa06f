namespace LandaTix.Controls.SoundCapture.Formats
{
    /// <summary>A RIFF/WAVE file holding sound of the given PCM format</summary>
    public class RiffSoundFormat : ISoundFormat
    {
        public RiffSoundFormat(PcmSoundFormat pcmFormat)
        {
            PcmFormat = pcmFormat;
        }

        /// <summary>The format of the samples in the file's data chunk</summary>
        public PcmSoundFormat PcmFormat { get; private set; }

        public string FormatClassName
        {
            get { return "RIFF"; }
        }

        public string Description
        {
            get { return null == PcmFormat ? "WAVE" : "WAVE, " + PcmFormat.Description; }
        }
    }
}
