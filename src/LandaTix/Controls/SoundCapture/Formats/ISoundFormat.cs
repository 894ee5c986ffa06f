namespace LandaTix.Controls.SoundCapture.Formats
{
    /// <summary>Interface for capture devices' sound formats</summary>
    public interface ISoundFormat
    {
        /// <summary>Returns the class name of the format</summary>
        string FormatClassName { get; }

        /// <summary>Returns the description of the format</summary>
        string Description { get; }
    }
}
