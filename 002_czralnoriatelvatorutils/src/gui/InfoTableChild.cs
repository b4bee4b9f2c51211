/*
 * Base for the table's child controls. Each one finds its owning InfoTable, hands focus to it on
 * mouse down, and can defer repaints between BeginUpdate and EndUpdate, repainting once at the end
 * if anything was invalidated in between.
 */
using System;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.utils.gui {
    abstract class InfoTableChild : Control {
        protected InfoTable owner;
        private void FindOwnerTable() {
            // The table may be the direct parent or the grandparent, as when a part sits inside
            // the table's inner panel.
            owner = Parent as InfoTable;
            if (owner == null && Parent != null) {
                owner = Parent.Parent as InfoTable;
            }
        }
        protected InfoTableChild() {
            // Usually finds nothing, since no parent is set yet; OnParentChanged repeats the
            // search.
            FindOwnerTable();
            IsUpdating = false;
            invalidatedWhileUpdating = false;
            this.TabStop = false;
            // Children never take focus themselves, so keyboard input goes to the owning table.
            SetStyle(ControlStyles.Selectable, false);
        }
        protected override void OnParentChanged(EventArgs e) {
            base.OnParentChanged(e);
            FindOwnerTable();
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            if (owner != null && !owner.IsTableFocused) {
                owner.Focus();                                               
            }            
            base.OnMouseDown(e);
        }



        private bool invalidatedWhileUpdating;
        protected bool IsUpdating { get; private set; }
        internal void InvalidateIfNotUpdating() {
            if (! IsUpdating) {
                this.Invalidate();
            } else {
                invalidatedWhileUpdating = true;
            }
        }

        internal void InvalidateAndRedrawIfNotUpdating() {
            if (!IsUpdating) {
                this.Invalidate();
                this.Update();
            } else {
                invalidatedWhileUpdating = true;
            }
        }

        /// <summary>
        /// A plain flag, not a counter: one EndUpdate ends the update however many BeginUpdate
        /// calls came before it.
        /// </summary>
        internal void BeginUpdate() {
            IsUpdating = true;
        }
        internal void EndUpdate() {
            IsUpdating = false;
            if (invalidatedWhileUpdating) {
                this.Invalidate();
                invalidatedWhileUpdating = false;
            }
        }

    }
}
