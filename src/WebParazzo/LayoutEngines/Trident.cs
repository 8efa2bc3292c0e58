/*
 * Drives one hidden WebBrowser control either to collect a page's links or to save PNG screenshots
 * of a list of URLs in turn. GetLinks and Screenshot each attach a DocumentCompleted handler and
 * then navigate. Each handler detaches itself when its page completes, so it runs once per
 * navigation. Screenshot keeps the save path, link list, size and current index in fields, and the
 * handler reads them on each page. Each completed page is saved, the index advances, and the next
 * URL is loaded until the list ends. Stop detaches every handler, and Unload disposes the control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WebParazzo.CustomEventArgs;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace WebParazzo.LayoutEngines
{
    class Trident : LayoutEngineBase
    {
        private WebBrowser tridentWB = new WebBrowser();

        public Trident()
        {
            // With scrollbars off, the bitmap drawn later holds only page content.
            tridentWB.ScrollBarsEnabled = false;
            // Script error dialogs are suppressed so that an unattended capture is not left
            // waiting on a prompt.
            tridentWB.ScriptErrorsSuppressed = true;
        }

        public override void GetLinks(string url)
        {
            tridentWB.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(tridentWBGetLinks_DocumentCompleted);
            tridentWB.ProgressChanged += new WebBrowserProgressChangedEventHandler(tridentWB_ProgressChanged);

            tridentWB.Navigate(url);
        }

        public override void Screenshot(string path, List<string> links, int height, int width)
        {
            savePath = path;
            webPageLinks = links;
            this.height = height;
            this.width = width;

            // Capture always starts with the first link, so an empty list makes this indexing
            // throw.
            webPageLinksIndex = 0;

            tridentWB.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(tridentWBScreenshot_DocumentCompleted);
            tridentWB.Navigate(webPageLinks[webPageLinksIndex]);
        }

        public override void Stop()
        {
            // A new delegate instance removes the attached one because delegates compare by target
            // and method, and removing a handler that is not attached does nothing.
            tridentWB.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(tridentWBGetLinks_DocumentCompleted);
            tridentWB.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(tridentWBScreenshot_DocumentCompleted);
            tridentWB.ProgressChanged -= new WebBrowserProgressChangedEventHandler(tridentWB_ProgressChanged);

            tridentWB.Stop();
        }

        public override void Unload()
        {
            tridentWB.Dispose();
        }

        private void tridentWBGetLinks_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Detaching first means a later navigation does not run link collection again.
            tridentWB.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(tridentWBGetLinks_DocumentCompleted);
            tridentWB.ProgressChanged -= new WebBrowserProgressChangedEventHandler(tridentWB_ProgressChanged);

            Dictionary<string, string> webPageLinksAndNames = new Dictionary<string, string>();

            foreach (HtmlElement link in tridentWB.Document.Links)
            {
                // Only the first anchor for a given HREF keeps its text, so two links to one URL
                // with texts "Home" and "Start" give a single entry, "Home".
                if (!webPageLinksAndNames.ContainsKey(link.GetAttribute("HREF")))
                {
                    webPageLinksAndNames.Add(link.GetAttribute("HREF"), link.InnerText);
                }
            }

            OnWebPageCompleted(new WebPageCompletedEventArgs(webPageLinksAndNames));
        }

        private void tridentWBScreenshot_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            tridentWB.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(tridentWBScreenshot_DocumentCompleted);

            // The index is reported before it is incremented, so the first page reports 0 of
            // Count.
            OnWebPageProgress(new WebPageProgressEventArgs(webPageLinksIndex, webPageLinks.Count, "Capturing " + webPageLinks[webPageLinksIndex] + "...."));

            // A size of zero means the body's full scroll size is used, so the whole page is
            // captured in that dimension.
            if (width == 0)
            {
                tridentWB.Width = tridentWB.Document.Body.ScrollRectangle.Width;
            }
            else
            {
                tridentWB.Width = width;
            }

            if (height == 0)
            {
                tridentWB.Height = tridentWB.Document.Body.ScrollRectangle.Height;
            }
            else
            {
                tridentWB.Height = height;
            }

            Bitmap image = new Bitmap(tridentWB.Width, tridentWB.Height);
            tridentWB.DrawToBitmap(image, new Rectangle(tridentWB.Location.X, tridentWB.Location.Y, tridentWB.Width, tridentWB.Height));

            // Files are numbered from one, so index 0 is saved as "1.png".
            string fileString = Path.Combine(savePath, ((webPageLinksIndex + 1).ToString() + ".png"));
            image.Save(fileString, ImageFormat.Png);
            image.Dispose();

            webPageLinksIndex++;

            // The handler reattaches itself only while links remain, and after the last page a
            // completion event is raised with no link data.
            if (webPageLinksIndex < webPageLinks.Count)
            {
                tridentWB.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(tridentWBScreenshot_DocumentCompleted);
                tridentWB.Navigate(webPageLinks[webPageLinksIndex]);
            }
            else
            {
                OnWebPageCompleted(new WebPageCompletedEventArgs());
            }

        }

        private void tridentWB_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {
            // The long progress values are cast to int for the event arguments.
            OnWebPageProgress(new WebPageProgressEventArgs((int)e.CurrentProgress, (int)e.MaximumProgress, ""));
        }
    }
}
