/*
 * Sorts ListView items by comparing the text of the subitem at SortColumn without regard to case,
 * then keeps, negates or zeroes that result according to Order.
 */
using System.Collections;
using System.Windows.Forms;

namespace Seal.Scoal
{
    public class ListViewColumnSorter : IComparer
    {
        protected readonly CaseInsensitiveComparer CompareObject;
        public ListViewColumnSorter()
        {
            this.SortColumn = 0;
            this.Order      = SortOrder.None;
            this.CompareObject = new CaseInsensitiveComparer();
        }

        public virtual int Compare(object x, object y)
        {
            var listviewX = (ListViewItem)x;
            var listviewY = (ListViewItem)y;

            // A SortColumn past an item's subitem count makes this indexer throw
            // ArgumentOutOfRangeException.
            var compareResult = this.CompareObject.Compare(listviewX.SubItems[this.SortColumn].Text, listviewY.SubItems[this.SortColumn].Text);

            if (Order == SortOrder.Ascending) { return compareResult; }
            if (Order == SortOrder.Descending) { return (-compareResult); }

            // With Order None every pair compares equal, so a sort leaves no defined order.
            return 0;
        }

        public int SortColumn { get; set; }

        public SortOrder Order { get; set; }
    }
}
