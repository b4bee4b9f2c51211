/*
 * Compares two table items by the text of one column, read as plain text, as a date, or as a
 * number with a trailing suffix, and reverses the result for descending order. Text comparison is
 * the fallback whenever parsing fails, and SortOrder.None makes every pair compare equal.
 */
using System.Collections;
using System.Windows.Forms;
using System;

namespace cz.ralnoria.telvator.utils.gui {
    public class InfoTableSorter : IComparer {
        public int SortColumn { get; set; }
        public SortOrder Order { get; set; }
        public InfoTableSorterValueKind ValueKind { get; set; }

        private CaseInsensitiveComparer stringComparer = new CaseInsensitiveComparer();

        public InfoTableSorter() {
            SortColumn = 0;
            Order = SortOrder.None;
            ValueKind = InfoTableSorterValueKind.Text;
        }
        private int CompareText(string x, string y) {
            return stringComparer.Compare(x, y);
        }
        /// <summary>
        /// Returns the leading run of digits. Example: "12kB" gives "12", and "kB" gives "".
        /// </summary>
        private string GetNumberPart(string nWithSuffix) {
            for (int i = 0; i < nWithSuffix.Length; i++) {
                if (!char.IsDigit(nWithSuffix, i)) {
                    return nWithSuffix.Substring(0, i);
                }
            }
            return nWithSuffix;
        }
        private int CompareNumberWithSuffix(string x, string y) {
            String numX = GetNumberPart(x);
            String numY = GetNumberPart(y);
            // If either side has no leading digits, the prefixes compare as case-insensitive text,
            // so an empty prefix sorts before any number.
            if (numX.Length == 0 || numY.Length == 0) {
                return CompareText(numX, numY);
            }
            // A prefix too long for int makes Parse throw, and the digit strings then compare as
            // text.
            try {
                int i = int.Parse(numX);
                int j = int.Parse(numY);
                if (i == j) {
                    return 0;
                }
                return Comparer.Default.Compare(i, j);
            } catch {
                return CompareText(numX, numY);            
            }            
        }
        private int CompareDate(string x, string y) {
            try {
                // Both values are parsed with the current culture; if either one fails, the two
                // compare as text.
                DateTime dateX = DateTime.Parse(x);
                DateTime dateY = DateTime.Parse(y);
                return dateX.CompareTo(dateY);
            } catch {
                return CompareText(x, y);            
            }
        }
        public int Compare(object x, object y) {                                    
            if (Order == SortOrder.None) {
                return 0;
            }
            InfoTableItem item1 = (InfoTableItem) x;
            InfoTableItem item2 = (InfoTableItem) y;
            // A column index beyond an item's cells counts as an empty string.
            String t1 = item1.SubItemCount > SortColumn ? item1[SortColumn] : "";
            String t2 = item2.SubItemCount > SortColumn ? item2[SortColumn] : "";
            int result;
            switch (ValueKind) {
                case InfoTableSorterValueKind.Date:
                    result = CompareDate(t1, t2);
                    break;
                case InfoTableSorterValueKind.Text:
                    result = CompareText(t1, t2);
                    break;
                case InfoTableSorterValueKind.NumberWithSuffix:
                    result = CompareNumberWithSuffix(t1, t2);
                    break;
                default:
                    result = 0;
                    break;
            }
            switch (Order) {
                case SortOrder.Ascending:
                    return result;
                case SortOrder.Descending:
                    // Descending order negates the comparison.
                    return -result;
                default:
                    return 0;
            }
        }
    }
}
