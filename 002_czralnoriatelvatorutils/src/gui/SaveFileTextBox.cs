/*
 * A file text box built on a save-file dialog, with its operation named Save.
 */
using System.Windows.Forms;

namespace cz.ralnoria.telvator.utils.gui
{
    public class SaveFileTextBox : FileTextBox
    {
        public SaveFileTextBox() : base(new SaveFileDialog())
        {
            fileOp = "Save";
        }
    }
}
