namespace LandaTix.Code.Common
{
	/// <summary>
	/// The encoded video/audio that EncodeFinishedEventArgs reports when an encoding ends.
	/// </summary>
	public class EncodedVA
	{
	}
}
