/*
 * A child row under a reader row for one function area. It has no icon and no top padding, and it
 * forwards Slot to its parent row, so reading or setting Slot on a sub-node acts on the reader.
 */
using cz.ralnoria.telvator.pkcs11;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace cz.ralnoria.telvator.manager
{
	internal class ReaderSubNode : ReaderMenuNode
	{
		private ReaderMenuItem itemType;
		private ReaderNode parentNode;

		public ReaderSubNode(ReaderNode parentNode, string text, ReaderMenuItem itemType) : base(parentNode.Menu)
		{
			Text = text;
			this.parentNode = parentNode;
			this.itemType = itemType;

			// Only the four single item flags are accepted; GENERAL, a combined mask or zero
			// throw. The row is narrower than the menu by the sub-node offset.
			switch (itemType)
			{
				case ReaderMenuItem.PKI:
				case ReaderMenuItem.DATA:
				case ReaderMenuItem.MEMORY:
				case ReaderMenuItem.PINPUK:
					Width = parentNode.Menu.ClientRectangle.Width - ReaderMenu.SubNodeOffsetX;
					Height = ReaderMenu.ReaderSubNodeHeight;
					break;
				default:
					throw new ArgumentException("itemType");
			}
		}

		protected override void PaintNodeContent(PaintEventArgs e)
		{
			Rectangle textRect = ClientRectangle;
			// Text is inset 20 pixels from the row's left edge.
			int iconMargin = 20;
			textRect.Y += TopPadding;
			textRect.X += iconMargin;
			textRect.Width -= iconMargin;
			textRect.Height -= TopPadding;

			e.Graphics.DrawString(Text, Menu.Font, Brushes.Black, textRect, itemFmt);
		}

		public override Slot Slot { get { return parentNode.Slot; } set { parentNode.Slot = value; } }

		public override ReaderMenuItem MenuItemType { get { return itemType; } }

		protected override int TopPadding
		{
			get { return 0; }
		}
	}
}
