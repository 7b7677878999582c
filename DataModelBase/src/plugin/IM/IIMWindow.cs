using DataModelBase.Beans;

namespace DataModelBase.plugin.IM
{
	/// <summary>
	/// Summary description for IMWindows.
	/// </summary>
	public interface IIMWindow
    {
        /// <summary>
        /// The flag chooses where the window is placed.
        /// </summary>
        void Show(IContact contact,bool isBottom);
		/// <summary>
		/// Turns rich content on or off for one user.
		/// </summary>
		void Enable(string userId,bool enablerich);
    }
}
