/*
 * Provides static helpers for two SharpZipLib formats: zip archives for files, folders and
 * streams, and raw BZip2 data for byte arrays, strings, files and streams. Zip writers open an
 * entry with PutNextEntry, write its bytes, then call Finish so the archive's closing directory is
 * written. Zip readers loop on GetNextEntry and read each entry until Read returns 0. The extract
 * methods pass every target path through IsWithinDirectory and skip entries that resolve outside
 * the target folder. Most stream methods hand the byte copying to Copy, and string compression
 * runs UTF-16 to BZip2 to Base64, which DeCompress undoes in reverse order.
 */
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 说明：Zip压缩算法操作类
    /// </summary>
    public class ZipHelper
    {
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="zipfile">压缩包文件</param>
        /// <param name="tozipfiles">要压缩的文件</param>
        /// <param name="dir">压缩的根目录例如：D:\\Log\\</param>
        /// <returns>成功返回true</returns>
        public static bool ZipFile(string zipfile, string[] tozipfiles, string dir)
        {
            bool result;
            try
            {
                // Trailing backslashes are trimmed so that dir + "\\" below forms exactly one
                // separator; e.g. "D:\\Log\\" becomes "D:\\Log", and "D:\\Log\\a\\b.txt" then gets
                // the entry name "a\\b.txt".
                dir = dir.TrimEnd(new char[]
                {
                    '\\'
                });
                // File.Create overwrites any existing archive at zipfile; the zip stream wraps the
                // new file stream and is disposed with it at the end of the using block.
                using (ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(zipfile)))
                {
                    // 9 is the highest deflate level; it favours smaller output over speed.
                    zipOutputStream.SetLevel(9);
                    // A null or empty list still produces a valid, empty archive, because Finish
                    // below runs either way.
                    if (tozipfiles != null && tozipfiles.Length > 0)
                    {
                        foreach (string text in tozipfiles)
                        {
                            FileInfo fileInfo = new FileInfo(text);
                            byte[] array = new byte[4096];
                            // Files whose path does not contain dir + "\\" keep their full path,
                            // drive included, as the entry name.
                            ZipEntry zipEntry = new ZipEntry(text.Replace(dir + "\\", ""));
                            // The source file's last write time is stored in the entry; UnZipFile
                            // restores it on extraction.
                            zipEntry.DateTime = fileInfo.LastWriteTime;
                            zipOutputStream.PutNextEntry(zipEntry);
                            using (FileStream fileStream = File.OpenRead(text))
                            {
                                bool flag;
                                do
                                {
                                    // Only the num bytes actually read are written; when Read
                                    // returns 0 at end of file the loop ends without writing.
                                    int num = fileStream.Read(array, 0, array.Length);
                                    flag = (num > 0);
                                    if (flag)
                                    {
                                        zipOutputStream.Write(array, 0, num);
                                    }
                                }
                                while (flag);
                            }
                        }
                    }
                    // Finish writes the archive's central directory; without it readers cannot
                    // list the entries. Close then releases the underlying file.
                    zipOutputStream.Finish();
                    zipOutputStream.Close();
                }
                // This is reached only when nothing threw; any exception is rethrown, so the
                // method never returns false.
                result = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="zipfile">需要解压的Zip文件</param>
        /// <param name="unzipto">解压目录例如：D:\\Log\\</param>
        /// <returns>成功返回true</returns>
        public static bool UnZipFile(string zipfile, string unzipto)
        {
            bool result;
            try
            {
                using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(zipfile)))
                {
                    ZipEntry nextEntry;
                    // GetNextEntry moves to the next entry's header and leaves the stream
                    // positioned at its data; it returns null after the last entry.
                    while ((nextEntry = zipInputStream.GetNextEntry()) != null)
                    {
                        string text = unzipto;
                        // The target folder is checked for each entry but created at most once; an
                        // archive with no entries never creates it.
                        if (!Directory.Exists(unzipto))
                        {
                            Directory.CreateDirectory(unzipto);
                        }
                        string name = nextEntry.Name;
                        // Entries with an empty name are skipped and their data is never read.
                        if (!string.IsNullOrEmpty(name))
                        {
                            string path = Path.Combine(text, name);
                            // Entry names with ".." segments or rooted paths can resolve outside
                            // unzipto; such entries are skipped silently, not reported.
                            if (!ZipHelper.IsWithinDirectory(text, path))
                            {
                                continue;
                            }
                            // Directory entries carry no data, so only the folder is created
                            // before moving on.
                            if (nextEntry.IsDirectory)
                            {
                                Directory.CreateDirectory(path);
                                continue;
                            }
                            FileInfo fileInfo = new FileInfo(path);
                            // The parent folder is created here because a file entry may precede
                            // its folder entry or the archive may have none.
                            if (!Directory.Exists(fileInfo.DirectoryName))
                            {
                                Directory.CreateDirectory(fileInfo.DirectoryName);
                            }
                            // Existing files with any attribute set, such as ReadOnly, are reset
                            // to Normal so File.Create can overwrite them.
                            if (File.Exists(path) && File.GetAttributes(path) != FileAttributes.Normal)
                            {
                                File.SetAttributes(path, FileAttributes.Normal);
                            }
                            // File.Create truncates an existing file, so the extracted content
                            // fully replaces it.
                            using (FileStream fileStream = File.Create(path))
                            {
                                int num = 2048;
                                byte[] array = new byte[2048];
                                while (true)
                                {
                                    // Reads from the zip stream return decompressed bytes of the
                                    // current entry only, and 0 once that entry is exhausted.
                                    num = zipInputStream.Read(array, 0, array.Length);
                                    if (num <= 0)
                                    {
                                        break;
                                    }
                                    fileStream.Write(array, 0, num);
                                }
                                fileStream.Close();
                            }
                            // The timestamp is set after the file stream is closed, because
                            // writing would otherwise update it again.
                            File.SetLastWriteTime(path, nextEntry.DateTime);
                        }
                    }
                    zipInputStream.Close();
                }
                result = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="fileToZip">要压缩的文件全名</param>
        /// <param name="zipedFile">压缩后的文件名</param>
        /// <param name="compressionLevel">压缩等级</param>
        /// <param name="blockSize">每次写入大小</param>
        public static void ZipFile(string fileToZip, string zipedFile, int compressionLevel, int blockSize)
        {
            // Checking first means a missing source throws before the output archive is created or
            // truncated.
            if (!File.Exists(fileToZip))
            {
                throw new FileNotFoundException("指定要压缩的文件: " + fileToZip + " 不存在!");
            }
            using (FileStream fileStream = File.Create(zipedFile))
            {
                using (ZipOutputStream zipOutputStream = new ZipOutputStream(fileStream))
                {
                    using (FileStream fileStream2 = new FileStream(fileToZip, FileMode.Open, FileAccess.Read))
                    {
                        // The entry name is the text after the last backslash; with no backslash
                        // LastIndexOf gives -1, so +1 yields 0 and the whole string is used.
                        string name = fileToZip.Substring(fileToZip.LastIndexOf("\\") + 1);
                        ZipEntry entry = new ZipEntry(name);
                        zipOutputStream.PutNextEntry(entry);
                        zipOutputStream.SetLevel(compressionLevel);
                        // blockSize sets how many bytes each Read may return; with 0, Read returns
                        // 0 at once and the entry is empty.
                        byte[] array = new byte[blockSize];
                        int num;
                        try
                        {
                            bool flag;
                            do
                            {
                                num = fileStream2.Read(array, 0, array.Length);
                                // The last pass writes zero bytes, which adds nothing, before the
                                // loop ends on num being 0.
                                zipOutputStream.Write(array, 0, num);
                                flag = (num > 0);
                            }
                            while (flag);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        fileStream2.Close();
                    }
                    // Finish must come before the streams are disposed so the archive is complete
                    // when the output file closes.
                    zipOutputStream.Finish();
                    zipOutputStream.Close();
                }
            }
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="fileToZip">要压缩的文件全名</param>
        /// <param name="zipedFile">压缩后的文件名</param>
        public static void ZipFile(string fileToZip, string zipedFile)
        {
            if (!File.Exists(fileToZip))
            {
                throw new FileNotFoundException("指定要压缩的文件: " + fileToZip + " 不存在!");
            }
            FileStream fileStream = File.OpenRead(fileToZip);
            // The whole source is read into one array sized to the file length, so memory use
            // grows with the file.
            byte[] array = new byte[fileStream.Length];
            fileStream.Read(array, 0, array.Length);
            fileStream.Close();
            using (FileStream fileStream2 = File.Create(zipedFile))
            {
                using (ZipOutputStream zipOutputStream = new ZipOutputStream(fileStream2))
                {
                    string name = fileToZip.Substring(fileToZip.LastIndexOf("\\") + 1);
                    ZipEntry entry = new ZipEntry(name);
                    zipOutputStream.PutNextEntry(entry);
                    // This overload always uses compression level 5.
                    zipOutputStream.SetLevel(5);
                    zipOutputStream.Write(array, 0, array.Length);
                    zipOutputStream.Finish();
                    zipOutputStream.Close();
                }
            }
        }
        /// <summary>
        /// 压缩文件流
        /// </summary>
        /// <param name="inStream">输入文件流</param>
        /// <param name="outStream">输出文件流</param>
        /// <param name="closeInStream">计算完成以后是否关闭输入流</param>
        /// <param name="level">压缩级别</param>
        public static void ZipStream(Stream inStream, Stream outStream, bool closeInStream, int level)
        {
            // Both streams are required; either being null throws before anything is written.
            if (inStream == null || outStream == null)
            {
                throw new Exception("流为空");
            }
            try
            {
                using (ZipOutputStream zipOutputStream = new ZipOutputStream(outStream))
                {
                    // The single entry is always named "default.txt", whatever the input holds.
                    ZipEntry entry = new ZipEntry("default.txt");
                    zipOutputStream.PutNextEntry(entry);
                    zipOutputStream.SetLevel(level);
                    // Copy is told to rewind, so it reads inStream's Position, which needs a
                    // stream that supports seeking; the whole input is compressed from offset 0.
                    ZipHelper.Copy(inStream, zipOutputStream, true);
                    zipOutputStream.Finish();
                    // IsStreamOwner is left as is here, unlike in Compress, so disposing the zip
                    // stream may also close outStream.
                    zipOutputStream.Close();
                }
            }
            finally
            {
                // The finally block closes inStream only when the caller asked for it, even if
                // compression threw.
                if (closeInStream)
                {
                    inStream.Close();
                }
            }
        }
        /// <summary>
        /// 压缩整个文件夹
        /// </summary>
        /// <param name="strDirectory">要压缩的文件全路径，指定目录其目的是为了压缩后能自动创建目录名称</param>
        /// <param name="zipedFile">压缩后的文件名</param>
        public static void ZipFileDirectory(string strDirectory, string zipedFile)
        {
            using (FileStream fileStream = File.Create(zipedFile))
            {
                using (ZipOutputStream zipOutputStream = new ZipOutputStream(fileStream))
                {
                    // Recursion starts with an empty parent path, so files at the top of
                    // strDirectory get bare names and the folder's own name is not stored.
                    // Disposing the zip stream afterwards completes the archive.
                    ZipHelper.ZipSetp(strDirectory, zipOutputStream, "");
                }
            }
        }
        /// <summary>
        ///  压缩文件夹
        /// </summary>
        /// <param name="strDirectory">目录路径</param>
        /// <param name="s">zip输出流</param>
        /// <param name="parentPath">目标文件夹父级目录</param>
        private static void ZipSetp(object strDirectory, object s, object parentPath)
        {
            // Appends a separator when missing so later path handling sees a folder path; an empty
            // string makes Substring throw, so strDirectory must be non-empty.
            if (strDirectory.ToString().Substring(strDirectory.ToString().Length - 1) != Path.DirectorySeparatorChar.ToString())
            {
                strDirectory = strDirectory + Path.DirectorySeparatorChar.ToString();
            }
            // One checksum object serves every file in this folder and is reset before each.
            Crc32 crc = new Crc32();
            // Files and subfolders come back together, in whatever order the file system returns
            // them.
            string[] fileSystemEntries = Directory.GetFileSystemEntries(strDirectory.ToString());
            foreach (string text3 in fileSystemEntries)
            {
                // A subfolder extends the entry prefix with its last name segment; e.g. parent ""
                // and "D:\\Data\\logs" give "logs\\", so "a.txt" inside it is stored as
                // "logs\\a.txt". Empty subfolders add no entry.
                if (Directory.Exists(text3))
                {
                    string text2 = (string)parentPath;
                    text2 += text3.Substring(text3.LastIndexOf("\\") + 1);
                    text2 += "\\";
                    ZipHelper.ZipSetp(text3, s, text2);
                }
                else
                {
                    // Each file is read whole into memory so its CRC can be computed before any
                    // data is written.
                    using (FileStream fileStream = File.OpenRead(text3))
                    {
                        byte[] array2 = new byte[fileStream.Length];
                        fileStream.Read(array2, 0, array2.Length);
                        string text4 = parentPath + text3.Substring(text3.LastIndexOf("\\") + 1);
                        ZipEntry zipEntry = new ZipEntry(text4);
                        // Entries are stamped with the current time, not the file's own timestamp.
                        zipEntry.DateTime = DateTime.Now;
                        zipEntry.Size = fileStream.Length;
                        fileStream.Close();
                        crc.Reset();
                        crc.Update(array2);
                        // Size and CRC are set before PutNextEntry so the entry header already
                        // holds both values when the data follows.
                        zipEntry.Crc = crc.Value;
                        ((ZipOutputStream)s).PutNextEntry(zipEntry);
                        ((ZipOutputStream)s).Write(array2, 0, array2.Length);
                    }
                }
            }
        }
        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="zipedFile">需要解压的文件名称</param>
        /// <param name="strDirectory">解压到当前目录strDirectory下</param>
        /// <param name="password">密码</param>
        /// <param name="overWrite">是否覆盖</param>
        public static void UnZip(string zipedFile, string strDirectory, string password, bool overWrite)
        {
            // An empty string means the current working directory.
            if (strDirectory == "")
            {
                strDirectory = Directory.GetCurrentDirectory();
            }
            // A trailing backslash is appended because every target path below is built by plain
            // string concatenation.
            if (!strDirectory.EndsWith("\\"))
            {
                strDirectory += "\\";
            }
            using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(zipedFile)))
            {
                // The password is used to read encrypted entries.
                zipInputStream.Password = password;
                ZipEntry nextEntry;
                while ((nextEntry = zipInputStream.GetNextEntry()) != null)
                {
                    string str = "";
                    string text = "";
                    text = nextEntry.Name;
                    if (text != "")
                    {
                        // str holds the entry's folder part plus a backslash; e.g. "a\\b\\c.txt"
                        // gives "a\\b\\" and file name "c.txt".
                        str = Path.GetDirectoryName(text) + "\\";
                    }
                    string fileName = Path.GetFileName(text);
                    // Entries whose combined path resolves outside strDirectory are skipped
                    // without error.
                    if (!ZipHelper.IsWithinDirectory(strDirectory, strDirectory + str + fileName))
                    {
                        continue;
                    }
                    // The entry's folder is created for every entry, including directory entries
                    // whose file name is empty.
                    Directory.CreateDirectory(strDirectory + str);
                    // An empty file name marks a directory entry, which has no data to write.
                    if (fileName != "")
                    {
                        // The file is written when it does not exist or when overWrite is true;
                        // otherwise the entry is skipped and GetNextEntry moves past its data.
                        if ((File.Exists(strDirectory + str + fileName) && overWrite) || !File.Exists(strDirectory + str + fileName))
                        {
                            using (FileStream fileStream = File.Create(strDirectory + str + fileName))
                            {
                                int num = 2048;
                                byte[] array = new byte[2048];
                                bool flag;
                                do
                                {
                                    num = zipInputStream.Read(array, 0, array.Length);
                                    // The final pass writes 0 bytes, which adds nothing, before
                                    // flag ends the loop.
                                    fileStream.Write(array, 0, num);
                                    flag = (num > 0);
                                }
                                while (flag);
                                fileStream.Close();
                            }
                        }
                    }
                }
                zipInputStream.Close();
            }
        }
        /// <summary>
        /// 判断路径是否位于指定目录之内
        /// </summary>
        /// <param name="baseDirectory">根目录</param>
        /// <param name="path">目标路径</param>
        /// <returns>位于目录内返回true</returns>
        private static bool IsWithinDirectory(string baseDirectory, string path)
        {
            // GetFullPath resolves relative parts and ".." segments against the current directory,
            // so both values are compared in their final form.
            string fullBase = Path.GetFullPath(baseDirectory);
            // The trailing separator stops sibling folders from matching by prefix; e.g. base
            // "D:\\Log" becomes "D:\\Log\\", so "D:\\Log2\\x" is rejected.
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullBase += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            // Matching ignores case, and a path equal to the base folder itself, which lacks the
            // trailing separator, does not count as inside.
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 解压流
        /// </summary>
        /// <param name="inStream">压缩的文件流</param>
        /// <param name="outStream">解压后文件流</param>
        public static void UnZip(Stream inStream, Stream outStream)
        {
            if (inStream == null || outStream == null)
            {
                throw new Exception("流为空");
            }
            try
            {
                using (ZipInputStream zipInputStream = new ZipInputStream(inStream))
                {
                    // Only the first entry is extracted; an archive with no entries leaves
                    // outStream untouched.
                    if (zipInputStream.GetNextEntry() != null)
                    {
                        // With ownership set, disposing the zip stream also closes inStream.
                        zipInputStream.IsStreamOwner = true;
                        // No rewind is requested, so copying starts at the first entry's data.
                        ZipHelper.Copy(zipInputStream, outStream, false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 压缩byte运算
        /// </summary>
        /// <param name="uncompressedByte">压缩前byte[]</param>
        /// <returns>压缩后的byte[]</returns>
        public static byte[] CompressBytes(byte[] uncompressedByte)
        {
            // The memory stream is closed together with the BZip2 stream, but ToArray still
            // returns its contents afterwards.
            MemoryStream memoryStream = new MemoryStream();
            byte[] result;
            using (Stream stream = new BZip2OutputStream(memoryStream))
            {
                stream.Write(uncompressedByte, 0, uncompressedByte.Length);
                // Close writes the final BZip2 block and trailer; calling ToArray before it would
                // return incomplete data.
                stream.Close();
                result = memoryStream.ToArray();
            }
            return result;
        }
        /// <summary>
        /// 复制文件流
        /// </summary>
        /// <param name="source">源文件流</param>
        /// <param name="destination">目标文件流</param>
        /// <param name="setPostion">是否先将源流位置重置到开头</param>
        public static void Copy(Stream source, Stream destination, bool setPostion)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source is null.");
            }
            if (destination == null)
            {
                throw new ArgumentNullException("destination is null.");
            }
            // When setPostion is true the Position getter is always read, so the source must
            // support seeking in that case.
            if (setPostion && source.Position != 0L)
            {
                source.Position = 0L;
            }
            byte[] array = new byte[4096];
            int count;
            // Data moves in 4096-byte chunks until Read returns 0, so streams of any length are
            // copied without loading them whole.
            while ((count = source.Read(array, 0, array.Length)) > 0)
            {
                destination.Write(array, 0, count);
            }
            // Only destination is flushed; neither stream is closed, so ownership stays with the
            // caller.
            destination.Flush();
        }
        /// <summary>
        /// 解压缩文件
        /// </summary>
        /// <param name="inStream">压缩的文件流</param>
        /// <param name="outStream">解压后文件流</param>
        /// <param name="closeInStream">计算完成后是否关闭输入流</param>
        public static void Decompress(Stream inStream, Stream outStream, bool closeInStream)
        {
            if (inStream == null || outStream == null)
            {
                throw new Exception("流为空");
            }
            using (BZip2InputStream bZip2InputStream = new BZip2InputStream(inStream))
            {
                // The flag decides whether disposing the BZip2 stream also closes inStream.
                bZip2InputStream.IsStreamOwner = closeInStream;
                ZipHelper.Copy(bZip2InputStream, outStream, false);
            }
        }
        /// <summary>
        /// 解压缩文件
        /// </summary>
        /// <param name="inStream">压缩的文件流</param>
        /// <param name="outStream">解压后文件流</param>
        public static void Decompress(Stream inStream, Stream outStream)
        {
            if (inStream == null || outStream == null)
            {
                throw new Exception("流为空");
            }
            try
            {
                using (BZip2InputStream bZip2InputStream = new BZip2InputStream(inStream))
                {
                    // This overload always closes inStream once decompression ends.
                    bZip2InputStream.IsStreamOwner = true;
                    ZipHelper.Copy(bZip2InputStream, outStream, false);
                }
            }
            finally
            {
            }
        }
        /// <summary>
        /// 解压缩文件
        /// </summary>
        /// <param name="inFile">压缩文件绝对路径</param>
        /// <param name="outStream">解压后文件流</param>
        public static void Decompress(string inFile, Stream outStream)
        {
            // A missing file throws the same message that the stream overloads use for null
            // streams.
            if (!File.Exists(inFile))
            {
                throw new Exception("流为空");
            }
            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(inFile, FileMode.Open, FileAccess.Read);
                using (BZip2InputStream bZip2InputStream = new BZip2InputStream(fileStream))
                {
                    // The file stream opened above is closed when the BZip2 stream is disposed,
                    // through this ownership flag.
                    bZip2InputStream.IsStreamOwner = true;
                    ZipHelper.Copy(bZip2InputStream, outStream, false);
                }
            }
            finally
            {
            }
        }
        /// <summary>
        /// 解压缩byte[]
        /// </summary>
        /// <param name="buffer">压缩的byte[]</param>
        /// <param name="outStream">解压后文件流</param>
        public static void DecompressBytes(byte[] buffer, Stream outStream)
        {
            if (buffer == null || outStream == null)
            {
                throw new Exception("流或者数组为空");
            }
            try
            {
                MemoryStream memoryStream = null;
                memoryStream = new MemoryStream(buffer);
                using (BZip2InputStream bZip2InputStream = new BZip2InputStream(memoryStream))
                {
                    // Ownership makes the BZip2 stream dispose the memory stream wrapping buffer;
                    // outStream stays open.
                    bZip2InputStream.IsStreamOwner = true;
                    ZipHelper.Copy(bZip2InputStream, outStream, false);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="inStream">压缩前文件流</param>
        /// <param name="outStream">压缩后文件流</param>
        /// <param name="closeInStream">计算完成以后是否关闭输入流</param>
        /// <param name="level">压缩级别</param>
        public static void Compress(Stream inStream, Stream outStream, bool closeInStream, int level)
        {
            if (inStream == null || outStream == null)
            {
                throw new Exception("流为空");
            }
            try
            {
                // level is passed as the BZip2 block size argument.
                using (BZip2OutputStream bZip2OutputStream = new BZip2OutputStream(outStream, level))
                {
                    // Clearing ownership keeps outStream open for the caller, while disposing the
                    // BZip2 stream still writes the end of the compressed data.
                    bZip2OutputStream.IsStreamOwner = false;
                    // inStream is rewound to 0 first, so the whole input is compressed even after
                    // earlier reads.
                    ZipHelper.Copy(inStream, bZip2OutputStream, true);
                }
            }
            finally
            {
                if (closeInStream)
                {
                    inStream.Close();
                }
            }
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="inStream">压缩前文件流</param>
        /// <param name="outStream">压缩后文件流</param>
        /// <param name="level">压缩级别</param>
        public static void Compress(Stream inStream, Stream outStream, int level)
        {
            if (inStream == null || outStream == null)
            {
                throw new Exception("流为空");
            }
            try
            {
                using (BZip2OutputStream bZip2OutputStream = new BZip2OutputStream(outStream, level))
                {
                    bZip2OutputStream.IsStreamOwner = false;
                    ZipHelper.Copy(inStream, bZip2OutputStream, true);
                }
            }
            finally
            {
                // This overload always closes inStream, whether or not compression succeeded.
                inStream.Close();
            }
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="inStream">输入流</param>
        /// <param name="outFile">输出物理文件流绝对路径</param>
        /// <param name="level">压缩级别</param>
        public static void Compress(Stream inStream, string outFile, int level)
        {
            if (inStream == null)
            {
                throw new Exception("流为空");
            }
            FileStream fileStream = null;
            try
            {
                // FileMode.Create replaces any existing file at outFile.
                fileStream = new FileStream(outFile, FileMode.Create, FileAccess.Write);
                using (BZip2OutputStream bZip2OutputStream = new BZip2OutputStream(fileStream, level))
                {
                    // The file is not owned by the BZip2 stream; the using block ends first and
                    // writes the trailing data, then the finally block closes the file.
                    bZip2OutputStream.IsStreamOwner = false;
                    ZipHelper.Copy(inStream, bZip2OutputStream, true);
                }
            }
            finally
            {
                if (inStream != null)
                {
                    inStream.Close();
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="srcFile">输入文件绝对路径</param>
        /// <param name="outStream">输出流</param>
        /// <param name="level">压缩级别</param>
        public static void Compress(string srcFile, Stream outStream, int level)
        {
            // A null, empty or missing source path throws before outStream is touched.
            if (string.IsNullOrEmpty(srcFile) || !File.Exists(srcFile))
            {
                throw new Exception("流为空");
            }
            if (outStream == null)
            {
                throw new Exception("流为空");
            }
            FileStream fileStream = null;
            try
            {
                // FileShare.ReadWrite lets the file be compressed while other handles have it open
                // for writing.
                fileStream = new FileStream(srcFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using (BZip2OutputStream bZip2OutputStream = new BZip2OutputStream(outStream, level))
                {
                    bZip2OutputStream.IsStreamOwner = false;
                    // The file was just opened, so the requested rewind finds Position already at
                    // 0.
                    ZipHelper.Copy(fileStream, bZip2OutputStream, true);
                }
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="srcFile">输入文件绝对路径</param>
        /// <param name="outFile">输出文件绝对路径</param>
        public static void CompressFile(string srcFile, string outFile)
        {
            try
            {
                // When srcFile does not exist the method returns quietly without creating outFile.
                if (File.Exists(srcFile))
                {
                    // Any existing output is deleted first, so a failed run does not leave the old
                    // archive in place.
                    if (File.Exists(outFile))
                    {
                        File.Delete(outFile);
                    }
                    FileInfo fileInfo = new FileInfo(srcFile);
                    using (ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(outFile)))
                    {
                        zipOutputStream.SetLevel(9);
                        byte[] array = new byte[4096];
                        // Only the file name is stored as the entry name, with no folder part, and
                        // the entry is stamped with the current time.
                        ZipEntry zipEntry = new ZipEntry(fileInfo.Name);
                        zipEntry.DateTime = DateTime.Now;
                        zipOutputStream.PutNextEntry(zipEntry);
                        using (FileStream fileStream = File.OpenRead(srcFile))
                        {
                            bool flag;
                            do
                            {
                                int num = fileStream.Read(array, 0, array.Length);
                                flag = (num > 0);
                                if (flag)
                                {
                                    zipOutputStream.Write(array, 0, num);
                                }
                            }
                            while (flag);
                        }
                        zipOutputStream.Finish();
                        zipOutputStream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 压缩字符串运算
        /// </summary>
        /// <param name="stringToCompress">压缩前字符串</param>
        /// <returns>压缩后的字符串</returns>
        public static string Compress(string stringToCompress)
        {
            // The output is the Base64 text of the BZip2-compressed UTF-16 bytes; DeCompress
            // expects exactly this form.
            byte[] array = ZipHelper.CompressToBytes(stringToCompress);
            return Convert.ToBase64String(array);
        }
        /// <summary>
        /// 压缩字符串运算
        /// </summary>
        /// <param name="stringToCompress">压缩前字符串</param>
        /// <returns>压缩后的byte[]</returns>
        public static byte[] CompressToBytes(string stringToCompress)
        {
            // Encoding.Unicode is UTF-16 little-endian, two bytes per basic character; e.g. "ab"
            // becomes 4 bytes before compression. A null string makes GetBytes throw.
            byte[] bytes = Encoding.Unicode.GetBytes(stringToCompress);
            return ZipHelper.CompressBytes(bytes);
        }
        /// <summary>
        /// 解压缩字符串
        /// </summary>
        /// <param name="stringToDecompress">解压缩前字符串</param>
        /// <returns>解压缩后字符串</returns>
        public static string DeCompress(string stringToDecompress)
        {
            string result = "";
            if (stringToDecompress == null)
            {
                throw new ArgumentNullException("stringToDecompress", "stringToDecompress不能为null");
            }
            byte[] array;
            try
            {
                // Surrounding whitespace is trimmed before decoding; text that is not valid Base64
                // throws a FormatException, which is rethrown.
                array = Convert.FromBase64String(stringToDecompress.Trim());
                // Decoding must use the same UTF-16 encoding CompressToBytes used, or the text
                // comes back garbled.
                result = Encoding.Unicode.GetString(ZipHelper.DeCompressBytes(array));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// 解压缩文件
        /// </summary>
        /// <param name="compressedByte">解压缩前byte[]</param>
        /// <param name="bufferLength">缓存大小 一次解压多少</param>
        /// <returns>解压缩后byte[]</returns>
        public static byte[] DeCompressBytes(byte[] compressedByte, int bufferLength)
        {
            byte[] array = null;
            int num = 0;
            byte[] buffer = new byte[4096];
            Stream stream = new BZip2InputStream(new MemoryStream(compressedByte));
            // The result is always exactly bufferLength bytes, so bufferLength must be at least
            // the decompressed size or BlockCopy throws; e.g. 10 decompressed bytes with
            // bufferLength 16 leave 6 trailing zero bytes.
            array = new byte[bufferLength];
            try
            {
                int num2;
                bool flag;
                do
                {
                    num2 = stream.Read(buffer, 0, buffer.Length);
                    // Each chunk lands at offset num; the last pass copies 0 bytes and then flag
                    // ends the loop.
                    Buffer.BlockCopy(buffer, 0, array, num, num2);
                    num += num2;
                    flag = (num2 > 0);
                }
                while (flag);
                stream.Close();
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return array;
        }
        /// <summary>
        /// 解压缩文件
        /// </summary>
        /// <param name="compressedByte">解压缩前byte[]</param>
        /// <returns>解压缩后byte[]</returns>
        public static byte[] DeCompressBytes(byte[] compressedByte)
        {
            byte[] result = null;
            // A growable memory stream collects the output, so the decompressed size need not be
            // known in advance.
            MemoryStream memoryStream = new MemoryStream();
            byte[] buffer = new byte[4096];
            Stream stream = new BZip2InputStream(new MemoryStream(compressedByte));
            try
            {
                int num;
                bool flag;
                do
                {
                    num = stream.Read(buffer, 0, buffer.Length);
                    // Read returning 0 marks the end of the BZip2 data and stops the loop.
                    if (num <= 0)
                    {
                        stream.Close();
                        break;
                    }
                    memoryStream.Write(buffer, 0, num);
                    flag = (num > 0);
                }
                while (flag);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            // ToArray returns exactly the bytes written, with no padding.
            result = memoryStream.ToArray();
            return result;
        }
    }
}
