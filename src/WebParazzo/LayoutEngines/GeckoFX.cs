/*
 * Drives an embedded Gecko browser to either collect a page's links or screenshot a list of pages.
 * Each operation attaches a DocumentCompleted handler, navigates, and does its work when that
 * handler fires, reporting through the base class events. Screenshots form a chain: each
 * completion saves one image, advances the inherited index and navigates to the next URL until the
 * list runs out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Skybound.Gecko;

using WebParazzo.CustomEventArgs;

namespace WebParazzo.LayoutEngines
{
	class GeckoFX : LayoutEngineBase
	{
		GeckoWebBrowser geckoWB;

		public GeckoFX()
		{
			// Initializes the XPCOM runtime from a folder under the startup directory before the
			// browser control is created.
			string geckoFXPath = Path.Combine(Application.StartupPath, @"Layout Engines\GeckoFX\v1.9.0.0\");
			Xpcom.Initialize(Path.Combine(geckoFXPath, "xulrunner"));

			geckoWB = new GeckoWebBrowser();
			geckoWB.CreateControl();
		}

		#region Get Links Function
		public override void GetLinks(string url)
		{
			geckoWB.DocumentCompleted += new EventHandler(geckoWBGetLinks_DocumentCompleted);
			geckoWB.ProgressChanged += new GeckoProgressEventHandler(geckoWB_ProgressChanged);
			geckoWB.Navigate(url);
		}

		private void geckoWBGetLinks_DocumentCompleted(object sender, EventArgs e)
		{
			// Detached first so a later DocumentCompleted does not rerun link collection.
			geckoWB.DocumentCompleted -= new EventHandler(geckoWBGetLinks_DocumentCompleted);
			geckoWB.ProgressChanged -= new GeckoProgressEventHandler(geckoWB_ProgressChanged);
			Dictionary<string, string> links = new Dictionary<string, string>();
			UriBuilder ub = new UriBuilder(geckoWB.Document.Url);

			// Relative HREFs are resolved against the document URL; for a repeated URL only the
			// first link's text is kept.
			foreach (GeckoElement link in geckoWB.Document.Links)
			{
				//Calculate absolute URI
				Uri absoluteURI = new Uri(ub.Uri, link.GetAttribute("HREF"));

				if (!links.ContainsKey(absoluteURI.ToString()))
				{
					links.Add(absoluteURI.ToString(), link.TextContent);
				}
			}

			OnWebPageCompleted(new WebPageCompletedEventArgs(links));
		}
		#endregion

		#region Screenshot Function
		public override void Screenshot(string path, List<string> links, int height, int width)
		{
			// State lives in inherited fields because the work continues in the completion
			// handler; the list must hold at least one URL.
			savePath = path;
			webPageLinks = links;
			this.height = height;
			this.width = width;
			webPageLinksIndex = 0;

			geckoWB.DocumentCompleted += new EventHandler(geckoWBScreenshot_DocumentCompleted);
			geckoWB.Navigate(webPageLinks[webPageLinksIndex]);
		}

		private void geckoWBScreenshot_DocumentCompleted(object sender, EventArgs e)
		{
			geckoWB.DocumentCompleted -= new EventHandler(geckoWBScreenshot_DocumentCompleted);
			// Reported before capture with the zero-based index, so three links give 0/3, 1/3,
			// 2/3.
			OnWebPageProgress(new WebPageProgressEventArgs(webPageLinksIndex, webPageLinks.Count, "Capturing " + webPageLinks[webPageLinksIndex] + "...."));

			//"Disable" the scroll bars
			geckoWB.Document.Body.SetAttribute("style", "overflow:hidden");

			//Adjust browser height and width
			if (width == 0)
			{
				geckoWB.Width = geckoWB.Document.Body.ScrollWidth;
			}
			else
			{
				geckoWB.Width = width;
			}

			if (height == 0)
			{
				geckoWB.Height = geckoWB.Document.Body.ScrollHeight;
			}
			else
			{
				geckoWB.Height = height;
			}

			//Take screenshot
			Bitmap image = new Bitmap(geckoWB.Width, geckoWB.Height);
			geckoWB.DrawToBitmap(image, new Rectangle(geckoWB.Location.X, geckoWB.Location.Y, geckoWB.Width, geckoWB.Height));

			//Save Screenshot
			string fileName = Path.Combine(savePath, (webPageLinksIndex + 1) + ".png");
			image.Save(fileName, ImageFormat.Png);
			image.Dispose();
			
			//Increment index
			webPageLinksIndex++;

			//Navigate to the next webpage
			if (webPageLinksIndex < webPageLinks.Count)
			{
				// Re-attached just before navigating so the next page continues the chain.
				geckoWB.DocumentCompleted += new EventHandler(geckoWBScreenshot_DocumentCompleted);
				geckoWB.Navigate(webPageLinks[webPageLinksIndex]);
			}
			else
			{
				OnWebPageCompleted(new WebPageCompletedEventArgs());
			}
		}
		#endregion
		
		public override void Stop()
		{
			// Detaching both completion handlers halts whichever operation is running.
			geckoWB.DocumentCompleted -= new EventHandler(geckoWBGetLinks_DocumentCompleted);
			geckoWB.DocumentCompleted -= new EventHandler(geckoWBScreenshot_DocumentCompleted);
			geckoWB.ProgressChanged -= new GeckoProgressEventHandler(geckoWB_ProgressChanged);
			geckoWB.Stop();
		}
		
		public override void Unload()
		{
			geckoWB.Dispose();
		}

		private void geckoWB_ProgressChanged(object sender, GeckoProgressEventArgs e)
		{
			OnWebPageProgress(new WebPageProgressEventArgs(e.CurrentProgress, e.MaximumProgress, string.Empty));
		}
	}
}
