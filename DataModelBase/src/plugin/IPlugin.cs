namespace DataModelBase.plugin
{
	/// <summary>
	/// Summary description for IPlugin.
	/// </summary>
	public interface IPlugin
    {
        /// <summary>
        /// The name by which a plug-in is identified.
        /// </summary>
        string Name{get;}

        /// <summary>
        /// Called when the plug-in is torn down.
        /// </summary>
        void Destroy();
    }
}
