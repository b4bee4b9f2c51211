/*
 * A file text box built on an open-file dialog, with its operation named Open.
 */
using System.Windows.Forms;

namespace cz.ralnoria.telvator.utils.gui
{
    public class OpenFileTextBox : FileTextBox
    {
        public OpenFileTextBox() : base(new OpenFileDialog())
        {
            fileOp = "Open";
        }
    }
}
