/*
 * A tab control that paints its tab strip in its own BackColor and ForeColor when visual styles
 * are not supported. With visual styles the system draws the tabs and the two colours are only
 * stored. Without them, the constructor switches to owner drawing. Each DrawItem then fills the
 * band above the tab, and after the last tab the rest of the strip, before drawing the caption. It
 * uses two brushes that are created and disposed for each item.
 */
using System.Windows.Forms;
using System.Drawing;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.utils.gui
{
    public class TabControlWithColor : TabControl
    {
        #region declarations

        /// <summary>
        /// The overrides only store and return these fields; they never reach the base control's
        /// colour properties.
        /// </summary>
        private Color backColor = SystemColors.Control;
        private Color foreColor = SystemColors.ControlText;
        private StringFormat strFormat;

        #endregion

        #region constructors

        public TabControlWithColor()
            : base()
        {
            strFormat = new StringFormat();
            // Captions are centred horizontally; their vertical place comes from the rectangle
            // built in PaintTabText.
            strFormat.Alignment = StringAlignment.Center;

            // The handler repeats this check before each draw.
            if (!System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsSupported)
            {
                this.DrawMode = TabDrawMode.OwnerDrawFixed;
                DrawItem += new DrawItemEventHandler(TabControlWithColor_DrawItem);
            }
        }

        #endregion

        #region properties

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public override Color BackColor
        {
            get
            {
                return backColor;
            }
            set
            {
                backColor = value;

            }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public override Color ForeColor
        {
            get
            {
                return foreColor;
            }
            set
            {
                foreColor = value;
            }
        }

        #endregion

        #region methods

        void PaintTabText(DrawItemEventArgs e, Brush foreBrush)
        {
            TabPage tabPage = this.TabPages[e.Index];

            Font tabFont;
            // The selected tab gets a new bold font that is disposed after drawing; other tabs use
            // e.Font, which belongs to the event and is left alone.
            if (e.Index == this.SelectedIndex)
            {
                tabFont = new Font(e.Font, FontStyle.Bold);
            }
            else
            {
                tabFont = e.Font;
            }

            Rectangle rectangle = e.Bounds;
            // The text box starts 3 pixels lower and is 3 pixels shorter, which lowers the caption
            // inside the tab.
            rectangle = new Rectangle(rectangle.X, rectangle.Y + 3, rectangle.Width, rectangle.Height - 3);

            e.Graphics.DrawString(tabPage.Text, tabFont, foreBrush,
                rectangle, strFormat);
            if (e.Index == this.SelectedIndex)
                tabFont.Dispose();
        }

        /// <summary>
        /// Fills a one-pixel column two pixels left of the tab, from its top to 2 pixels below its
        /// bottom: a tab at left 10 gets x=7, and the first tab gets x=6..7.
        /// </summary>
        void RedrawLineLeftToATab(DrawItemEventArgs e, Brush backBrush)
        {
            int ytop, ybottom, xleft, xright;
            xright = e.Bounds.Right; //e.Bounds are actual panel
            xleft = e.Bounds.Left;
            xright = xleft - 2;
            xleft = xright - 1;
            if (e.Index == 0)
                xleft--;
            ybottom = e.Bounds.Bottom + 2;
            ytop = e.Bounds.Top;
            e.Graphics.FillRectangle(backBrush, new Rectangle(xleft, ytop, xright - xleft, ybottom - ytop));
        }

        private void DrawItemNoVisualStyle(DrawItemEventArgs e, Brush backBrush, Brush foreBrush)
        {
            Rectangle r;
            if (e.Bounds.Top > 0) // horni pruh nad panelem
            {
                r = e.Bounds;
                // r keeps the tab's X and Width but covers the rows above it: its height becomes
                // the old top, then Y moves to 0.
                r.Height = r.Y;
                r.Y = 0;
                if (this.SelectedIndex != e.Index - 1)//pokud je panel nasledujici panel za oznacenym, neni tu treba nic zvetsovat
                {
                    r.X -= 4;
                    r.Width += 4;
                    if (e.Index == 0)
                        this.RedrawLineLeftToATab(e, backBrush);
                }
                e.Graphics.FillRectangle(backBrush, r);
            }

            if (e.Index == this.TabPages.Count - 1) //za poslednim panelem
            {
                r = this.GetTabRect(this.TabPages.Count - 1); //posledni tabpage
                // The filled area runs from the last tab's right edge to the control's width,
                // starting 5 pixels above the tab rectangle and reaching its bottom.
                RectangleF remainingRect = new RectangleF(r.X + r.Width, r.Y - 5, this.Width - (r.X + r.Width), r.Height + 5);
                e.Graphics.FillRectangle(backBrush, remainingRect);
            }

            PaintTabText(e, foreBrush);
            e.DrawFocusRectangle();
        }

        private void DrawItemNoVisualStyle(DrawItemEventArgs e)
        {
            // The brushes are made on each draw from the stored colours, so a new colour shows on
            // the next paint.
            Brush backBrush = new SolidBrush(backColor);
            Brush foreBrush = new SolidBrush(foreColor);
            DrawItemNoVisualStyle(e, backBrush, foreBrush);
            backBrush.Dispose();
            foreBrush.Dispose();
        }
        #endregion

        #region events
        private void TabControlWithColor_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (!System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsSupported)
            {
                DrawItemNoVisualStyle(e);
            }
        }
        #endregion
    }
}
