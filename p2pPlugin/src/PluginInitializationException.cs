/*
 * PluginManager.Init catches this exception so that one failing plugin does not stop the others
 * from initializing.
 */
using System;

namespace p2p.Plugin {

	public class PluginInitializationException: Exception {
	
		public PluginInitializationException( string message ) 
		: base( message )
		{
		}
	}
}
