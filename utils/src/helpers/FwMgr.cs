/*
 * Adds the application to the Windows Firewall exception list, either by running a script file or
 * through the firewall COM types. AddAppToExcepList runs addLeaf.vbs from
 * ConfigurationManager.DefaultPath and reports any failure to the user and the console. The
 * helpers in the Old version region build an authorized-application entry for the program's
 * executable and add it to a profile unless an entry with the same image path is already there.
 */
using System;
using System.IO;
using utils.helpers;
using utils.controls;
using NetFwTypeLib;

namespace utils.helpers
{
	public abstract  class FwMgr
	{		
		public static  bool AddAppToExcepList()
		{
			try
			{
				mScriptable.mScript script = new mScriptable.mScript();
				script.setScriptFromFile(Path.Combine(ConfigurationManager.DefaultPath,"addLeaf.vbs"));				
				script.runScript();							
				return true;
			}
			catch(Exception ex)
			{								
				MessageForm.Show(null,ex.Message,ConfigurationManager.GetString("DEFAULT_CAPTION"),TypeIcon.ERROR);
				ConfigurationManager.ToConsole(ex.Message);				
				// Failures are shown in a dialog, logged and turned into false instead of being
				// rethrown.
				return false;				
			}			
		}
		#region Old version		
		private static void VerifyProfile(INetFwProfile profile,INetFwAuthorizedApplication nfautapp)
		{
			if (LookingforNetFwAuthorizedApplication(profile))
				return;

			// A null entry means CreateNetFwAuthorizedApplication failed, so the profile is left
			// unchanged.
			if(nfautapp!=null)			
				profile.AuthorizedApplications.Add(nfautapp);			
			else			
				return;			

			ConfigurationManager.ToConsole("App was added to exception list of firewall. Profile - {0}",profile.Type.ToString());			
		}
		private static INetFwAuthorizedApplication CreateNetFwAuthorizedApplication()
		{
			try
			{
				INetFwAuthorizedApplication nfautapp = new NetFwAuthorizedApplication();			
				nfautapp.ProcessImageFileName = Path.Combine(ConfigurationManager.DefaultPath,ConfigurationManager.AppNameExt);
				nfautapp.Name = ConfigurationManager.AppName;
				nfautapp.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
				nfautapp.IpVersion = NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY;
				nfautapp.Enabled=true;				
				return nfautapp;
			}
			catch(Exception ex)
			{								
				ConfigurationManager.ToConsole(ex.Message);				
				return null;				
			}			
		}
		private static bool LookingforNetFwAuthorizedApplication(INetFwProfile profile)
		{						
			foreach(INetFwAuthorizedApplication app in profile.AuthorizedApplications)			
				if(app.ProcessImageFileName == Path.Combine(ConfigurationManager.DefaultPath,ConfigurationManager.AppNameExt))
				{
					// A matching entry with a blank name gets the application name, and the entry
					// counts as present either way.
					if (app.Name.Trim()==string.Empty)
						app.Name = ConfigurationManager.AppName;

					ConfigurationManager.ToConsole("App is present in exception list of firewall. Profile - {0}",profile.Type.ToString());
					return true;
				}			

			return false;
		}		
		#endregion
	}
}
