/*
 * Orders ListView rows by the text of one column. Rows compare numerically when both cells parse
 * as integers, and case-insensitively as strings otherwise. SortColumn and Order hold the state
 * that ListViewHelper changes on each header click, and Compare reads both on every call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace file_uploader7.models
{
    public class ListViewColumnSorter : IComparer<ListViewItem>, IComparer
    {
        private int ColumnToSort;
        private SortOrder OrderOfSort;
        private CaseInsensitiveComparer ObjectCompare;
    
        /// <summary>
        /// 构造函数
        /// </summary>
        public ListViewColumnSorter()
        {
            // Starts on column 0 with no order, so Compare returns 0 for every pair until Order is
            // set.
            ColumnToSort = 0;
            OrderOfSort = SortOrder.None;
            ObjectCompare = new CaseInsensitiveComparer();
        }
    
        /// <summary>
        /// 重写 IComparer 接口
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(ListViewItem x, ListViewItem y)
        {
            int compareResult;
            // Each item must have a subitem at SortColumn; column 0 is the item's own text.
            string xText = x.SubItems[ColumnToSort].Text;
            string yText = y.SubItems[ColumnToSort].Text;
            
            int xNumber, yNumber;
            // Both cells must parse for a numeric comparison, so 9 sorts before 10. If either
            // fails, the string comparison puts 10 before 9.
            if (int.TryParse(xText, out xNumber) && int.TryParse(yText, out yNumber))
            {
                compareResult = CompareInt(xNumber, yNumber);
            }
            else
            {
                compareResult = ObjectCompare.Compare(xText, yText);
            }
            // 升序
            if (OrderOfSort == SortOrder.Ascending)
            {
                return compareResult;
                // 降序
            }
            else if (OrderOfSort == SortOrder.Descending)
            {
                return (-compareResult);
                // 相等
            }
            else
            {
                return 0;
            }
        }

        int IComparer.Compare(object x, object y)
        {
            return Compare((ListViewItem)x, (ListViewItem)y);
        }

        /// <summary>
        /// Returns only -1, 0 or 1 instead of x - y, which could overflow for values far apart.
        /// </summary>
        private int CompareInt(int x, int y)
        {
            if (x > y)
            { return 1; }
            else if (x == y)
            { return 0; }
            else
            { return -1; }
        }

        /// <summary>
        /// 获取或设置排序列
        /// </summary>
        public int SortColumn
        {
            set
            {
                ColumnToSort = value;
            }
            get
            {
                return ColumnToSort;
            }
        }
        /// <summary>
        /// 获取或设置排序方式
        /// </summary>
        public SortOrder Order
        {
            set
            {
                OrderOfSort = value;
            }
            get
            {
                return OrderOfSort;
            }
        }
    }
}
