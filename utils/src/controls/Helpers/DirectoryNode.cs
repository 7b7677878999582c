using System.Windows.Forms;

namespace utils.controls.Helpers
{
	public class DirectoryNode:TreeNode
	{
		// Property indicates whether the subnode has been added
		public bool SubDirectoriesAdded=false;
		/// <summary>
		/// The two indexes are image-list indexes for the unselected and selected images.
		/// </summary>
		public DirectoryNode(string text,  int unselected, int selected): base(text,unselected,selected){}
	}
}
