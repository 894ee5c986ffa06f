/*
 * Turns writes into events: each non-empty Write raises ChunkWritten with its own copy of the
 * written bytes, synchronously on the writing thread. Every read, seek and length member throws
 * NotSupportedException. Nothing is buffered, so Flush has nothing to do.
 */
using System;
using System.IO;

namespace LandaTix.Controls.SoundCapture.Filters
{
    /// <summary>
    /// A write-only stream that hands each Write on as a chunk through ChunkWritten.
    /// </summary>
    public class InputSplittingStream : Stream
    {
        public class ChunkWrittenEventArgs : EventArgs
        {
            public ChunkWrittenEventArgs(byte[] chunk)
            {
                Chunk = chunk;
            }

            /// <summary>A copy of the written bytes, exactly as long as the write</summary>
            public byte[] Chunk { get; private set; }
        }

        public event EventHandler<ChunkWrittenEventArgs> ChunkWritten;

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override void Flush()
        {
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (null == buffer)
                throw new ArgumentNullException("buffer");
            // Comparing buffer.Length - offset with count avoids the overflow that an offset +
            // count sum could hit. For example, length 8, offset 6 and count 3 fails, because 2 <
            // 3.
            if (offset < 0 || count < 0 || buffer.Length - offset < count)
                throw new ArgumentOutOfRangeException(offset < 0 ? "offset" : "count");
            // An empty write carries no sound, so it raises nothing.
            if (0 == count)
                return;

            // The copy keeps a handler's chunk unchanged when the caller later refills its buffer;
            // Write(buf, 10, 4) yields buf[10] through buf[13].
            byte[] chunk = new byte[count];
            Buffer.BlockCopy(buffer, offset, chunk, 0, count);

            // Reading the event into a local once means a handler removed after the null check
            // cannot cause a NullReferenceException.
            EventHandler<ChunkWrittenEventArgs> handler = ChunkWritten;
            if (null != handler)
                handler(this, new ChunkWrittenEventArgs(chunk));
        }
    }
}
