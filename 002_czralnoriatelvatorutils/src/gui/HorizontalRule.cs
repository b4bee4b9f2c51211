using System.Drawing;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.utils.gui {
    public enum RuleEdge {
        Top,
        Bottom
    }

    /// <summary>
    /// An etched line: a dark line with a light one under it, along the top or bottom edge.
    /// </summary>
    public class HorizontalRule : Control {
        private Color dark = SystemColors.ControlDark;
        private Color light = SystemColors.ControlLightLight;
        private RuleEdge edge = RuleEdge.Top;

        public HorizontalRule() {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
        public Color DarkColor {
            get { return dark; }
            set { dark = value; Invalidate(); }
        }
        public Color LightColor {
            get { return light; }
            set { light = value; Invalidate(); }
        }
        public RuleEdge Edge {
            get { return edge; }
            set { edge = value; Invalidate(); }
        }
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            int y = edge == RuleEdge.Top ? 0 : Height - 2;
            using (Pen darkPen = new Pen(dark), lightPen = new Pen(light)) {
                e.Graphics.DrawLine(darkPen, 0, y, Width, y);
                e.Graphics.DrawLine(lightPen, 0, y + 1, Width, y + 1);
            }
        }
    }
}
