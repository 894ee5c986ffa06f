/*
 * Works out an audio file's play length from its bytes and stores it in the VAFile's Duration; a
 * file that is neither AMR nor RIFF keeps its Duration unchanged.
 */
using System;
using System.IO;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 音频文件
    /// </summary>
    public class VAFile
    {
        public string FilePath { get; private set; }

        public TimeSpan Duration { get; set; }

        public VAFile(string file)
        {
            FilePath = file;
        }
    }

    /// <summary>
    /// 音频信息: the play length of an AMR (20 ms a frame) or WAV file
    /// </summary>
    public class VAEncoder
    {
        private static readonly int[] AmrFrameSizes = { 13, 14, 16, 18, 20, 21, 27, 32, 6, 1, 1, 1, 1, 1, 1, 1 };

        public void GetMediaInfo(VAFile file)
        {
            byte[] data = File.ReadAllBytes(file.FilePath);
            if (data.Length > 6 && System.Text.Encoding.ASCII.GetString(data, 0, 6) == "#!AMR\n")
            {
                int frames = 0;
                // Each frame's first byte gives a table index from bits 3 to 6, and the table
                // gives the step to the next frame; a frame that starts before the end counts even
                // if cut short, so 50 frames give 1000 ms.
                for (int i = 6; i < data.Length; i += AmrFrameSizes[(data[i] >> 3) & 0x0F]) frames++;
                file.Duration = TimeSpan.FromMilliseconds(frames * 20);
            }
            else if (data.Length > 44 && System.Text.Encoding.ASCII.GetString(data, 0, 4) == "RIFF")
            {
                int byteRate = BitConverter.ToInt32(data, 28);
                // Takes a 44-byte header with the byte rate at offset 28; 176400 data bytes at a
                // rate of 176400 give 1 s, and a zero rate gives 0.
                file.Duration = TimeSpan.FromSeconds(byteRate == 0 ? 0 : (double)(data.Length - 44) / byteRate);
            }
        }
    }
}
