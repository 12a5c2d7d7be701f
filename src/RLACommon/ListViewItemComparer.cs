using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;

namespace RLACommon
{
    /// <summary>
    /// Sorts list view items by one column, as text in the current culture or as numbers.
    /// </summary>
    public sealed class ListViewItemComparer : IComparer
    {
        /// <summary>
        /// Ascending or descending comparison
        /// </summary>
        public bool Ascending { get; set; }
        /// <summary>
        /// numeric or alpha numeric comparison
        /// </summary>
        public bool Numeric { get; set; }
        /// <summary>
        /// sorting column number
        /// </summary>
        public int Column { get; set; }
        /// <summary>
        /// constructor
        /// </summary>
        public ListViewItemComparer()
        {
            Column = 0;
            Ascending = true;
        }

        /// <summary>
        /// compare x and y values and return integer value
        /// </summary>
        public int Compare(object x, object y)
        {
            /* Ascending:   x=1,  y=5, x.CompareTo(y) return -1
             * Ascending:   x=5,  y=1, x.CompareTo(y) return 1
             * Ascending:   x=1,  y=1, x.CompareTo(y) return 0
             *
             * Descending: [5..1], y=5, x.CompareTo(y) return  1
             * Descending: [1..5], x=5, x.CompareTo(y) return -1
             * Descending: [1..1], x=1, x.CompareTo(y) return 0
             */

            if (Column < 0)
            {
                // A negative column leaves all items equal, so the order is not changed.
                return 0;
            }

            // An item without the column compares equal to everything.
            if (((ListViewItem)x).SubItems.Count <= Column || ((ListViewItem)y).SubItems.Count <= Column)
                return 0;

            // Descending order swaps the operands instead of negating the result.
            if (!Ascending)
            {
                object objectTemp = x;
                x = y;
                y = objectTemp;
            }

            if (Numeric)
            {
                // supress exception if string cannot be converted to numeric
                // and set result value to zero.
                decimal x1;
                // Text that is empty or cannot be parsed counts as 0, so it sorts among real
                // zeros.
                x1 = 0;
                decimal y1;
                y1 = 0;

                var xText = ((ListViewItem)x).SubItems[this.Column].Text;
                if (!string.IsNullOrWhiteSpace(xText))
                {
                    // Parsing uses the invariant culture, so "1.5" is one and a half even on a
                    // German system.
                    decimal.TryParse(xText,
                                         System.Globalization.NumberStyles.Any,
                                         CultureInfo.InvariantCulture, out x1);
                }

                var yText = ((ListViewItem)y).SubItems[this.Column].Text;
                if (!string.IsNullOrWhiteSpace(yText))
                {
                    decimal.TryParse(yText,
                                         System.Globalization.NumberStyles.Any,
                                         System.Globalization.CultureInfo.InvariantCulture, out y1);
                }

                return decimal.Compare(x1, y1);
            }

            return string.Compare(((ListViewItem)x).SubItems[this.Column].Text,
                                     ((ListViewItem)y).SubItems[this.Column].Text, StringComparison.CurrentCulture);
        }
    }
}
