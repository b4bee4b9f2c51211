using System.Drawing;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.manager.dialogs
{
	/// <summary>
	/// The frame that the manager's small dialogs share: OK and Cancel at the bottom right and a
	/// fixed border, centred on the owner.
	/// </summary>
	internal static class DialogLayout
	{
		/// <summary>
		/// Adds OK and Cancel after the form's other controls. Cancel closes the dialog; OK does so
		/// only where the dialog gives it DialogResult.OK.
		/// </summary>
		public static void Finish(Form form, string text, Size clientSize, Button bOK, Button bCancel)
		{
			AddButton(form, bOK, "bOK", "OK", clientSize.Width - 168, clientSize.Height - 35);
			AddButton(form, bCancel, "bCancel", "Cancel", clientSize.Width - 87, clientSize.Height - 35);
			bCancel.DialogResult = DialogResult.Cancel;
			form.AcceptButton = bOK;
			form.CancelButton = bCancel;
			form.AutoScaleMode = AutoScaleMode.Font;
			form.ClientSize = clientSize;
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MaximizeBox = false;
			form.MinimizeBox = false;
			form.Name = form.GetType().Name;
			form.ShowInTaskbar = false;
			form.StartPosition = FormStartPosition.CenterParent;
			form.Text = text;
		}

		private static void AddButton(Form form, Button b, string name, string text, int left, int top)
		{
			b.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			b.Location = new Point(left, top);
			b.Name = name;
			b.Size = new Size(75, 23);
			b.TabIndex = form.Controls.Count;
			b.Text = text;
			b.UseVisualStyleBackColor = true;
			form.Controls.Add(b);
		}
	}
}
