/*
 * Paints and handles the mouse for a table's column header strip. It draws each column's caption,
 * separator and sort arrow, lets the user drag a column's right edge to change its width, and
 * passes header clicks back to the owner. The array resizeLines caches each column's right-edge x
 * as a running sum of widths. ColumnsUpdated rebuilds that array whole, MouseResizing rebuilds it
 * from the dragged column onward, and both hit tests read it. A drag starts on a left press near
 * an edge, follows OnMouseMove, and ends on mouse up, on another left press or on loss of focus.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.utils.gui
{
    internal class InfoTableHeader : InfoTableChild
    {
        #region Constants

        /// <summary>
        /// Gap in pixels between a column's left edge and its caption; a column no wider than this
        /// gets no caption at all.
        /// </summary>
        const int leftPadding = 5;
        /// <summary>
        /// A point counts as on an edge only when it lies strictly inside this distance, so for an
        /// edge at x=100 the hot zone is x=98..102.
        /// </summary>
        const int resizeBorderHalfWidhth = 3;

        #endregion

        #region Public properties

        /// <summary>
        /// Starts false in the constructor; while false, OnClick never passes header clicks to the
        /// owner.
        /// </summary>
        internal bool ClickableColumnHeaders
        {
            get;
            set;
        }

        #endregion

        #region Private member

        /// <summary>
        /// Cumulative right edges, e.g. widths 50 and 80 give {50, 130}; while the array is empty,
        /// both hit tests find nothing.
        /// </summary>
        private int[] resizeLines = new int[0];
        /// <summary>
        /// Index of the column whose right edge is being dragged, or null when no drag is in
        /// progress.
        /// </summary>
        private int? resizingHeader = null;
        private StringFormat strFormat;

        #endregion

        #region Constructor

        public InfoTableHeader()
            : base()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            ClickableColumnHeaders = false;
            strFormat = new StringFormat();
            strFormat.LineAlignment = StringAlignment.Center;
            strFormat.Alignment = StringAlignment.Near;
            // Captions stay on one line, centred vertically, and end in an ellipsis when the
            // column is too narrow for them.
            strFormat.FormatFlags |= StringFormatFlags.NoWrap;
            strFormat.Trimming = StringTrimming.EllipsisCharacter;
        }

        #endregion

        /// <summary>
        /// Rebuilds the edge cache from the owner's widths and makes the header one pixel wider
        /// than the total, so the separator at x=total stays inside; widths 50, 80 give edges
        /// {50,130} and Width 131.
        /// </summary>
        internal void ColumnsUpdated()
        {
            resizeLines = new int[owner.Columns.Count];
            int totalWidth = 0;
            for (int i = 0; i < owner.Columns.Count; i++)
            {
                InfoTableColumn col = owner.Columns[i];
                resizeLines[i] = totalWidth + col.Width;
                totalWidth += col.Width;
            }
            Width = totalWidth + 1;
            InvalidateIfNotUpdating();
        }

        private void DrawHeaderRectangle(Graphics g, int x, int y, int w, int h)
        {
            g.FillRectangle(SystemBrushes.ButtonFace, x, y, w, h);
            // The shadow line runs along row y=h, the bottom row of the filled area.
            g.DrawLine(SystemPens.ButtonShadow, x, h, w, h);
        }

        /// <summary>
        /// Draws three horizontal strokes of 5, 3 and 1 pixels near the top centre of the column,
        /// each shifted one pixel right. Ascending draws them at y=4,3,2, so the point is at the
        /// top; descending draws them at y=2,3,4, so the point is at the bottom.
        /// </summary>
        private void DrawSortingArrow(Graphics g, int columnX, int columnWidth, bool ascending)
        {
            Pen p = SystemPens.ButtonShadow;
            int x = columnX + (columnWidth / 2);
            int y = 2;
            x -= 2;
            if (ascending)
            {
                y += 2;
                for (int len = 5; len > 0; len -= 2)
                {
                    g.DrawLine(p, x, y, x + len, y);
                    x++;
                    y--;
                }
            }
            else
            {
                for (int len = 5; len > 0; len -= 2)
                {
                    g.DrawLine(p, x, y, x + len, y);
                    x++;
                    y++;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Nothing is painted, not even the background, while the owner is in a batch update;
            // the paint is remembered and done at EndUpdate.
            if (IsUpdating)
            {
                InvalidateIfNotUpdating();
                return;
            }

            // Width - 1 and Height - 1 keep the bottom line inside the client area; the background
            // is filled even when there is no owner.
            DrawHeaderRectangle(e.Graphics, 0, 0, Width - 1, Height - 1);
            if (owner == null)
                return;

            // currentColumn is the running left edge of column i, the same sums that resizeLines
            // holds.
            int currentColumn = 0;
            for (int i = 0; i < owner.Columns.Count; i++)
            {
                InfoTableColumn col = owner.Columns[i];
                if (owner.SortOrder != SortOrder.None && owner.SortColumn == i)
                {
                    DrawSortingArrow(e.Graphics, currentColumn, col.Width, owner.SortOrder == SortOrder.Ascending);
                }

                e.Graphics.DrawLine(SystemPens.ButtonShadow, currentColumn + col.Width, 0, currentColumn + col.Width, Height);
                if (col.Width > leftPadding)
                {
                    RectangleF rect = new RectangleF(currentColumn + leftPadding, 1, col.Width - leftPadding, Height - 1);
                    e.Graphics.DrawString(col.Text, owner.Font, SystemBrushes.ControlText, rect, strFormat);
                }
                currentColumn += col.Width;
            }
        }

        /// <summary>
        /// Returns the lowest index whose edge hot zone contains x, or -1 when x is on no edge.
        /// </summary>
        private int GetResizeLineUnderCursor(int x)
        {
            for (int i = 0; i < resizeLines.Length; i++)
            {
                if (x > resizeLines[i] - resizeBorderHalfWidhth && x < resizeLines[i] + resizeBorderHalfWidhth)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The new width is x minus the dragged column's left edge, never less than 5; e.g. left
        /// edge 50 and x=53 gives 3, which is raised to 5. A cursor left of the column gives 1 and
        /// is likewise raised to 5.
        /// </summary>
        private void MouseResizing(int x)
        {
            int current = resizingHeader.Value;
            int columnLeft = current == 0 ? 0 : resizeLines[current - 1];
            int resizedValue = x > columnLeft ? x - columnLeft : 1;
            if (resizedValue < 5)
                resizedValue = 5;

            owner.Columns[current].SetWidthNoUpdate(resizedValue);

            // Edges left of the dragged column do not change, so only edges from current onward
            // are recomputed from its left edge.
            int lastline = columnLeft;
            for (int i = current; i < owner.Columns.Count; i++)
            {
                resizeLines[i] = lastline + owner.Columns[i].Width;
                lastline += owner.Columns[i].Width;
            }
            // Same total-plus-one width rule as in ColumnsUpdated.
            if (resizeLines.Length > 0)
            {
                Width = resizeLines[resizeLines.Length - 1] + 1;
            }
            else
            {
                Width = 1;
            }
            InvalidateIfNotUpdating();
            // The owner is told only after the cached edges and this control's Width already match
            // the new width.
            owner.ColumnWidthChanged(current);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (resizingHeader.HasValue)
            {
                MouseResizing(e.X);
            }
            else
            {
                // With no drag in progress, a move only switches the cursor to the sizing arrow
                // over an edge and back to the default elsewhere.
                if (GetResizeLineUnderCursor(e.X) > -1)
                    Cursor = Cursors.SizeWE;
                else
                    if (Cursor != Cursors.Default)
                        Cursor = Cursors.Default;
            }
            base.OnMouseMove(e);
        }

        private void EndResizing()
        {
            resizingHeader = null;
            Cursor = Cursors.Default;
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Without this, a drag left active after losing focus would keep resizing on later
            // moves even with no button held.
            if (resizingHeader.HasValue) EndResizing();
            base.OnLostFocus(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button != MouseButtons.Left)
                return;

            // A left press during an active drag ends it instead of starting a new one.
            if (resizingHeader.HasValue)
            {
                EndResizing();
            }
            else
            {
                int line = GetResizeLineUnderCursor(e.X);
                if (line > -1)
                {
                    resizingHeader = line;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                if (resizingHeader.HasValue)
                    EndResizing();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Walks the edges left to right. A point inside an edge's hot zone is ignored, so grabbing
        /// an edge never counts as a column click. Otherwise the first edge right of the point
        /// gives the column: edges {50,130} and x=70 give column 1. Points right of the last edge
        /// report nothing.
        /// </summary>
        private void CheckColumnClick(Point p)
        {
            for (int i = 0; i < resizeLines.Length; i++)
            {
                if (p.X > resizeLines[i] - resizeBorderHalfWidhth && p.X < resizeLines[i] + resizeBorderHalfWidhth)
                {
                    return;
                }
                else if (p.X < resizeLines[i])
                {
                    owner.ColumnClick(i);
                    return;
                }
            }
        }

        protected override void OnClick(EventArgs e)
        {
            // Click carries no position, so the cursor's screen position is converted to client
            // coordinates.
            Point mousePos = this.PointToClient(Cursor.Position);
            // A click that arrives while a drag is still recorded is ignored.
            if (mousePos.X <= Width && mousePos.Y <= Height && !resizingHeader.HasValue && ClickableColumnHeaders)
                CheckColumnClick(mousePos);
            base.OnClick(e);
        }
    }
}
