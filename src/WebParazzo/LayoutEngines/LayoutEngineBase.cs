/*
 * Defines the contract every layout engine implements: link collection, batch screenshots,
 * stopping and unloading, with results and progress reported through two events. The protected
 * fields hold the screenshot batch state between navigations.
 */
using System.Collections.Generic;

using WebParazzo.CustomEventArgs;

namespace WebParazzo.LayoutEngines
{
	abstract class LayoutEngineBase
	{
		public delegate void WebPageCompletedEventHandler(object sender, WebPageCompletedEventArgs e);
		public event WebPageCompletedEventHandler WebPageCompleted;
		protected virtual void OnWebPageCompleted(WebPageCompletedEventArgs e)
		{
			WebPageCompleted(this, e);
		}

		public delegate void WebPageProgressEventHandler(object sender, WebPageProgressEventArgs e);
		public event WebPageProgressEventHandler WebPageProgress;
		protected virtual void OnWebPageProgress(WebPageProgressEventArgs e)
		{
			WebPageProgress(this, e);
		}

		/// <summary>
		/// webPageLinksIndex points into webPageLinks at the page being captured; GeckoFX resets it
		/// to 0 when a batch starts.
		/// </summary>
		protected List<string> webPageLinks = new List<string>();
		protected int webPageLinksIndex;
		protected string savePath;
		protected int height;
		protected int width;

		public abstract void GetLinks(string url);
		public abstract void Screenshot(string path, List<string> links, int height, int width);
		public abstract void Stop();
		public abstract void Unload();
	}
}
