// Stand-in for GeckoFX 1.9 (Skybound.Gecko) over the XULRunner renderer, which no registry
// serves: it loads file: and http: pages with WebClient, parses them with HtmlAgilityPack and
// paints the body's text, with only the members WebParazzo calls.
using System;
using System.Drawing;
using System.Net;
using System.Text;
using System.Windows.Forms;
using HtmlAgilityPack;

namespace Skybound.Gecko
{
	public static class Xpcom
	{
		/// <summary>
		/// The stand-in has no runtime to start, so the XULRunner folder is not read.
		/// </summary>
		public static void Initialize(string binDirectory)
		{
		}
	}

	public delegate void GeckoProgressEventHandler(object sender, GeckoProgressEventArgs e);

	public class GeckoProgressEventArgs : EventArgs
	{
		public int CurrentProgress { get; private set; }
		public int MaximumProgress { get; private set; }

		public GeckoProgressEventArgs(int currentProgress, int maximumProgress)
		{
			CurrentProgress = currentProgress;
			MaximumProgress = maximumProgress;
		}
	}

	public class GeckoWebBrowser : Control
	{
		// Raised by each Navigate and Stop, so a load queued before them finds itself stale.
		int navigation;

		public GeckoDocument Document { get; private set; }
		public event EventHandler DocumentCompleted;
		public event GeckoProgressEventHandler ProgressChanged;

		public GeckoWebBrowser()
		{
			BackColor = Color.White;
			Document = new GeckoDocument(this, new Uri("about:blank"), new HtmlAgilityPack.HtmlDocument());
		}

		/// <summary>
		/// Returns at once; the page is loaded later on the control's thread, as a browser's is.
		/// </summary>
		public void Navigate(string url)
		{
			int current = ++navigation;
			BeginInvoke(new MethodInvoker(delegate { Load(current, url); }));
		}

		public void Stop()
		{
			navigation++;
		}

		private void Load(int current, string url)
		{
			if (current != navigation)
			{
				return;
			}

			HtmlAgilityPack.HtmlDocument html = new HtmlAgilityPack.HtmlDocument();
			Uri address = new Uri("about:blank");
			try
			{
				using (WebClient client = new WebClient())
				{
					client.Encoding = Encoding.UTF8;
					html.LoadHtml(client.DownloadString(url));
				}
				address = new Uri(url);
			}
			catch (Exception)
			{
				// A page that can't be loaded leaves an empty page, as a browser shows nothing.
				html = new HtmlAgilityPack.HtmlDocument();
			}

			Document = new GeckoDocument(this, address, html);
			Invalidate();
			if (ProgressChanged != null)
			{
				ProgressChanged(this, new GeckoProgressEventArgs(1, 1));
			}
			if (DocumentCompleted != null)
			{
				DocumentCompleted(this, EventArgs.Empty);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			TextRenderer.DrawText(e.Graphics, Document.Body.TextContent, Font, Point.Empty, ForeColor);
		}
	}
}
