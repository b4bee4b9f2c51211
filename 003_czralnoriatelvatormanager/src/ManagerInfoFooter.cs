/*
 * Paints a footer panel by filling it with the background colour, then drawing a logo at the top
 * left and two one-pixel lines in two shades of green at y 25 and 26. A picture is drawn 100
 * pixels from the right edge. ResizeRedraw repaints the whole control on resize, so the line
 * lengths and the picture's position follow the width.
 */
using System.Windows.Forms;
using System.Drawing;

namespace cz.ralnoria.telvator.manager
{
    class ManagerInfoFooter : UserControl
    {
        private Pen upperLinePen = new Pen(Color.FromArgb(166, 219, 189));
        private Pen lowerLinePen = new Pen(Color.FromArgb(64, 177, 113));

        public ManagerInfoFooter()
            : base()
        {
            this.SetStyle(ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Brush b = new SolidBrush(BackColor);

            e.Graphics.FillRectangle(b, 0, 0, this.Width, this.Height);
            b.Dispose();

            // Each read of a resource image gives a new bitmap, disposed once drawn.
            using (Image logo = Properties.Resources.ralnoria_logo)
                e.Graphics.DrawImage(logo, 10, 5);

            e.Graphics.DrawLine(upperLinePen, 7, 25, Width, 25);
            e.Graphics.DrawLine(lowerLinePen, 7, 26, Width, 26);

            using (Image picture = Properties.Resources.telvator_obrazek)
                e.Graphics.DrawImage(picture, this.Width - 100, 45);
        }
    }
}
