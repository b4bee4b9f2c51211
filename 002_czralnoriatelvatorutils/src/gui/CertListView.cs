/*
 * Shows X.509 certificates in an InfoTable with subject, issuer and expiry columns, and keeps a
 * parallel X509Certificate2Collection in step with the rows. Each row stores its certificate in
 * Tag, which the selection properties, the lookup and the double-click handler read back. Adding,
 * removing or replacing certificates updates both the rows and the collection, then re-fits the
 * column widths. A double click goes to a caller-supplied handler when one is set, and otherwise
 * to a default certificate display.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using cz.ralnoria.telvator.utils.Properties;

namespace cz.ralnoria.telvator.utils.gui {
    public class CertListView: InfoTable {
        /// <summary>
        /// Signature for DoubleClickCustomHandler; it receives the list as sender and the
        /// certificate taken from the clicked row's Tag.
        /// </summary>
        public delegate void CertificateDoubleClickedProc(object sender,X509Certificate2 cert);

        private InfoTableColumn expireColumn;
        private InfoTableColumn issuerColumn;
        private InfoTableColumn subjectColumn;
        /// <summary>
        /// Mirrors the certificates shown in Items; each method here that adds or removes rows also
        /// updates this collection.
        /// </summary>
        private X509Certificate2Collection certificates;

        /// <summary>
        /// When set, this replaces the default certificate display on double click.
        /// </summary>
        public CertificateDoubleClickedProc DoubleClickCustomHandler;

        #region Properties
        /// <summary>
        /// Null when nothing is selected; with several rows selected, only the first selected row's
        /// certificate is returned.
        /// </summary>
        public X509Certificate2 SelectedCertificate {
            get {
                if (SelectedItems.Count < 1) {
                    return null;
                }
                return SelectedItems[0].Tag as X509Certificate2;
            }
        }
        public X509Certificate2[] SelectedCertificates {
            get {
                X509Certificate2[] result = new X509Certificate2[SelectedItems.Count];
                for (int i = 0; i < SelectedItems.Count; i++) {
                    result[i] = SelectedItems[i].Tag as X509Certificate2;
                }
                return result;
            }    
        }
        #endregion 

        #region Constructor
        public CertListView() {
            subjectColumn = new InfoTableColumn(Resources.colSubject);
            issuerColumn = new InfoTableColumn(Resources.colIssuer);
            expireColumn = new InfoTableColumn(Resources.colExpires);
            subjectColumn.Width = issuerColumn.Width = expireColumn.Width = 100;
            Columns.AddRange(new InfoTableColumn[] {subjectColumn,issuerColumn,expireColumn});
            // Expiry cells hold short-date strings, so sorting on this column parses them as dates
            // instead of comparing them as text.
            expireColumn.SetValueKind(InfoTableSorterValueKind.Date);
            certificates = new X509Certificate2Collection();
            this.ItemDoubleClick += new ItemDoubleClickEventHandler(CertListView_ItemDoubleClick);
        }
        #endregion

        #region Core methods
        public void AddCertificate(X509Certificate2 cert) {
            InfoTableItem item = new InfoTableItem();
            // false asks for the subject's simple name and true for the issuer's, which fill the
            // first two columns.
            item.Text = cert.GetNameInfo(X509NameType.SimpleName, false);
            item.Tag = cert;
            item.AddSubItem(cert.GetNameInfo(X509NameType.SimpleName, true));
            item.AddSubItem(cert.NotAfter.ToString("d"));
            Items.Add(item);
            certificates.Add(cert);
            // Runs on every add, so SetCertificates re-measures all columns once per certificate.
            AutoSizeColumns();
        }
        public void RemoveCertificate(X509Certificate2 cert) {
            // Find matches with X509Certificate2.Equals, so a separate instance of an equal
            // certificate also removes the row.
            InfoTableItem item = Find(cert);
            if (item != null) { 
                Items.Remove(item);
                certificates.Remove(cert);
            }
            AutoSizeColumns();
        }
        public void RemoveSelected() {
            foreach (InfoTableItem item in SelectedItems) {
                certificates.Remove(item.Tag as X509Certificate2);
                Items.Remove(item);
            }
            AutoSizeColumns();
        }
        public void SetCertificates(X509Certificate2Collection coll) {
            Items.Clear();
            certificates.Clear();
            foreach (X509Certificate2 cert in coll) {
                AddCertificate(cert);
            }
        }
        public bool Contains(X509Certificate2 cert) {
            return Find(cert) != null;
        }
        /// <summary>
        /// Returns a new collection holding the same certificate objects, so adding to or removing
        /// from it leaves the list unchanged.
        /// </summary>
        public X509Certificate2Collection GetCertificates() {
            X509Certificate2Collection result = new X509Certificate2Collection();
            result.AddRange(certificates);
            return result;
        }
        private InfoTableItem Find(X509Certificate2 cert) {
            foreach (InfoTableItem item in Items) {
                X509Certificate2 c = item.Tag as X509Certificate2;                
                if (c.Equals(cert) ) {
                    return item;
                }
            }
            return null;
        }
        #endregion

        private void CertListView_ItemDoubleClick(object sender, InfoTableItem item) {
            if (DoubleClickCustomHandler != null) {
                DoubleClickCustomHandler(this, item.Tag as X509Certificate2);
            } else {
                ViewCertificateOKSCrypt.Display(item.Tag as X509Certificate2, this);
            }
        }
    }
}
