/*
 * Fetches HTTP resources and either returns their bytes or writes them to disk, through static
 * methods that each build their own HttpWebRequest and share no state beyond the user-agent
 * string. The disk-writing methods copy the response body in 512-byte chunks into a FileStream.
 * The two name-building image methods first write to a temporary name ending in .jpeg and rename
 * it once the Content-Type has chosen the final extension. Five of the six methods turn exceptions
 * raised inside their try blocks into a false or empty return, three of them also logging through
 * LogHelper; the byte-array overload rethrows.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace LandaTix.Code.Common
{
	public class DownLoadFile
	{
		/// <summary>
		/// Public and mutable; within this class only the byte-array DownloadFile overload sends
		/// it.
		/// </summary>
		public static string _UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/535.1 (KHTML, like Gecko) Chrome/14.0.835.202 Safari/535.1";
		/// <summary>
		/// Resumable download: appends to an existing file and asks the server only for the bytes
		/// after its current length. Returns true on a complete copy and false on any exception
		/// inside the try; errors opening the local file happen before the try and propagate.
		/// </summary>
		public static bool DownloadFile(string strFileName, string fileUrl)
		{
			bool flag = false;
			long num;
			FileStream fileStream;
			if (File.Exists(strFileName))
			{
				// OpenWrite starts at position 0, so seeking by the length from Current lands at
				// the end of the file, e.g. a 1000-byte file continues writing at offset 1000.
				fileStream = File.OpenWrite(strFileName);
				num = fileStream.Length;
				fileStream.Seek(num, SeekOrigin.Current);
			}
			else
			{
				fileStream = new FileStream(strFileName, FileMode.Create);
				num = 0L;
			}
			bool result;
			Stream responseStream = null;
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(fileUrl);
				if (num > 0L)
				{
					// Requests bytes from offset num to the end, matching the append position set
					// above.
					httpWebRequest.AddRange((int)num);
				}
				responseStream = httpWebRequest.GetResponse().GetResponseStream();
				byte[] array = new byte[512];
				int num2 = responseStream.Read(array, 0, 512);
				while (num2 > 0)
				{
					fileStream.Write(array, 0, num2);
					num2 = responseStream.Read(array, 0, 512);
				}
				fileStream.Close();
				responseStream.Close();
				flag = true;
			}
			catch (Exception)
			{
				fileStream.Close();
				if (responseStream != null)
				{
					responseStream.Close();
				}
				flag = false;
			}
			result = flag;
			return result;
		}
		/// <summary>
		/// Returns the whole body as an array sized from Content-Length, or null when that length
		/// is below 1, which includes the -1 reported for an unknown length.
		/// </summary>
		public static byte[] DownloadFile(string url)
		{
			HttpWebResponse httpWebResponse = null;
			Stream stream = null;
			byte[] result;
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				httpWebRequest.Method = "GET";
				httpWebRequest.KeepAlive = true;
				// Timeout is in milliseconds, so 10 seconds for the request.
				httpWebRequest.Timeout = 10000;
				httpWebRequest.ServicePoint.Expect100Continue = false;
				httpWebRequest.UserAgent = DownLoadFile._UserAgent;
				httpWebRequest.Accept = "text/html, application/xhtml+xml, */*";
				httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				stream = httpWebResponse.GetResponseStream();
				int num = (int)httpWebResponse.ContentLength;
				if (num < 1)
				{
					result = null;
					return result;
				}
				int num2 = 0;
				byte[] array = new byte[num];
				// Read may return fewer bytes than asked, so the offset advances and the remaining
				// count shrinks until it hits 0 or the stream ends (Read returns 0).
				while (num > 0)
				{
					int num3 = stream.Read(array, num2, num);
					if (num3 == 0)
					{
						break;
					}
					num -= num3;
					num2 += num3;
				}
				stream.Close();
				httpWebResponse.Close();
				result = array;
				return result;
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
				if (httpWebResponse != null)
				{
					httpWebResponse.Close();
				}
			}
		}
		/// <summary>
		/// Caches images under a name derived from the URL by Encryption.GetMD5 and returns the
		/// full saved path, or an empty string after an exception.
		/// </summary>
		public static string DownloadMPImage(string url, string savepath)
		{
			string result = string.Empty;
			FileStream fileStream = null;
			bool flag = !Directory.Exists(savepath);
			if (flag)
			{
				Directory.CreateDirectory(savepath);
			}
			string result2;
			try
			{
				string arg = Encryption.GetMD5(url);
				string text = string.Empty;
				// The URL suffix only guesses the extension for a cache hit: ".jpeg" maps to
				// ".jpg", ".png" stays, anything else leaves it empty.
				if (url.EndsWith(".jpeg"))
				{
					text = ".jpg";
				}
				else if (url.EndsWith(".png"))
				{
					text = ".png";
				}
				bool flag2 = File.Exists(Path.Combine(savepath, arg + text));
				if (flag2)
				{
					result2 = Path.Combine(savepath, arg + text);
					return result2;
				}
				// Body goes to a temporary key.jpeg file first, because the real extension is
				// known only after the response headers arrive.
				string text2 = Path.Combine(savepath, arg + ".jpeg");
				fileStream = new FileStream(text2, FileMode.Create);
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
				{
					string contentType = httpWebResponse.ContentType;
					// Missing or jpeg types give .jpg, png gives .png, and any other type falls
					// back to .png; e.g. "image/jpeg" on a URL ending ".jpeg" ends as key.jpg.
					if (string.IsNullOrEmpty(contentType))
					{
						text = ".jpg";
					}
					else if (contentType.IndexOf("image/png") > -1)
					{
						text = ".png";
					}
					else if (contentType.IndexOf("image/jpeg") > -1)
					{
						text = ".jpg";
					}
					else
					{
						text = ".png";
					}
					flag2 = File.Exists(Path.Combine(savepath, arg + text));
					if (flag2)
					{
						fileStream.Close();
						result2 = Path.Combine(savepath, arg + text);
						return result2;
					}
					Stream responseStream = httpWebResponse.GetResponseStream();
					byte[] array = new byte[512];
					int num = responseStream.Read(array, 0, array.Length);
					while (num > 0)
					{
						fileStream.Write(array, 0, num);
						num = responseStream.Read(array, 0, array.Length);
					}
					fileStream.Close();
					responseStream.Close();
					// The existence check above keeps Move from hitting an existing destination.
					File.Move(text2, Path.Combine(savepath, arg + text));
					result = Path.Combine(savepath, arg + text);
				}
			}
			catch
			{
				bool flag2 = fileStream != null;
				if (flag2)
				{
					fileStream.Close();
				}
			}
			result2 = result;
			return result2;
		}
		/// <summary>
		/// Like DownloadMPImage but named by the caller, with a missing Content-Type mapped to
		/// .png, and returning only the file name plus extension rather than a full path.
		/// </summary>
		public static string DownloadImage(string url, string savepath, string name)
		{
			string result = string.Empty;
			FileStream fileStream = null;
			bool flag = !Directory.Exists(savepath);
			if (flag)
			{
				Directory.CreateDirectory(savepath);
			}
			string result2;
			try
			{
				string text = Path.Combine(savepath, name + ".jpeg");
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
				{
					string contentType = httpWebResponse.ContentType;
					string text2;
					if (string.IsNullOrEmpty(contentType))
					{
						text2 = ".png";
					}
					else if (contentType.IndexOf("image/png") > -1)
					{
						text2 = ".png";
					}
					else if (contentType.IndexOf("image/jpeg") > -1)
					{
						text2 = ".jpg";
					}
					else
					{
						text2 = ".png";
					}
					// An existing file with the chosen extension is returned as is, before any
					// temporary file is created.
					bool flag4 = File.Exists(Path.Combine(savepath, name + text2));
					if (flag4)
					{
						result2 = name + text2;
						return result2;
					}
					fileStream = new FileStream(text, FileMode.Create);
					Stream responseStream = httpWebResponse.GetResponseStream();
					byte[] array = new byte[512];
					int num2 = responseStream.Read(array, 0, array.Length);
					while (num2 > 0)
					{
						fileStream.Write(array, 0, num2);
						num2 = responseStream.Read(array, 0, array.Length);
					}
					fileStream.Close();
					responseStream.Close();
					File.Move(text, Path.Combine(savepath, name + text2));
					result = name + text2;
				}
			}
			catch (Exception ex)
			{
				bool flag2 = fileStream != null;
				if (flag2)
				{
					fileStream.Close();
				}
				LogHelper.Log("下载图片失败，url：" + url + "，ex:" + ex.ToString());
			}
			result2 = result;
			return result2;
		}
		/// <summary>
		/// Sends the request before checking the disk, so an existing savefile still costs a
		/// request but returns true without its body being read.
		/// </summary>
		public static bool Download(string url, string savefile)
		{
			FileStream fileStream = null;
			bool result;
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
				{
					bool isAppend = File.Exists(savefile);
					if (isAppend)
					{
						result = true;
						return result;
					}
					fileStream = new FileStream(savefile, FileMode.Create);
					Stream responseStream = httpWebResponse.GetResponseStream();
					byte[] array = new byte[512];
					int num = responseStream.Read(array, 0, array.Length);
					while (num > 0)
					{
						fileStream.Write(array, 0, num);
						num = responseStream.Read(array, 0, array.Length);
					}
					fileStream.Close();
					responseStream.Close();
					result = true;
					return result;
				}
			}
			catch (Exception ex)
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
				LogHelper.Log("下载文件失败，url：" + url + "，ex:" + ex.ToString());
			}
			result = false;
			return result;
		}
		/// <summary>
		/// FileMode.Create truncates any existing file at path, so a failed download can leave it
		/// empty or partial while returning false.
		/// </summary>
		public static bool DownloadImage(string url, string path)
		{
			FileStream fileStream = null;
			bool result;
			try
			{
				fileStream = new FileStream(path, FileMode.Create);
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
				{
					Stream responseStream = httpWebResponse.GetResponseStream();
					byte[] array = new byte[512];
					int num = responseStream.Read(array, 0, array.Length);
					while (num > 0)
					{
						fileStream.Write(array, 0, num);
						num = responseStream.Read(array, 0, array.Length);
					}
					fileStream.Close();
					responseStream.Close();
				}
				result = true;
				return result;
			}
			catch (Exception ex)
			{
				bool flag = fileStream != null;
				if (flag)
				{
					fileStream.Close();
				}
				LogHelper.Log("下载图片失败，url：" + url + "，ex:" + ex.ToString());
			}
			result = false;
			return result;
		}
	}
}
