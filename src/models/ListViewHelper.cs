/*
 * Handles a column-header click by toggling or resetting the sort state kept in the list's
 * ListViewColumnSorter, then ordering Form1.lviList with it and redrawing the list, which is in
 * VirtualMode, where ListView.Sort() throws.
 */
using System;
using System.Windows.Forms;

namespace file_uploader7.models
{
    class ListViewHelper
    {
        public static void ListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            ListView listView = sender as ListView;
            ListViewColumnSorter sorter = listView.ListViewItemSorter as ListViewColumnSorter;
            // Clicking the column that is already sorted flips between ascending and descending.
            // Clicking another column makes it the sort column and starts ascending. The list's
            // ListViewItemSorter must be a ListViewColumnSorter, or the cast yields null and this
            // line throws.
            if (e.Column == sorter.SortColumn)
            {
                if (sorter.Order == SortOrder.Ascending)
                { sorter.Order = SortOrder.Descending; }
                else
                { sorter.Order = SortOrder.Ascending; }
            }
            else
            {
                sorter.SortColumn = e.Column;
                sorter.Order = SortOrder.Ascending;
            }
            Form1.lviList.Sort(sorter);
            listView.Invalidate();
        }
    }
}
