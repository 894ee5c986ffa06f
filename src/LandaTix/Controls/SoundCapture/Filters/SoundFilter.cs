using LandaTix.Controls.SoundCapture.Formats;
using System;
using System.IO;

namespace LandaTix.Controls.SoundCapture.Filters
{
    /// <summary>
    /// A step of a sound pipeline: sound in InputFormat is written to Input, and the filter
    /// writes it on to Output in OutputFormat.
    /// </summary>
    public abstract class SoundFilter
    {
        ISoundFormat _inputFormat;

        /// <summary>The stream the previous step writes sound into</summary>
        public abstract Stream Input { get; }

        /// <summary>The stream the filter writes its result to</summary>
        public Stream Output { get; set; }

        /// <summary>The ISoundFormat type InputFormat must be</summary>
        public abstract Type RequiredInputFormatType { get; }

        public ISoundFormat InputFormat
        {
            get { return _inputFormat; }
            set
            {
                if (null != value && !RequiredInputFormatType.IsInstanceOfType(value))
                    throw new ArgumentException("Input format must be " + RequiredInputFormatType.Name + ", not " + value.GetType().Name, "value");
                _inputFormat = value;
            }
        }

        public abstract ISoundFormat OutputFormat { get; }

        /// <summary>Called when the sound stream is stopped or suspended</summary>
        public virtual void OnStreamingStoppedSuspended(SoundStreamingStatus streamingStatus)
        {
        }
    }
}
