namespace LandaTix.Controls.SoundCapture.Filters
{
    /// <summary>State of a sound stream when it is stopped or suspended</summary>
    public class SoundStreamingStatus
    {
        public SoundStreamingStatus(long bytesPassed)
        {
            BytesPassed = bytesPassed;
        }

        /// <summary>Sound bytes that passed into the filter since streaming started</summary>
        public long BytesPassed { get; private set; }
    }
}
