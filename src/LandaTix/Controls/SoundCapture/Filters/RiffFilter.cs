/*
 * Wraps PCM sound in a RIFF container. Each chunk raised by the splitting input stream first
 * ensures a header is written, then is copied to Output. When streaming stops or suspends, the
 * header's size fields are patched with the bytes passed.
 */
using LandaTix.Controls.SoundCapture.Formats;
using System;
using System.Linq;
using System.Windows.Forms;

using System.IO;

namespace LandaTix.Controls.SoundCapture.Filters
{
    public partial class RiffFilter : SoundFilter
    {
        public override Stream Input
        {
            get { return _input; }
        }

        public override Type RequiredInputFormatType
        {
            get { return typeof(PcmSoundFormat); }
        }

        public PcmSoundFormat InputFormat
        {
            get { return (PcmSoundFormat)base.InputFormat; }
        }

        public override ISoundFormat OutputFormat
        {
            // Builds a new format object from the current input format on every read.
            get { return new RiffSoundFormat(InputFormat); }
        }

        bool _headerWritten = false;

        InputSplittingStream _input;
        BinaryWriter _writer;

        void ProcessInputDataChunk(object sender, InputSplittingStream.ChunkWrittenEventArgs e)
        {
            WriteHeaderIfNeeded();

            Output.Write(e.Chunk, 0, e.Chunk.Length);
        }

        public override void OnStreamingStoppedSuspended(SoundStreamingStatus streamingStatus)
        {
            base.OnStreamingStoppedSuspended(streamingStatus);

            if (null == Output || null == _writer) { return; }

            Output.Flush();

            long dataOutputEnd = Output.Position;

            _writer.Seek(4, SeekOrigin.Begin);
            // The RIFF size counts everything after this field: data plus 36 header bytes, so 1000
            // data bytes gives 1036.
            _writer.Write((int)(streamingStatus.BytesPassed + 36));

            // Offset 40 holds the data chunk size in the 44-byte header.
            _writer.Seek(40, SeekOrigin.Begin);
            _writer.Write((int)streamingStatus.BytesPassed);

            // Restores the end position so later chunks append after the data.
            Output.Position = dataOutputEnd;
            Output.Flush();
        }
    }
}
