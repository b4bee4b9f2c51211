/*
 * A menu row for one reader slot, owning four hidden child rows (PKI, data, memory, PIN/PUK) that
 * ShowSubnodes reveals by flag mask. Painting draws a state icon taken from the menu, cached until
 * the state changes, and then the slot name beside it. Setting State or Slot repaints the row, and
 * Ctrl+C copies its text.
 */
using cz.ralnoria.telvator.pkcs11;
using System.Windows.Forms;
using System.Drawing;

namespace cz.ralnoria.telvator.manager
{
	internal class ReaderNode : ReaderMenuNode
	{
		private ReaderNodeState state;
		private ReaderNodeState _state_cached;
		private Image _icon_cached;
		public readonly ReaderSubNode[] SubNodes;
		private Slot slot;

		public ReaderNode(ReaderMenu menu, Slot slot) : base(menu)
		{
			this.slot = slot;

			Text = slot.Name;
			state = ReaderNodeState.NO_CARD;
			_state_cached = state;

			ReaderSubNode itemPki = new ReaderSubNode(this, Properties.Resources.menuRdrPki, ReaderMenuItem.PKI);
			ReaderSubNode itemData = new ReaderSubNode(this, Properties.Resources.menuRdrData, ReaderMenuItem.DATA);
			ReaderSubNode itemMemory = new ReaderSubNode(this, Properties.Resources.menuRdrMemory, ReaderMenuItem.MEMORY);
			ReaderSubNode itemPinPuk = new ReaderSubNode(this, Properties.Resources.menuRdrPinPuk, ReaderMenuItem.PINPUK);
			// All four sub-nodes start hidden (loop below) until a mask is given to ShowSubnodes.
			SubNodes = new ReaderSubNode[] { itemPki, itemData, itemMemory, itemPinPuk };

			foreach (ReaderSubNode n in SubNodes)
			{
				n.Visible = false;
			}

			Width = menu.ClientRectangle.Width;
			Height = ReaderMenu.ReaderNodeHeight;
		}

		protected override void PaintNodeContent(PaintEventArgs e)
		{
			Image icon;

			// The icon is fetched again when none is cached or when the state differs from the one
			// the cache was built for; a null icon is fetched on every paint.
			if (_icon_cached != null && _state_cached == state)
			{
				icon = _icon_cached;
			}
			else
			{
				_icon_cached = Menu.GetReaderStateImage(state);
				icon = _icon_cached;
				_state_cached = state;
			}

			if (icon != null)
			{
				e.Graphics.DrawImage(icon, 0, TopPadding + 3);
			}

			Rectangle textRect = ClientRectangle;
			// Text starts 45 pixels in, leaving room for the icon drawn at x 0.
			int iconMargin = 45;
			textRect.Y += TopPadding;
			textRect.X += iconMargin;
			textRect.Width -= iconMargin;
			textRect.Height -= TopPadding;

			e.Graphics.DrawString(Text, Menu.Font, Brushes.Black, textRect, itemFmt);
		}

		public override Slot Slot { get { return slot; } set { slot = value; Text = slot.Name; Refresh(); } }

		public override ReaderMenuItem MenuItemType { get { return ReaderMenuItem.GENERAL; } }

		public void ShowSubnodes(ReaderMenuItem items)
		{
			foreach (ReaderSubNode n in SubNodes)
			{
				// A sub-node shows only when its flag is in the mask; for example PKI|PINPUK (2|16
				// = 18) shows the first and last sub-nodes and hides data and memory.
				n.Visible = (items & n.MenuItemType) == n.MenuItemType;
			}

			// Visibility changed, so the menu is asked to lay its rows out again.
			Menu.ArrangeNodes();
		}

		public void HideNodes()
		{
			foreach (ReaderSubNode n in SubNodes)
			{
				n.Visible = false;
			}

			Menu.ArrangeNodes();
		}

		protected override int TopPadding
		{
			get { return 15; }
		}

		public ReaderNodeState State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
				Invalidate();
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			// Only plain Ctrl+C is handled; Ctrl+Shift+C or Ctrl+Alt+C pass through untouched.
			if (!e.Alt && !e.Shift && e.Control)
			{
				if (e.KeyCode == Keys.C)
				{
					e.Handled = true;
					Clipboard.SetText(Text);
				}
			}

			base.OnKeyUp(e);
		}
	}
}
