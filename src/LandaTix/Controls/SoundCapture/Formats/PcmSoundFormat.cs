using System;
using LandaTix.Controls.SoundCapture.MMedia;

namespace LandaTix.Controls.SoundCapture.Formats
{
    /// <summary>Uncompressed sound: interleaved samples of a fixed size</summary>
    public class PcmSoundFormat : ISoundFormat
    {
        public PcmSoundFormat(int sampleRate, short bitsPerSample, short channels)
            : this(sampleRate, bitsPerSample, channels, WaveFormats.Pcm)
        {
        }

        public PcmSoundFormat(int sampleRate, short bitsPerSample, short channels, WaveFormats waveFormat)
        {
            if (sampleRate <= 0)
                throw new ArgumentOutOfRangeException("sampleRate");
            // Whole bytes only, so a sample frame is Channels * BitsPerSample / 8 bytes.
            if (bitsPerSample <= 0 || bitsPerSample % 8 != 0)
                throw new ArgumentOutOfRangeException("bitsPerSample");
            if (channels <= 0)
                throw new ArgumentOutOfRangeException("channels");

            SampleRate = sampleRate;
            BitsPerSample = bitsPerSample;
            Channels = channels;
            WaveFormat = waveFormat;
        }

        /// <summary>Format tag: integer PCM or IEEE float</summary>
        public WaveFormats WaveFormat { get; private set; }

        /// <summary>Samples per second of each channel, e.g. 44100</summary>
        public int SampleRate { get; private set; }

        public short BitsPerSample { get; private set; }

        public short Channels { get; private set; }

        /// <summary>Bytes of one sample frame (one sample of every channel)</summary>
        public short BlockAlign
        {
            get { return (short)(Channels * BitsPerSample / 8); }
        }

        /// <summary>Bytes per second, e.g. 176400 for 44100 Hz, 16 bit, stereo</summary>
        public int AverageBytesPerSecond
        {
            get { return SampleRate * BlockAlign; }
        }

        public string FormatClassName
        {
            get { return "PCM"; }
        }

        public string Description
        {
            get
            {
                return string.Format("{0} Hz, {1} bit{2}, {3}",
                    SampleRate, BitsPerSample,
                    WaveFormat == WaveFormats.Float ? " float" : "",
                    Channels == 1 ? "mono" : Channels == 2 ? "stereo" : Channels + " channels");
            }
        }
    }
}
