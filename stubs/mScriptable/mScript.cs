// Stand-in for the mScriptable COM script host used by utils.helpers.FwMgr: only the members named there.
// There is no Windows Script Host here, so a script is read but cannot be run.
using System;
using System.IO;

namespace mScriptable
{
	public class mScript
	{
		private string script;

		public void setScriptFromFile(string path)
		{
			script = File.ReadAllText(path);
		}

		public void runScript()
		{
			throw new NotSupportedException("No Windows Script Host to run the script on this machine.");
		}
	}
}
