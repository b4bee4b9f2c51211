/*
 * Tests the GUI helpers: InfoTableSorter's orderings, InfoTable's keys, HintTextBox, WizardDialog,
 * the data-object backup file, and two dialogs that show error boxes. UtilsDialogTests gives the
 * application a fixed title. A WinForms timer then finds each error box by that title, closes it
 * and counts it while the dialog under test waits.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using cz.ralnoria.telvator.utils.card;
using cz.ralnoria.telvator.utils.gui;
using Xunit;

namespace cz.ralnoria.telvator.tests
{
    public class InfoTableSorterTests
    {
        /// <summary>
        /// Each row holds "row" in column 0 and the cell in column 1, the column the sorter
        /// compares; the column 1 values come back in sorted order.
        /// </summary>
        private static string[] Sorted(InfoTableSorterValueKind kind, params string[] cells)
        {
            ArrayList items = new ArrayList();
            foreach (string c in cells)
            {
                InfoTableItem item = new InfoTableItem("row");
                item.AddSubItem(c);
                items.Add(item);
            }
            items.Sort(new InfoTableSorter { SortColumn = 1, Order = SortOrder.Ascending, ValueKind = kind });
            return Array.ConvertAll(items.ToArray(), i => ((InfoTableItem)i)[1]);
        }

        [Fact]
        public void SortsEachValueKind()
        {
            // Text ignores case: "Beta" sorts between "alpha" and "gamma".
            Assert.Equal(new[] { "alpha", "Beta", "gamma" }, Sorted(InfoTableSorterValueKind.Text, "gamma", "alpha", "Beta"));
            // Int compares the leading numbers, so "9 B" comes first, where a string order would
            // put it last.
            Assert.Equal(new[] { "9 B", "120 B", "1000 B" }, Sorted(InfoTableSorterValueKind.Int, "120 B", "1000 B", "9 B"));
            Assert.Equal(new[] { "1024 bits", "2048 bits" }, Sorted(InfoTableSorterValueKind.NumberRightAlign, "2048 bits", "1024 bits"));
            // Dates are written in the current culture's short format, which the Date kind must
            // parse back.
            string early = new DateTime(2019, 12, 31).ToShortDateString(), late = new DateTime(2020, 2, 1).ToShortDateString();
            Assert.Equal(new[] { early, late }, Sorted(InfoTableSorterValueKind.Date, late, early));
        }
    }

    public class InfoTableKeyTests
    {
        /// <summary>
        /// Makes the protected OnKeyUp callable, so keys can be pressed without a window having
        /// focus.
        /// </summary>
        private class Table : InfoTable
        {
            public void Press(Keys keys) { OnKeyUp(new KeyEventArgs(keys)); }
        }

        [Fact]
        public void CtrlCCopiesTheRowAndAppsKeyOpensTheMenuOfTheSelectedItem()
        {
            using (Form form = new Form())
            using (ContextMenuStrip menu = new ContextMenuStrip())
            {
                // CopyWholeRow makes Ctrl+C copy the whole selected row rather than one cell.
                Table table = new Table { CopyWholeRow = true, CtxMenu = menu };
                table.Columns.AddRange(new[] { new InfoTableColumn("Name"), new InfoTableColumn("Value") });
                form.Controls.Add(table);
                table.AddPropAlways("Label", "My card");
                table.AddPropAlways("Serial", "1234");
                table.Items[1].Selected = true;

                table.Press(Keys.Control | Keys.C);
                // The cells of the row are joined by a space.
                Assert.Equal("Serial 1234", Clipboard.GetText());

                InfoTableItem prepared = null;
                // The callback receives the selected item; the value it puts in forMenu is what
                // GetObjectForMenu returns, and true lets the menu open.
                table.PrepareContextMenu = delegate(ContextMenuStrip m, InfoTableItem item, out object forMenu) { prepared = item; forMenu = item.Text; return true; };
                // The form is shown before Apps is pressed, since the menu is then checked to be
                // on screen.
                form.Show();
                table.Press(Keys.Apps);
                Assert.Same(table.Items[1], prepared);
                Assert.True(menu.Visible);
                Assert.Equal("Serial", table.GetObjectForMenu<string>());
                // The menu is closed before the form is disposed.
                menu.Close();
            }
        }
    }

    public class HintAndWizardTests
    {
        [Fact]
        public void ClearedPasswordBoxShowsItsHintUnmasked()
        {
            using (HintTextBox box = new HintTextBox { HintText = "PIN" })
            {
                box.PasswordChar = '*';
                // Masking stays while there is text.
                box.Text = "1234";
                Assert.Equal('*', box.PasswordChar);
                // Once cleared, the box still reports empty text but turns masking off, so its
                // hint is readable.
                box.Text = "";
                Assert.Equal("", box.Text);
                Assert.Equal('\0', box.PasswordChar);
            }
        }

        [Fact]
        public void WizardWithNoPagesIsCancelledOnClose()
        {
            using (WizardDialog dlg = new WizardDialog())
            {
                dlg.Show();
                dlg.Close();
                // Closing a wizard that was never finished gives Cancel.
                Assert.Equal(DialogResult.Cancel, dlg.DialogResult);
            }
        }
    }

    public class DataObjectBackupTests
    {
        [Fact]
        public void BackupIsReadBackAndWrongPasswordIsRefused()
        {
            string path = Path.GetTempFileName();
            try
            {
                // MaxSize and IsPublic are stored with the contents and read back from the file.
                new CardDataObjectEncryptor { AppId = "app", Label = "label", Contents = new byte[] { 1, 2, 3, 4, 5 }, MaxSize = 100, IsPublic = true }
                    .CreateBackupFile(path, "secret");
                CardDataObjectEncryptor read = CardDataObjectEncryptor.DecryptBackupFile(path, "secret");
                Assert.Equal("app", read.AppId);
                Assert.Equal("label", read.Label);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, read.Contents);
                Assert.Equal(100, read.MaxSize);
                Assert.True(read.IsPublic);
                // A wrong password is refused with its own exception type.
                Assert.Throws<DataObjectBackupInvalidPassword>(() => CardDataObjectEncryptor.DecryptBackupFile(path, "wrong"));
            }
            finally
            {
                // The temporary file is removed even when a check fails.
                File.Delete(path);
            }
        }
    }

    public class UtilsDialogTests
    {
        private const string Title = "UtilsGuiTests";

        static UtilsDialogTests()
        {
            // Set once before any test here, so every error box these dialogs show carries this
            // title.
            TelvaTorApplication.AppTitle = Title;
        }

        /// <summary>
        /// Closes the error boxes the code under test shows and counts them.
        /// </summary>
        private static System.Windows.Forms.Timer ErrorBoxCloser(int[] count)
        {
            // A WinForms timer ticks on the UI thread, so it also runs while a modal dialog or
            // message box is open.
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 };
            t.Tick += delegate
            {
                // At most one box is closed per tick.
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Text == Title)
                    {
                        count[0]++;
                        f.Close();
                        break;
                    }
                }
            };
            t.Start();
            return t;
        }

        [Fact]
        public void RestoreWizardFirstPageRefusesWrongPassword()
        {
            string path = Path.GetTempFileName();
            // The counters are one-element arrays, so the timer's delegate can change them.
            int[] errors = { 0 };
            bool stayed = false;
            new CardDataObjectEncryptor { AppId = "app", Label = "label", Contents = new byte[] { 7 }, IsPublic = true }.CreateBackupFile(path, "right");
            using (BackupRestoreDlg dlg = new BackupRestoreDlg())
            using (System.Windows.Forms.Timer closer = ErrorBoxCloser(errors))
            {
                dlg.FilePath = path;
                // Runs once the dialog is on screen: the wrong password leaves it open with
                // nothing decrypted, then the right one finishes it.
                dlg.Shown += delegate
                {
                    Control pass = dlg.Controls.Find("txtPass", true)[0];
                    Button finish = (Button)dlg.Controls.Find("finishButton", true)[0];
                    pass.Text = "wrong";
                    finish.PerformClick();
                    stayed = dlg.Visible && dlg.DecryptedData == null;
                    pass.Text = "right";
                    finish.PerformClick();
                };
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                Assert.True(stayed);
                // Exactly one error box appears, for the wrong password.
                Assert.Equal(1, errors[0]);
                Assert.Equal("label", dlg.DecryptedData.Label);
            }
            File.Delete(path);
        }

        [Fact]
        public void CardOperationReturnsOrShowsTheError()
        {
            InvalidOperationException thrown = new InvalidOperationException("card removed");
            // Start returns the exception the operation threw instead of throwing it.
            Assert.Same(thrown, CardOperationDlg.Start(null, "Working", delegate { throw thrown; }, null));

            int[] result = { 0 };
            // On success Start returns null, and its last argument is passed to the operation.
            Assert.Null(CardOperationDlg.Start(null, "Working", p => ((int[])p)[0] = 5, result));
            Assert.Equal(5, result[0]);

            int[] errors = { 0 };
            using (ErrorBoxCloser(errors))
            {
                // StartAndCheck shows the error in a box and returns false.
                Assert.False(CardOperationDlg.StartAndCheck(null, "Working", delegate { throw thrown; }, null));
            }
            Assert.Equal(1, errors[0]);
        }
    }
}
