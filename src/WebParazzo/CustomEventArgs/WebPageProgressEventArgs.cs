/*
 * Carries a progress report from a layout engine: a current and maximum count plus a text message,
 * all fixed at construction.
 */
using System;

namespace WebParazzo.CustomEventArgs
{
	internal class WebPageProgressEventArgs : EventArgs
	{
		public int CurrentProgress { get; private set; }
		public int MaximumProgress { get; private set; }
		public string Message { get; private set; }

		public WebPageProgressEventArgs(int currentProgress, int maximumProgress, string message)
		{
			CurrentProgress = currentProgress;
			MaximumProgress = maximumProgress;
			Message = message;
		}
	}
}
