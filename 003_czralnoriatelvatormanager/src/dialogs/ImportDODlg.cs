using cz.ralnoria.telvator.manager.card;
using cz.ralnoria.telvator.manager.dialogs.wizardpages;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.manager.dialogs
{
	/// <summary>
	/// Wizard that imports a plain file as a data object: page 1 takes the file, page 2 the
	/// application id, label and access, checked against the free memory of the card.
	/// </summary>
	public class ImportDODlg : WizardDialog
	{
		/// <summary>
		/// Whether the card keeps a reserved size for data objects; only then ReservedSize is
		/// given, otherwise it stays -1.
		/// </summary>
		public bool CanSetFileSize;
		/// <summary>
		/// Free memory of the card; null skips the size check.
		/// </summary>
		public CardMemoryInfo MemoryInfo;
		/// <summary>
		/// Set by page 1 from the length of the file.
		/// </summary>
		public int OriginalFileSize;

		public string AppId;
		public string Label;
		public byte[] Contents;
		public bool IsPrivate;
		public int ReservedSize = -1;

		private ImportDOPage1 page1 = new ImportDOPage1();
		private ImportDOPage2 page2 = new ImportDOPage2();

		public ImportDODlg()
		{
			InitializeComponent();
			pages.Add(page1);
			pages.Add(page2);
		}

		public string FilePath
		{
			get { return page1.FilePath; }
			set { page1.FilePath = value; }
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ImportDODlg
			// 
			this.Name = "ImportDODlg";
			this.ShowInTaskbar = false;
			this.Text = "Import data object";
			this.ResumeLayout(false);
		}
	}
}
