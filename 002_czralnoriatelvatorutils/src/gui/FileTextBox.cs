/*
 * A path field that fills the width beside a 75-pixel browse button docked to the right. Filter,
 * FilterIndex and DefaultExt pass straight through to the dialog the subclass supplies, and Text
 * reads and writes the inner text box. The button label is FileOperation plus "...". It is set
 * whenever FileOperation changes and again on load.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.utils.gui {
    /// <summary>
    /// A path field with a browse button beside it; the button opens the file dialog given by the
    /// subclass and writes the chosen file name into Text.
    /// </summary>
    public class FileTextBox : UserControl {
        /// <summary>
        /// The same dialog instance serves every click, so filter settings stay between uses.
        /// </summary>
        private readonly FileDialog dialog;
        private readonly TextBox txt;
        private readonly Button btn;
        /// <summary>
        /// Operation the dialog does ("Open", "Save"); the browse button is labelled with it.
        /// </summary>
        protected string fileOp;

        protected FileTextBox(FileDialog dialog) {
            this.dialog = dialog;
            txt = new TextBox();
            btn = new Button();
            btn.Dock = DockStyle.Right;
            btn.Width = 75;
            btn.UseVisualStyleBackColor = true;
            btn.Click += new EventHandler(btn_Click);
            txt.Dock = DockStyle.Fill;
            // Text is delegated to txt, so typing is raised as this control's own TextChanged.
            txt.TextChanged += delegate(object sender, EventArgs e) { OnTextChanged(e); };
            Controls.Add(txt);
            Controls.Add(btn);
            Size = new System.Drawing.Size(300, 23);
        }

        public string FileOperation {
            get { return fileOp; }
            set {
                fileOp = value;
                btn.Text = fileOp + "...";
            }
        }
        public string Filter {
            get { return dialog.Filter; }
            set { dialog.Filter = value; }
        }
        public int FilterIndex {
            get { return dialog.FilterIndex; }
            set { dialog.FilterIndex = value; }
        }
        public string DefaultExt {
            get { return dialog.DefaultExt; }
            set { dialog.DefaultExt = value; }
        }
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text {
            get { return txt.Text; }
            set { txt.Text = value; }
        }
        protected override void OnLoad(EventArgs e) {
            // When FileOperation was never set, fileOp is null and the button reads just "...".
            btn.Text = fileOp + "...";
            base.OnLoad(e);
        }

        private void btn_Click(object sender, EventArgs e) {
            // The dialog opens at the typed path; on Cancel, Text keeps its old value.
            dialog.FileName = txt.Text;
            if (dialog.ShowDialog(this) == DialogResult.OK) {
                txt.Text = dialog.FileName;
            }
        }
    }
}
