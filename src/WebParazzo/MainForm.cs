/*
 * Builds the window and routes user actions through one engine object. Choosing an entry creates a
 * GeckoFX or Trident engine, unloads the previous one and subscribes to its two events. Get Links
 * asks the engine for the page's links, and a completion carrying links refills the list.
 * Screenshot sends the checked addresses, the folder and the size to the engine, and a completion
 * with null Links ends that run. Progress events drive the bar and status line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using WebParazzo.CustomEventArgs;
using WebParazzo.LayoutEngines;

namespace WebParazzo
{
	/// <summary>
	/// The one window: picks the layout engine, lists a page's links and captures the checked ones.
	/// </summary>
	class MainForm : Form
	{
		/// <summary>
		/// Set only in engineList_SelectedIndexChanged; the constructor's last line makes it
		/// non-null before any button or the closing code can use it.
		/// </summary>
		LayoutEngineBase engine;

		ComboBox engineList = new ComboBox();
		TextBox addressBox = new TextBox();
		TextBox folderBox = new TextBox();
		NumericUpDown heightBox = new NumericUpDown();
		NumericUpDown widthBox = new NumericUpDown();
		ListView linkList = new ListView();
		ProgressBar progressBar = new ProgressBar();
		Label statusLabel = new Label();

		public MainForm()
		{
			Text = "WebParazzo";
			Width = 800;
			Height = 600;

			engineList.DropDownStyle = ComboBoxStyle.DropDownList;
			engineList.Items.AddRange(new object[] { "GeckoFX", "Trident" });
			engineList.SelectedIndexChanged += new EventHandler(engineList_SelectedIndexChanged);
			addressBox.Width = 300;
			folderBox.Width = 300;
			folderBox.Text = Directory.GetCurrentDirectory();
			// 0 means the page's full size in that direction.
			heightBox.Maximum = widthBox.Maximum = 10000;

			FlowLayoutPanel toolbar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
			toolbar.Controls.AddRange(new Control[] {
				engineList, addressBox, NewButton("Get Links", getLinksButton_Click),
				folderBox, new Label { Text = "Height", AutoSize = true }, heightBox,
				new Label { Text = "Width", AutoSize = true }, widthBox,
				NewButton("Screenshot", screenshotButton_Click), NewButton("Stop", stopButton_Click) });

			linkList.Dock = DockStyle.Fill;
			linkList.View = View.Details;
			linkList.CheckBoxes = true;
			linkList.Columns.Add("Address", 400);
			linkList.Columns.Add("Text", 300);
			progressBar.Dock = DockStyle.Bottom;
			statusLabel.Dock = DockStyle.Bottom;

			// linkList comes first so that it docks last and fills whatever the toolbar and the
			// two bottom controls leave.
			Controls.AddRange(new Control[] { linkList, toolbar, progressBar, statusLabel });
			// This raises SelectedIndexChanged, which creates the first engine, so it must follow
			// the handler hookup above.
			engineList.SelectedIndex = 0;
		}

		private static Button NewButton(string text, EventHandler click)
		{
			Button button = new Button { Text = text, AutoSize = true };
			button.Click += click;
			return button;
		}

		private void engineList_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (engine != null)
			{
				engine.Unload();
			}

			// Index 0 is "GeckoFX" and 1 is "Trident", in the order of the Items added above.
			engine = engineList.SelectedIndex == 0 ? (LayoutEngineBase)new GeckoFX() : new Trident();
			// The engine raises both events without a null check, so both go on before any call.
			engine.WebPageCompleted += new LayoutEngineBase.WebPageCompletedEventHandler(engine_WebPageCompleted);
			engine.WebPageProgress += new LayoutEngineBase.WebPageProgressEventHandler(engine_WebPageProgress);
		}

		private void getLinksButton_Click(object sender, EventArgs e)
		{
			engine.GetLinks(addressBox.Text);
		}

		private void screenshotButton_Click(object sender, EventArgs e)
		{
			List<string> links = new List<string>();
			foreach (ListViewItem item in linkList.Items)
			{
				if (item.Checked)
				{
					// Text is the first column, the address that engine_WebPageCompleted stored.
					links.Add(item.Text);
				}
			}

			// Screenshot expects at least one link.
			if (links.Count == 0)
			{
				statusLabel.Text = "Check at least one link to capture.";
				return;
			}

			progressBar.Value = 0;
			// Both boxes are capped at 10000, so the decimal-to-int casts cannot overflow.
			engine.Screenshot(folderBox.Text, links, (int)heightBox.Value, (int)widthBox.Value);
		}

		private void stopButton_Click(object sender, EventArgs e)
		{
			engine.Stop();
			statusLabel.Text = "Stopped.";
		}

		private void engine_WebPageCompleted(object sender, WebPageCompletedEventArgs e)
		{
			// Only a screenshot run completes without links, so this branch just finishes the bar
			// and reports the folder.
			if (e.Links == null)
			{
				progressBar.Value = progressBar.Maximum;
				statusLabel.Text = "Screenshots saved in " + folderBox.Text;
				return;
			}

			// Suspends repainting while the rows are added one by one.
			linkList.BeginUpdate();
			linkList.Items.Clear();
			foreach (KeyValuePair<string, string> link in e.Links)
			{
				// The key becomes the item's Text, which is the address that
				// screenshotButton_Click collects.
				linkList.Items.Add(new ListViewItem(new string[] { link.Key, link.Value }));
			}
			linkList.EndUpdate();
			statusLabel.Text = e.Links.Count + " links found.";
		}

		private void engine_WebPageProgress(object sender, WebPageProgressEventArgs e)
		{
			// ProgressBar throws when Value falls outside its range, so Maximum is kept at least 1
			// and Value is clamped. For example, current 7 with maximum 5 shows 5 of 5, and
			// maximum 0 becomes 1.
			progressBar.Maximum = Math.Max(1, e.MaximumProgress);
			progressBar.Value = Math.Min(Math.Max(0, e.CurrentProgress), progressBar.Maximum);
			// An empty message leaves the previous status in place.
			if (e.Message.Length > 0)
			{
				statusLabel.Text = e.Message;
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			engine.Unload();
			base.OnFormClosed(e);
		}
	}
}
