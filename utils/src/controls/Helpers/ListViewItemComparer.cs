/*
 * Orders ListViewItems by culture-sensitive string comparison of one sub-item's text, using column
 * 0 unless another column is given.
 */
using System.Collections;
using System.Windows.Forms;

namespace utils.controls.Helpers
{
		public class ListViewItemComparer:System.Collections.IComparer
		{
			 private int col;
			 public ListViewItemComparer()
			 {			  
				 col=0;
			 }
			 public ListViewItemComparer(int column)
			 {			  
				 col=column;
			 }
			 public int Compare(object x, object y)
			 {			  
				 return string.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);  
			 }
		}	
}
