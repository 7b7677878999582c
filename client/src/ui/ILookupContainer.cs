using client.CalmeTrovc;

namespace client.ui
{
	/// <summary>
	/// Interface ILookupContainer.
	/// </summary>
	public interface ILookupContainer
	{
		/// <summary>
		/// Receives a directory Contact of the CalmeTrovc type, not the LeafRegSvc one.
		/// </summary>
		bool OnLookup(Contact contact);		
	}
}
