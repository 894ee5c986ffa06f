/*
 * Static helpers for working with local files: sorting FileInfo and DirectoryInfo arrays by name,
 * creation time or last write time, renaming, creating a file of a given length, computing an MD5
 * hex digest, formatting byte counts, and moving data in fixed-size blocks addressed by index. In
 * the block helpers, block k always starts at byte bufferSize * k, so the side that reads blocks
 * and the side that writes them must use the same bufferSize. A target file can be pre-sized with
 * CreateFixedSizeFile and then filled by WriteBlockToFile in any block order. FileRename,
 * CreateFixedSizeFile, both ReadBlock overloads, WriteBlockToFile and ByteToFile catch every
 * exception and report false or null. GetMD5Hash, GetFileSize, GetBlockCount and the sort methods
 * let exceptions propagate.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 关于文件相关操作的类
    /// </summary>
    public class FileHelper
    {
        #region 文件排序类

        /// <summary>
        /// 按文件名称进行排序
        /// </summary>
        /// <param name="arrFi">原始数组</param>
        /// <param name="reverse">false为升序，true为降序</param>
        public static void SortAsFileName(ref FileInfo[] arrFi, bool reverse = false)
        {
            // Array.Sort with a Comparison delegate reorders the caller's array in place.
            // Descending order comes from swapping the arguments to CompareTo rather than negating
            // its result. string.CompareTo compares using the current culture, not ordinally.
            if (reverse)//降序
            {
                Array.Sort(arrFi, delegate(FileInfo x, FileInfo y) { return y.Name.CompareTo(x.Name); });
            }
            else//升序
            {
                Array.Sort(arrFi, delegate(FileInfo x, FileInfo y) { return x.Name.CompareTo(y.Name); });
            }
        }

        /// <summary>
        /// 对文件进行排序
        /// </summary>
        private void SortFiles()
        {
            //路径
            string path = "c:\\Windows";
            //目录信息
            DirectoryInfo dir = new DirectoryInfo(path);
            //获得文件信息数组
            FileInfo[] arrFiles = dir.GetFiles("*.exe");

            //按文件名称排序
            SortAsFileName(ref arrFiles);
        }        

        /// <summary>
        /// 按文件创建时间进行排序
        /// </summary>
        /// <param name="arrFi">原始数组</param>
        /// <param name="reverse">false为升序，true为降序</param>
        public static void SortAsFileCreationTime(ref FileInfo[] arrFi, bool reverse = false)
        {
            // Array.Sort is not stable, so files with identical CreationTime values may end up in
            // any relative order.
            if (reverse)//降序
            {
                Array.Sort(arrFi, delegate(FileInfo x, FileInfo y) { return y.CreationTime.CompareTo(x.CreationTime); });
            }
            else//升序
            {
                Array.Sort(arrFi, delegate(FileInfo x, FileInfo y) { return x.CreationTime.CompareTo(y.CreationTime); });
            }
        }

        /// <summary>
        /// 按文件最后修改时间进行排序
        /// </summary>
        /// <param name="arrFi">原始数组</param>
        /// <param name="reverse">false为升序，true为降序</param>
        public static void SortAsFileLastWriteTime(ref FileInfo[] arrFi, bool reverse = false)
        {
            // As with creation time, entries with equal LastWriteTime values keep no guaranteed
            // relative order.
            if (reverse)//降序
            {
                Array.Sort(arrFi, delegate(FileInfo x, FileInfo y) { return y.LastWriteTime.CompareTo(x.LastWriteTime); });
            }
            else//升序
            {
                Array.Sort(arrFi, delegate(FileInfo x, FileInfo y) { return x.LastWriteTime.CompareTo(y.LastWriteTime); });
            }
        }

        /// <summary>
        /// 按文件夹名称进行排序
        /// </summary>
        /// <param name="dirs">原始目录</param>
        /// <param name="reverse">false为升序，true为降序</param>
        public static void SortAsFolderName(ref DirectoryInfo[] dirs, bool reverse = false)
        {
            // Folder names are compared with the same culture-sensitive string.CompareTo used for
            // file names.
            if (reverse)//降序
            {
                Array.Sort(dirs, delegate(DirectoryInfo x, DirectoryInfo y) { return y.Name.CompareTo(x.Name); });
            }
            else//升序
            {
                Array.Sort(dirs, delegate(DirectoryInfo x, DirectoryInfo y) { return x.Name.CompareTo(y.Name); });
            }
        }

        /// <summary>
        /// 对目录进行排序
        /// </summary>
        private void FolderSort()
        {
            //路径
            string path = "c:\\Windows";
            //目录信息
            DirectoryInfo dir = new DirectoryInfo(path);
            //获得目录下的目录数组集合并排序
            DirectoryInfo[] dirs = dir.GetDirectories();

            //按文件夹名称升序排序
            SortAsFolderName(ref dirs);
        }

        /// <summary>
        /// 按文件夹创建时间进行排序
        /// </summary>
        /// <param name="dirs">原始目录</param>
        /// <param name="reverse">false为升序，true为降序</param>
        public static void SortAsFolderCreationTime(ref DirectoryInfo[] dirs, bool reverse = false)
        {
            // Folders that share a CreationTime have no defined relative order after the sort.
            if (reverse)//降序
            {
                Array.Sort(dirs, delegate(DirectoryInfo x, DirectoryInfo y) { return y.CreationTime.CompareTo(x.CreationTime); });
            }
            else//升序
            {
                Array.Sort(dirs, delegate(DirectoryInfo x, DirectoryInfo y) { return x.CreationTime.CompareTo(y.CreationTime); });
            }
        }

        /// <summary>
        /// 按文件夹最后访问时间进行排序
        /// </summary>
        /// <param name="dirs">原始目录</param>
        /// <param name="reverse">false为升序，true为降序</param>
        public static void SortAsFolderLastWriteTime(ref DirectoryInfo[] dirs, bool reverse = false)
        {
            // The key is LastWriteTime, the same key used for files above.
            if (reverse)//降序
            {
                Array.Sort(dirs, delegate(DirectoryInfo x, DirectoryInfo y) { return y.LastWriteTime.CompareTo(x.LastWriteTime); });
            }
            else//升序
            {
                Array.Sort(dirs, delegate(DirectoryInfo x, DirectoryInfo y) { return x.LastWriteTime.CompareTo(y.LastWriteTime); });
            }
        } 
        #endregion

        /// <summary>
        /// Rename(重命名)
        /// </summary>
        /// <param name="o">旧的文件名</param>
        /// <param name="n">新的文件名</param>
        /// <returns>是否重命名成功</returns>
        public static bool FileRename(string o, string n)
        {
            bool isSuccessed;

            try
            {
                // If o does not exist, the method returns false without attempting anything. If
                // MoveTo throws, for example because n already exists, the catch also yields
                // false.
                if (File.Exists(o))
                {
                    var fileInfo = new FileInfo(o);
                    // MoveTo accepts a path in another directory, so n can move the file as well
                    // as rename it.
                    fileInfo.MoveTo(n);
                    isSuccessed = true;
                }
                else
                {
                    isSuccessed = false;
                }
            }
            catch
            {
                isSuccessed = false;
            }

            return isSuccessed;
        }
        /// <summary>
        /// 创建固定大小的文件
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="fileSize">文件大小</param>
        /// <returns></returns>
        public static bool CreateFixedSizeFile(string fileName, long fileSize)
        {
            bool isSuccessed = false;

            FileStream fs = null;

            try
            {
                // A fileSize of 0 returns false and creates no file.
                if (fileSize != 0)
                {
                    // FileMode.Create creates or truncates the file before SetLength runs. If
                    // SetLength then throws, for example on a negative size, an empty file is left
                    // behind and the method returns false.
                    fs = new FileStream(fileName, FileMode.Create);
                    fs.SetLength(fileSize);
                    isSuccessed = true;
                }
            }
            catch
            {
                isSuccessed = false;
            }
            finally
            {
                // The stream is closed on both the success path and the failure path, so the
                // handle is not held after the method returns.
                if (fs != null) fs.Close();
            }

            return isSuccessed;
        }
        /// <summary>
        /// 获取文件的md5码
        /// </summary>
        /// <param name="pathName">文件的路径</param>
        /// <returns>文件的md5码</returns>
        public static string GetMD5Hash(string pathName)
        {
            string result = "";
            string hashMD5 = "";
            byte[] buffer;
            FileStream fileStream = null;
            var keys1 = new MD5CryptoServiceProvider();
            try
            {
                hashMD5 = "";
                // FileShare.ReadWrite lets the hash be taken while another process still has the
                // file open for writing.
                fileStream = new FileStream(pathName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                buffer = keys1.ComputeHash(fileStream);
                // BitConverter.ToString renders the 16 hash bytes as uppercase pairs joined by
                // dashes, such as "9E-10-7D-…". Removing the dashes leaves 32 uppercase hex
                // characters.
                hashMD5 = BitConverter.ToString(buffer);
                hashMD5 = hashMD5.Replace("-", "");
                result = hashMD5;
            }
            finally
            {
                // There is no catch block, so a missing or locked file throws to the caller;
                // finally only releases the stream.
                if (fileStream != null) fileStream.Close();
            }

            return result;
        }
        /// <summary>
        /// 获取要上传文件的大小
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static long GetFileSize(string file)
        {
            long length;
            // A missing file and an empty file both give 0, so callers cannot tell them apart from
            // the result.
            if (File.Exists(file))
            {
                length = (new FileInfo(file)).Length;
            }
            else
            {
                length = 0;
            }

            return length;
        }
        /// <summary>
        /// 分块
        /// </summary>
        /// <param name="file">上传的文件</param>
        /// <param name="bufferSize">每次读取的长度</param>
        /// <returns></returns>
        public static int GetBlockCount(string file, int bufferSize)
        {
            var count = 0;
            if (File.Exists(file))
            {
                // Rounds up so the last partial block is counted. For a 10,000,000-byte file with
                // bufferSize 4,194,304: 10,000,000 / 4,194,304 ≈ 2.38, which gives 3 blocks. An
                // empty or missing file gives 0.
                count = (int)Math.Ceiling((double)(new FileInfo(file)).Length / (double)bufferSize);
            }

            return count;
        }

        /// <summary>
        /// 读取每个文件块
        /// </summary>
        /// <param name="file"></param>
        /// <param name="bufferSize"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static byte[] ReadBlock(string file, int bufferSize, int index)
        {
            byte[] buffer = null;
            FileStream fileStream = null;
            try
            {
                buffer = new byte[bufferSize];
                // A new stream is opened for every block, so its position starts at 0 and seeking
                // from Current behaves like seeking from Begin.
                fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                fileStream.Seek((long)bufferSize * index, SeekOrigin.Current);
                // The last block is usually short. Using the earlier example, index 2 seeks to
                // 8,388,608 and reads 1,611,392 bytes, and Array.Resize trims the buffer to that
                // count. An index past the end of the file yields an empty array.
                var length = fileStream.Read(buffer, 0, bufferSize);
                Array.Resize(ref buffer, length);
            }
            catch
            {
                // Any failure, including a missing file, returns null rather than an empty array.
                buffer = null;
            }
            finally
            {
                if (fileStream != null) fileStream.Close();
            }

            return buffer;
        }

        /// <summary>
        /// 读取文件块，切换文件流
        /// </summary>
        /// <param name="file"></param>
        /// <param name="fileSize"></param>
        /// <param name="bufferSize"></param>
        /// <param name="totalBuffer"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static byte[] ReadBlock(string file, long fileSize, int bufferSize, int totalBuffer, int index)
        {
            byte[] buffer = null;
            FileStream fileStream = null;
            try
            {
                // The offset must be computed before bufferSize is shrunk below. Computing it
                // afterwards would place the last block at the wrong position.
                var currentSeek = (long)bufferSize * index;
                
                // The buffer length comes from fileSize and totalBuffer as passed by the caller,
                // not from the file on disk. A file no larger than one block is read whole at
                // offset 0.
                if (fileSize <= bufferSize)
                {
                    bufferSize = (int)fileSize;
                }
                else
                {
                    // Only the final block (index totalBuffer − 1) is shortened to the remainder.
                    // For example, with fileSize 10,000,000, bufferSize 4,194,304 and totalBuffer
                    // 3, index 2 becomes 10,000,000 − 8,388,608 = 1,611,392 bytes.
                    if ((totalBuffer - 1) == index)
                    {
                        bufferSize = (int)(fileSize - (long)bufferSize * index);
                    }
                }

                buffer = new byte[bufferSize];
                fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                fileStream.Seek(currentSeek, SeekOrigin.Current);
                fileStream.Read(buffer, 0, bufferSize);
            }
            catch
            {
                buffer = null;
            }
            finally
            {
                if (fileStream != null) fileStream.Close();
            }

            return buffer;
        }

        /// <summary>
        /// 从文件流中读取数据写入到文件中
        /// </summary>
        /// <param name="file"></param>
        /// <param name="bufferSize"></param>
        /// <param name="index"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static bool WriteBlockToFile(string file, int bufferSize, int index, byte[] buffer)
        {
            bool result;
            FileStream fileStream = null;
            try
            {
                // The target must already exist, such as a file pre-sized by CreateFixedSizeFile.
                // A missing file returns false instead of being created.
                if (File.Exists(file))
                {
                    fileStream = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                    // Block index is placed at byte bufferSize * index, which matches the offsets
                    // ReadBlock uses. Writing beyond the current end extends the file.
                    fileStream.Seek((long)bufferSize * index, SeekOrigin.Current);
                    // The full length of buffer is written, so a short final block writes only its
                    // real bytes. A null buffer throws and is reported as false.
                    fileStream.Write(buffer, 0, buffer.Length);
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }
            finally
            {
                if (fileStream != null) fileStream.Close();
            }

            return result;
        }

        /// <summary>
        /// 字节数组转换成文件
        /// </summary>
        /// <param name="byteArray"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool ByteToFile(byte[] byteArray, string fileName)
        {
            bool result;
            try
            {
                // Create truncates an existing file, so only the bytes of byteArray remain
                // after the write.
                var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                // The inner finally disposes the stream even when Write throws. The outer catch
                // then turns that exception, or a null byteArray, into false.
                try
                {
                    fileStream.Write(byteArray, 0, byteArray.Length);
                    result = true;
                }
                finally
                {
                    if (fileStream != null) fileStream.Dispose();
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>  
        /// 将文件大小格式化成指定格式的字符串
        /// 文件大小格式化
        /// </summary>  
        /// <param name="Size">要格式化的文件大小/long类型(GB,MB,KB,Byte)</param>  
        public static string CountSize(long Size)
        {
            // 如果大于1G
            string temp;

            // The thresholds are 1024³ and 1024². For example, 1,610,612,736 gives "1.5GB",
            // 1,048,576 gives "1MB" because "#0.##" drops trailing zeros, and 1,536 gives "1.5KB".
            if (Size >= 1073741824)
            {
                temp = (Size / 1024d / 1024d / 1024d).ToString("#0.##") + 
                    "GB";
            }
            // 如果大于1M
            else if (Size >= 1048576)
            {
                temp = (Size / 1024d / 1024d).ToString("#0.##") + 
                    "MB";
            }
            // 如果大于1KB
            else if (Size >= 1024)
            {
                temp = (Size / 1024d).ToString("#0.##") + 
                    "KB";
            }
            // 其他
            else if (Size < 1024)
            {
                // Any value below 1024, including negative values, is printed as a whole number,
                // so 1,023 gives "1023Byte". The decimal separator in every branch follows the
                // current culture.
                temp = Size.ToString("#0.##") + 
                    "Byte";
            }
            else
            {
                temp = "";
            }
            return temp;
        }
    }
}
