/*
 * Base for the owner-drawn rows of the reader menu. OnPaint fills a selection or hover highlight
 * below the subclass's TopPadding, draws a one-pixel separator along the bottom edge, then calls
 * PaintNodeContent for the subclass's own content. Mouse enter and leave toggle the hover flag and
 * repaint. A click only reports the node to its owning menu, while SetSelected changes how it
 * looks.
 */
using cz.ralnoria.telvator.pkcs11;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace cz.ralnoria.telvator.manager
{
	public abstract class ReaderMenuNode : Control
	{
		public readonly ReaderMenu Menu;
		protected bool selected;
		protected bool mouseHovering;
		protected StringFormat itemFmt;

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text { get { return base.Text; } set { base.Text = value; } }

		private Brush selectBrush = new SolidBrush(Color.FromArgb(192, 208, 255));
		private Brush hoverBrush = new SolidBrush(Color.FromArgb(240, 243, 255));
		private Pen linePen = new Pen(Color.FromArgb(240, 240, 240), 1f);

		protected ReaderMenuNode(ReaderMenu menu)
		{
			Menu = menu;

			itemFmt = new StringFormat();
			itemFmt.LineAlignment = StringAlignment.Center;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// fill highlight
			int x = 0;
			// The highlight starts below TopPadding, so a reader row with padding 15 leaves its
			// top 15 pixels unshaded as a gap above it.
			int y = TopPadding;
			int width = ClientRectangle.Width;
			int height = ClientRectangle.Height - TopPadding;

			// Selection wins over hover: a selected node under the mouse still shows the selection
			// colour.
			if (selected)
			{
				e.Graphics.FillRectangle(selectBrush, x, y, width, height);
			}
			else if (mouseHovering)
			{
				e.Graphics.FillRectangle(hoverBrush, x, y, width, height);
			}

			// draw line
			e.Graphics.DrawLine(linePen, 0, ClientRectangle.Height - 1, ClientRectangle.Width, ClientRectangle.Height - 1);

			PaintNodeContent(e);
		}

		protected abstract void PaintNodeContent(PaintEventArgs e);

		public abstract Slot Slot { get; set; }

		public abstract ReaderMenuItem MenuItemType { get; }

		protected abstract int TopPadding { get; }

		protected override void OnMouseEnter(EventArgs e)
		{
			mouseHovering = true;
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			mouseHovering = false;
			Invalidate();
		}

		protected override void OnClick(EventArgs e)
		{
			Menu.ReaderNodeSelected(this);
		}

		internal void SetSelected(bool selected)
		{
			if (selected)
			{
				// Focus is taken on every select call, even when already selected, so key handlers
				// such as the Ctrl+C copy in a reader row get the input.
				Focus();
			}

			// Repaints only on an actual change of state.
			if (this.selected != selected)
			{
				this.selected = selected;
				Invalidate();
			}
		}

		/// <summary>
		/// The brushes, pen and string format belong to this node and are released only on explicit
		/// disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				selectBrush.Dispose();
				hoverBrush.Dispose();
				linePen.Dispose();
				itemFmt.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
