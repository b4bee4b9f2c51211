namespace cz.ralnoria.telvator.manager.windows
{
  partial class UserCertMgr
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserCertMgr));
      this.datGrid = new System.Windows.Forms.DataGridView();
      this.PropName = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.PropValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.bSave = new System.Windows.Forms.Button();
      this.lstCerts = new cz.ralnoria.telvator.utils.gui.InfoTable();
      this.columnHeader1 = new cz.ralnoria.telvator.utils.gui.InfoTableColumn();
      this.panelBottom = new System.Windows.Forms.Panel();
      this.panelControls = new System.Windows.Forms.Panel();
      this.bLoadKeyInfo = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.datGrid)).BeginInit();
      this.panelBottom.SuspendLayout();
      this.panelControls.SuspendLayout();
      this.SuspendLayout();
      // 
      // datGrid
      // 
      this.datGrid.AllowUserToAddRows = false;
      this.datGrid.AllowUserToDeleteRows = false;
      this.datGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.datGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PropName,
            this.PropValue});
      resources.ApplyResources(this.datGrid, "datGrid");
      this.datGrid.Name = "datGrid";
      this.datGrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.datGrid_CellBeginEdit);
      this.datGrid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.datGrid_CellEndEdit);
      // 
      // PropName
      // 
      resources.ApplyResources(this.PropName, "PropName");
      this.PropName.Name = "PropName";
      this.PropName.ReadOnly = true;
      // 
      // PropValue
      // 
      resources.ApplyResources(this.PropValue, "PropValue");
      this.PropValue.Name = "PropValue";
      // 
      // bSave
      // 
      resources.ApplyResources(this.bSave, "bSave");
      this.bSave.Name = "bSave";
      this.bSave.UseVisualStyleBackColor = true;
      this.bSave.Click += new System.EventHandler(this.bSave_Click);
      // 
      // lstCerts
      // 
      this.lstCerts.Columns.AddRange(new cz.ralnoria.telvator.utils.gui.InfoTableColumn[] {
            this.columnHeader1});
      resources.ApplyResources(this.lstCerts, "lstCerts");
      this.lstCerts.Name = "lstCerts";
      this.lstCerts.SelectionChanged += new System.EventHandler(this.lstCerts_SelectionChanged);
      this.lstCerts.ItemDoubleClick += new cz.ralnoria.telvator.utils.gui.ItemDoubleClickEventHandler(this.lstCerts_ItemDoubleClick);
      // 
      // columnHeader1
      // 
      resources.ApplyResources(this.columnHeader1, "columnHeader1");
      // 
      // panelBottom
      // 
      this.panelBottom.Controls.Add(this.datGrid);
      this.panelBottom.Controls.Add(this.panelControls);
      this.panelBottom.Controls.Add(this.bSave);
      resources.ApplyResources(this.panelBottom, "panelBottom");
      this.panelBottom.Name = "panelBottom";
      // 
      // panelControls
      // 
      this.panelControls.Controls.Add(this.bLoadKeyInfo);
      resources.ApplyResources(this.panelControls, "panelControls");
      this.panelControls.Name = "panelControls";
      // 
      // bLoadKeyInfo
      // 
      resources.ApplyResources(this.bLoadKeyInfo, "bLoadKeyInfo");
      this.bLoadKeyInfo.Name = "bLoadKeyInfo";
      this.bLoadKeyInfo.UseVisualStyleBackColor = true;
      this.bLoadKeyInfo.Click += new System.EventHandler(this.bLoadKeyInfo_Click);
      // 
      // UserCertMgr
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.lstCerts);
      this.Controls.Add(this.panelBottom);
      this.Name = "UserCertMgr";
      this.Shown += new System.EventHandler(this.UserCertMgr_Shown);
      ((System.ComponentModel.ISupportInitialize)(this.datGrid)).EndInit();
      this.panelBottom.ResumeLayout(false);
      this.panelControls.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private cz.ralnoria.telvator.utils.gui.InfoTable lstCerts;
    private cz.ralnoria.telvator.utils.gui.InfoTableColumn columnHeader1;
    private System.Windows.Forms.DataGridView datGrid;
    private System.Windows.Forms.Button bSave;
    private System.Windows.Forms.DataGridViewTextBoxColumn PropName;
    private System.Windows.Forms.DataGridViewTextBoxColumn PropValue;
    private System.Windows.Forms.Panel panelBottom;
    private System.Windows.Forms.Panel panelControls;
    private System.Windows.Forms.Button bLoadKeyInfo;
  }
}
