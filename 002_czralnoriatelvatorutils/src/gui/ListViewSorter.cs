using System;
using System.Collections;
using System.Windows.Forms;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.utils.gui
{
    /// <summary>
    /// Compares ListViewItems by one subitem for ListView sorting, either as text without regard to
    /// case or as a DateTime stored in the subitem's Tag.
    /// </summary>
    internal class ListViewSorter : IComparer
    {
        public enum Type
        {
            Text,
            Date
        }

        int columnToSort;
        SortOrder orderOfSort;
        CaseInsensitiveComparer objectCompare;
        /// <summary>
        /// Defaults to Text, because the enum's first member is its zero value.
        /// </summary>
        Type _type;

        public ListViewSorter()
        {
            columnToSort = 0;
            orderOfSort = SortOrder.None;
            objectCompare = new CaseInsensitiveComparer();
        }

        public int Compare(object x, object y)
        {
            int compareResult;
            ListViewItem listviewX, listviewY;

            // Cast the objects to be compared to ListViewItem objects
            listviewX = (ListViewItem)x;
            listviewY = (ListViewItem)y;

            if (_type == Type.Date)
            {
                // Date mode requires every compared subitem's Tag to hold a boxed DateTime. Any
                // other value makes the cast throw.
                compareResult = ((DateTime)listviewX.SubItems[columnToSort].Tag).CompareTo((DateTime)listviewY.SubItems[columnToSort].Tag);
            }
            else
            {
                // Compare the two items
                compareResult = objectCompare.Compare(listviewX.SubItems[columnToSort].Text, listviewY.SubItems[columnToSort].Text);
            }

            // Calculate correct return value based on object comparison
            if (orderOfSort == SortOrder.Ascending)
            {
                // Ascending sort is selected, return normal result of compare operation
                return compareResult;
            }
            else if (orderOfSort == SortOrder.Descending)
            {
                // Descending sort is selected, return negative result of compare operation
                return (-compareResult);
            }
            else
            {
                // Return '0' to indicate they are equal
                return 0;
            }
        }


        /// <summary>
        /// Index into SubItems. Every item being sorted must have a subitem at this index, or the
        /// lookup fails.
        /// </summary>
        public int sortColumn
        {
            set
            {
                columnToSort = value;
            }
            get
            {
                return columnToSort;
            }
        }

        public SortOrder order
        {
            set
            {
                orderOfSort = value;
            }
            get
            {
                return orderOfSort;
            }
        }

        public Type type
        {
            set
            {
                _type = value;
            }
            get
            {
                return _type;
            }
        }
    }
}
