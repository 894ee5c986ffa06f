/*
 * Seven shared static strings, one per audio format and bitrate; none is readonly, so any code may
 * reassign them.
 */
namespace LandaTix.Code.Common
{
	public class QuickAudioEncodingCommands
	{
		public static string MP3128Kbps = "";

		public static string MP396Kbps = "";

		public static string MP364Kbps = "";

		public static string MP332Kbps = "";

		public static string WAV = "";

		public static string AMR = "";

		public static string MP4 = "";
	}
}
