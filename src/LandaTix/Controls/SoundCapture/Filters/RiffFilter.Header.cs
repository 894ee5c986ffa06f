using LandaTix.Controls.SoundCapture.Formats;
using System.IO;
using System.Text;

namespace LandaTix.Controls.SoundCapture.Filters
{
    public partial class RiffFilter
    {
        public RiffFilter()
        {
            _input = new InputSplittingStream();
            _input.ChunkWritten += ProcessInputDataChunk;
        }

        /// <summary>
        /// Writes the 44-byte PCM WAVE header before the first chunk. The writer is made here, on
        /// the Output of that moment, so _writer stays null until a header exists to be patched.
        /// </summary>
        void WriteHeaderIfNeeded()
        {
            if (_headerWritten) { return; }

            PcmSoundFormat format = InputFormat;
            _writer = new BinaryWriter(Output);

            // RIFF chunk; its size (offset 4) and the data size (offset 40) start as for no audio
            // and are patched by OnStreamingStoppedSuspended.
            _writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            _writer.Write(36);
            _writer.Write(Encoding.ASCII.GetBytes("WAVE"));

            // fmt chunk, 16 bytes
            _writer.Write(Encoding.ASCII.GetBytes("fmt "));
            _writer.Write(16);
            _writer.Write((short)format.WaveFormat);
            _writer.Write(format.Channels);
            _writer.Write(format.SampleRate);
            _writer.Write(format.AverageBytesPerSecond);
            _writer.Write(format.BlockAlign);
            _writer.Write(format.BitsPerSample);

            // data chunk
            _writer.Write(Encoding.ASCII.GetBytes("data"));
            _writer.Write(0);
            _writer.Flush();

            _headerWritten = true;
        }
    }
}
