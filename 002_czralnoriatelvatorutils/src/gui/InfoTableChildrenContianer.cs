/*
 * Panel that holds the table's header and body. Whenever it moves or its window position changes,
 * it shifts the header by the opposite of its own Top, so the header stays at the visible top
 * while the panel scrolls vertically.
 */
using System.Windows.Forms;
using System;

namespace cz.ralnoria.telvator.utils.gui {
    class InfoTableChildrenContianer: Panel {
        private const int WM_WINDOWPOSCHANGED = 0x0047;
        private InfoTableHeader hdr;
        protected override void OnMove(EventArgs e) {
            hdr.Top = -this.Top;
            base.OnMove(e);
        }
        protected override void WndProc(ref Message m) {
            if (m.Msg == WM_WINDOWPOSCHANGED) {
                hdr.Top = -this.Top;
            }
            base.WndProc(ref m);
        }
        /// <summary>
        /// Remembers the header as it is added; OnMove and WndProc position it through this field.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e) {
            if (e.Control is InfoTableHeader) {
                hdr = e.Control as InfoTableHeader;
            }
            base.OnControlAdded(e);
        }
    }
}
