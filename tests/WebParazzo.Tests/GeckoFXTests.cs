/*
 * Tests the GeckoFX engine as the window uses it. Each test gets a fresh temp folder and a fresh
 * engine, and pages are written there and addressed by file URI. The engine's events record the
 * last completion and every progress message. Each test pumps the message loop until completion or
 * a timeout, and Dispose unloads the engine and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WebParazzo.CustomEventArgs;
using WebParazzo.LayoutEngines;
using Xunit;

namespace WebParazzo.Tests
{
	/// <summary>
	/// Drives GeckoFX as the main window does, on pages written to a temp folder.
	/// </summary>
	public class GeckoFXTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		readonly LayoutEngineBase engine = new GeckoFX();
		readonly List<string> messages = new List<string>();
		/// <summary>
		/// Null until WebPageCompleted fires; WaitForCompletion polls it.
		/// </summary>
		WebPageCompletedEventArgs completed;

		public GeckoFXTests()
		{
			Directory.CreateDirectory(folder);
			engine.WebPageCompleted += (sender, e) => completed = e;
			engine.WebPageProgress += (sender, e) => messages.Add(e.Message);
		}

		public void Dispose()
		{
			engine.Unload();
			Directory.Delete(folder, true);
		}

		private string Page(string name, string html)
		{
			File.WriteAllText(Path.Combine(folder, name), html);
			return new Uri(Path.Combine(folder, name)).ToString();
		}

		/// <summary>
		/// Pumps the message loop so work the engine queues on this thread can run. On timeout it
		/// returns with completed still null.
		/// </summary>
		private void WaitForCompletion(int seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (completed == null && DateTime.Now < end)
			{
				Application.DoEvents();
			}
		}

		private Size ImageSize(string name)
		{
			using (Bitmap image = new Bitmap(Path.Combine(folder, name)))
			{
				return image.Size;
			}
		}

		[Fact]
		public void GetLinksListsEachAddressOnceAbsoluteWithItsFirstText()
		{
			// Two anchors share b.html, so only its first text should survive; the relative href
			// resolves against the page's file URI, and the entities are decoded.
			engine.GetLinks(Page("index.html", "<body><a href=\"b.html\">First</a> <a href=\"b.html\">Again</a> "
				+ "<a href=\"http://example.com/c?x=1&amp;y=2\">Out &amp; about</a></body>"));
			WaitForCompletion(10);

			Assert.Equal(new Dictionary<string, string> {
				{ new Uri(Path.Combine(folder, "b.html")).ToString(), "First" },
				{ "http://example.com/c?x=1&y=2", "Out & about" } }, completed.Links);
		}

		[Fact]
		public void ScreenshotSavesANumberedImageForEachPageAtTheGivenOrThePageSize()
		{
			List<string> pages = new List<string> {
				Page("one.html", "<body>One</body>"),
				Page("two.html", "<body>" + string.Join("\n", Enumerable.Repeat("A longer line of text", 20)) + "</body>") };
			engine.Screenshot(folder, pages, 120, 200);
			WaitForCompletion(10);

			Assert.Null(completed.Links);
			// Exactly one progress message is expected per page, in list order.
			Assert.Equal(pages.Select(page => "Capturing " + page + "...."), messages);
			Assert.Equal(new Size(200, 120), ImageSize("1.png"));
			Assert.Equal(new Size(200, 120), ImageSize("2.png"));

			// Reset so that the next wait waits for the second run instead of returning at once.
			completed = null;
			// Zero in both directions asks for the page's own size, so the longer page must give
			// the larger image; the files 1.png and 2.png are overwritten.
			engine.Screenshot(folder, pages, 0, 0);
			WaitForCompletion(10);

			Size small = ImageSize("1.png"), large = ImageSize("2.png");
			Assert.True(small.Width < large.Width && small.Height < large.Height, small + " " + large);
		}

		[Fact]
		public void StopDuringGetLinksRaisesNoCompletion()
		{
			engine.GetLinks(Page("index.html", "<a href=\"b.html\">b</a>"));
			// Stop comes before the message loop runs, so the queued load should never complete.
			engine.Stop();
			WaitForCompletion(2);

			Assert.Null(completed);
		}
	}
}
