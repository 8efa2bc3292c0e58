using System;
using System.Collections.Generic;

namespace WebParazzo.CustomEventArgs
{
	/// <summary>
	/// Carries the links a page holds, address to text, when GetLinks finishes; Links is null
	/// when a screenshot run finishes.
	/// </summary>
	internal class WebPageCompletedEventArgs : EventArgs
	{
		public Dictionary<string, string> Links { get; private set; }

		public WebPageCompletedEventArgs()
		{
		}

		public WebPageCompletedEventArgs(Dictionary<string, string> links)
		{
			Links = links;
		}
	}
}
