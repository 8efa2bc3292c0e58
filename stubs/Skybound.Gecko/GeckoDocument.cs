// Stand-in for GeckoFX 1.9 (Skybound.Gecko) over the XULRunner renderer, which no registry
// serves: the document and elements of a page parsed with HtmlAgilityPack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using HtmlAgilityPack;

namespace Skybound.Gecko
{
	public class GeckoDocument
	{
		readonly Control browser;
		readonly HtmlAgilityPack.HtmlDocument html;

		internal GeckoDocument(Control browser, Uri url, HtmlAgilityPack.HtmlDocument html)
		{
			this.browser = browser;
			this.html = html;
			Url = url;
		}

		public Uri Url { get; private set; }

		/// <summary>
		/// The body element, or the whole document where the page has none.
		/// </summary>
		public GeckoElement Body
		{
			get { return new GeckoElement(browser, html.DocumentNode.SelectSingleNode("//body") ?? html.DocumentNode); }
		}

		/// <summary>
		/// The page's anchors that have an href, in document order.
		/// </summary>
		public IEnumerable<GeckoElement> Links
		{
			get
			{
				return html.DocumentNode.Descendants("a")
					.Where(a => a.Attributes["href"] != null)
					.Select(a => new GeckoElement(browser, a));
			}
		}
	}

	public class GeckoElement
	{
		readonly Control browser;
		readonly HtmlNode node;

		internal GeckoElement(Control browser, HtmlNode node)
		{
			this.browser = browser;
			this.node = node;
		}

		/// <summary>
		/// Finds the attribute whatever the case of its name; null where there is none.
		/// </summary>
		public string GetAttribute(string name)
		{
			HtmlAttribute attribute = node.Attributes[name.ToLowerInvariant()];
			return attribute == null ? null : attribute.DeEntitizeValue;
		}

		public void SetAttribute(string name, string value)
		{
			node.SetAttributeValue(name, value);
		}

		public string TextContent
		{
			get { return HtmlEntity.DeEntitize(node.InnerText); }
		}

		// The size the element's text takes in the browser's font, at least one pixel each way
		// so that an empty page can still be captured.
		public int ScrollWidth
		{
			get { return Math.Max(1, TextRenderer.MeasureText(TextContent, browser.Font).Width); }
		}

		public int ScrollHeight
		{
			get { return Math.Max(1, TextRenderer.MeasureText(TextContent, browser.Font).Height); }
		}
	}
}
