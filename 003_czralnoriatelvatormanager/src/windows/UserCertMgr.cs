/*
 * Lists the certificates in the current user's personal store and lets the user view and edit each
 * one's key provider info as name/value rows in a grid. Loading starts when the form is first
 * shown. Selecting a certificate fills the grid with four rows and enables the extra-info button.
 * Any edit that changes a value enables Save, which turns the rows back into a CertificateCspInfo,
 * writes it to the certificate and reloads the grid.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using Org.BouncyCastle.Crypto;
using cz.ralnoria.telvator.utils;
using cz.ralnoria.telvator.utils.gui;
using System.Reflection;
using cz.ralnoria.telvator.pkcs11;

namespace cz.ralnoria.telvator.manager.windows
{
  public partial class UserCertMgr : Form
  {
    public UserCertMgr()
    {
      InitializeComponent();
      Icon = Properties.Resources.TelvaTorManagerIcon;
      lstCerts.AllowSorting = true;
    }

    private void AddCertToList(X509Certificate2 cert)
    {
      InfoTableItem item = new InfoTableItem();
      item.Text = cert.Subject;
      item.Tag = cert;
      lstCerts.Items.Add(item);
    }

    /// <summary>
    /// Replaced with a newly opened store on each LoadCertificates call.
    /// </summary>
    private X509Store store;
    /// <summary>
    /// Cell text captured when an edit begins, compared when it ends to decide whether Save is
    /// enabled.
    /// </summary>
    private string valueBeignEdited;

    /// <summary>
    /// The finally block makes sure EndUpdate runs even if reading the store throws.
    /// </summary>
    private void LoadCertificates()
    {
      lstCerts.BeginUpdate();
      lstCerts.Items.Clear();

      // This constructor targets the current user's store location.
      store = new X509Store(StoreName.My);
      store.Open(OpenFlags.ReadWrite);

      try
      {
        foreach (X509Certificate2 cert in store.Certificates)
        {
          AddCertToList(cert);
        }
        lstCerts.AutoSizeColumns();
      }
      finally
      {
        lstCerts.EndUpdate();
      }
    }

    private void UserCertMgr_Shown(object sender, EventArgs e)
    {
      LoadCertificates();
    }

    /// <summary>
    /// Each row's first cell is looked up as a public field of CertificateCspInfo. Rows naming no
    /// field are skipped, and fields of any other type keep their defaults.
    /// </summary>
    private void SaveCertKeyInfo()
    {
      CertificateCspInfo certInfo = new CertificateCspInfo();

      foreach (DataGridViewRow row in datGrid.Rows)
      {
        string value = (string)row.Cells[1].Value;
        FieldInfo fInfo = certInfo.GetType().GetField((string)row.Cells[0].Value);
        if (fInfo == null)
        {
          continue;
        }
        if (fInfo.FieldType == typeof(string))
        {
          fInfo.SetValue(certInfo, value);
        }
        if (fInfo.FieldType == typeof(uint))
        {
          // A null, empty or non-numeric value throws here, and bSave_Click reports it.
          fInfo.SetValue(certInfo, uint.Parse(value));
        }
        if (fInfo.FieldType == typeof(CspLegacyKeySpec))
        {
          // Accepts the enum name written by DisplayCertDetails, such as the result of
          // LegacyKeySpec.ToString().
          fInfo.SetValue(certInfo, Enum.Parse(fInfo.FieldType, value));
        }
      }

      // The selection is checked only after parsing, so bad input is reported even when no
      // certificate is selected.
      if (lstCerts.SelectedItems.Count == 0)
      {
        return;
      }

      X509Certificate2 cert = lstCerts.SelectedItems[0].Tag as X509Certificate2;
      if (cert != null)
      {
        WindowsCertificateRegistration.WriteKeyProvInfo(cert.Handle, certInfo);
        // Rereads the stored info so the grid shows what was written and Save is disabled again.
        DisplayCertDetails(cert);
      }
    }

    private void DisplayCertDetails(X509Certificate2 cert)
    {
      datGrid.Rows.Clear();
      bSave.Enabled = false;

      CertificateCspInfo certInfo = WindowsCertificateRegistration.ReadKeyProvInfo(cert.Handle);

      datGrid.Rows.Clear();
      // When no info is stored, the four rows still appear with empty values.
      datGrid.Rows.Add("CspName", certInfo != null ? certInfo.CspName : null);
      datGrid.Rows.Add("CspType", certInfo != null ? certInfo.CspType.ToString() : null);
      datGrid.Rows.Add("ContainerName", certInfo != null ? certInfo.ContainerName : null);
      datGrid.Rows.Add("LegacyKeySpec", certInfo != null ? certInfo.LegacyKeySpec.ToString() : null);

      datGrid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
    }

    private void lstCerts_SelectionChanged(object sender, EventArgs e)
    {
      if (lstCerts.SelectedItems.Count == 0)
      {
        bLoadKeyInfo.Enabled = false;
        return;
      }

      X509Certificate2 cert = lstCerts.SelectedItems[0].Tag as X509Certificate2;
      if (cert != null)
      {
        DisplayCertDetails(cert);
        bLoadKeyInfo.Enabled = true;
      }
    }

    private void lstCerts_ItemDoubleClick(object sender, InfoTableItem item)
    {
      if (lstCerts.SelectedItems.Count == 0)
      {
        return;
      }

      X509Certificate2 cert = lstCerts.SelectedItems[0].Tag as X509Certificate2;
      // Shows the selected item rather than the clicked item passed in.
      X509Certificate2UI.DisplayCertificate(cert, Handle);
    }

    private void datGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
      String val = datGrid[e.ColumnIndex, e.RowIndex].Value as String;
      // Once Save is enabled, it stays enabled until DisplayCertDetails resets it, even if a later
      // edit restores the old text.
      if (val != valueBeignEdited)
      {
        bSave.Enabled = true;
      }
    }

    private void bSave_Click(object sender, EventArgs e)
    {
      try
      {
        SaveCertKeyInfo();
      }
      catch (Exception ex)
      {
        // On failure the grid keeps the edited values, so the user can correct them and save
        // again.
        Program.ShowError(this, ex.Message);
      }
    }

    private void datGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
    {
      valueBeignEdited = datGrid[e.ColumnIndex, e.RowIndex].Value as String;
    }

    private void bLoadKeyInfo_Click(object sender, EventArgs e)
    {
      if (lstCerts.SelectedItems.Count == 0)
      {
        return;
      }

      X509Certificate2 cert = lstCerts.SelectedItems[0].Tag as X509Certificate2;
      if (cert == null)
      {
        return;
      }

      CertPrivateKeyInfo pkInfo = CertPrivateKeyInfo.Load(cert.Handle);
      if (pkInfo.UniqueContainerName != null)
      {
        // Disabled only when a name was found, so the row is not added twice; a new selection
        // re-enables the button and clears the grid.
        bLoadKeyInfo.Enabled = false;
        int idx = datGrid.Rows.Add("PP_UNIQUE_CONTAINER", pkInfo.UniqueContainerName);
        datGrid.Rows[idx].ReadOnly = true;
      }

      datGrid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
    }
  }
}
