/*
 * Static wrappers over System.IO.Directory that check, create or recursively delete a folder,
 * turning any exception into a false result.
 */
using System.IO;

namespace LeafShareContainer.utils
{
	/// <summary>
	/// provide methods for creation a folders
	/// </summary>
	public abstract class Folder
	{
		public static bool VerifyFolder(string path)
		{
			if(Directory.Exists(path))
				return true;
			return false;
		}
		public static bool Create(string path)
		{
			try
			{
				Directory.CreateDirectory(path);
			}
			catch
			{ 
				return false;
			}
			return true;
		}
		public static bool Delete(string path)
		{
			try
			{
				Directory.Delete(path, true);
			}
			catch
			{
				return false;
			}
			return true;
		}
	}
}
