using System.Collections;
using System.Windows.Forms;

namespace AdminTool {
    /// <summary>
    /// This class is an implementation of the 'IComparer' interface.
    /// </summary>
    public class ListViewColumnSorter : IComparer {
        /// <summary>
        /// The index into SubItems. It must be smaller than the item's sub-item count, or Compare
        /// throws.
        /// </summary>
        public int SortColumn { get; set; }
        public SortOrder Order { get; set; }
        private CaseInsensitiveComparer ObjectCompare;

        /// <summary>
        /// Class constructor.  Initializes various elements
        /// </summary>
        public ListViewColumnSorter() {
            SortColumn = 0;
            // With None, every pair compares as equal, so no order is imposed.
            Order = SortOrder.None;
            ObjectCompare = new System.Collections.CaseInsensitiveComparer();
        }

        /// <summary>
        /// This method is inherited from the IComparer interface.  It compares the two objects passed using a case insensitive comparison.
        /// </summary>
        /// <param name="x">First object to be compared</param>
        /// <param name="y">Second object to be compared</param>
        /// <returns>The result of the comparison. "0" if equal, negative if 'x' is less than 'y' and positive if 'x' is greater than 'y'</returns>
        public int Compare(object x, object y) {
            var itemX = (ListViewItem)x;
            var itemY = (ListViewItem)y;
            // Compares the cell's Tag when it has one (e.g. a time as a number), otherwise the cell
            // texts, ignoring case. Numbers in texts therefore sort as text, so "10" comes before "9".
            int compareResult = ObjectCompare.Compare(itemX.SubItems[SortColumn].Tag ?? itemX.SubItems[SortColumn].Text, itemY.SubItems[SortColumn].Tag ?? itemY.SubItems[SortColumn].Text);
            if (Order == SortOrder.Ascending) {
                return compareResult;
            }
            if (Order == SortOrder.Descending) {
                return (-compareResult);
            }
            return 0;
        }
    }
}
