/*
 * Lets callers hold one Stream while the stream underneath is swapped: every Stream member
 * forwards to whichever stream is currently held, and swapping first flushes the old one. With no
 * target set, each forwarding member throws NullReferenceException.
 */
using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace LandaTix.Controls.SoundCapture.Filters
{
    class StreamProxy : Stream
    {
        /// <summary>
        /// Typed as object and read back through "as Stream" casts. It is null until Target is
        /// assigned.
        /// </summary>
        object target;

        public Stream Target
        {
            get { return target as Stream; }
            set
            {
                // Assigning the stream already held does nothing, so it is not flushed again.
                if(value != target)
                {
                    // Buffered data reaches the old stream before later writes go to the new one.
                    // The old stream is only flushed, never closed.
                    if (target != null)
                        (target as Stream).Flush();

                    target = value;
                }
            }
        }
        public override bool CanRead
        {
            get { return (target as Stream).CanRead; }
        }

        public override bool CanSeek
        {
            get { return (target as Stream).CanSeek; }
        }

        public override bool CanWrite
        {
            get { return (target as Stream).CanWrite; }
        }

        public override void Flush()
        {
            (target as Stream).Flush();
        }

        public override long Length
        {
            get { return (target as Stream).Length; }
        }

        public override long Position
        {
            get
            {
                return (target as Stream).Position;
            }
            set
            {
                (target as Stream).Position = value;
            }
        }

        /// <summary>
        /// Returns whatever count the current stream reports, which can be less than count.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            return (target as Stream).Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return (target as Stream).Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            (target as Stream).SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            (target as Stream).Write(buffer, offset, count);
        }
    }
}
