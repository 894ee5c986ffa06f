/*
 * Event data carrying one EncodedVA result through a plain get/set property.
 */
using System;

namespace LandaTix.Code.Common
{
	public class EncodeFinishedEventArgs : EventArgs
	{
		private EncodedVA _encodedVAInfo;

		public EncodedVA EncodedVAInfo
		{
			get { return _encodedVAInfo; }
			set { _encodedVAInfo = value; }
		}
	}
}
