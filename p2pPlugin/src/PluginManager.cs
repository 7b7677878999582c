/*
 * Finds plugin descriptors as XML files under the base path, creates each plugin by reflection
 * from the assembly and class they name, and drives the plugins' lifecycle. The constructor loads
 * plugins at once. Init must run before Start, Stop and Destroy, which act only on plugins whose
 * Init finished without a PluginInitializationException. Every loop walks the OrderedMap by index,
 * so plugins are handled in load order.
 */
using System;
using System.Reflection;
using System.IO;
using System.Xml;
using p2pclient;

namespace p2p.Plugin {

	public class PluginManager {

		private string				basePath;
		private p2pclient.P2PClientManager p2pClientManager;
		private OrderedMap			plugins;
		
		public string BasePath {
			get {
				return basePath;
			}
			set {
				basePath = value;
			}
		}

		/// <summary>
		/// This is appended to basePath with no separator check, so a base path of /opt/app gives
		/// /opt/app/plugins/list.
		/// </summary>
		private static string PLUGINS_LIST_DIR = Path.DirectorySeparatorChar + "plugins" + Path.DirectorySeparatorChar + "list";
		private static string PLUGIN_NAME = "Name";
		private static string PLUGIN_DESCRIPTION = "Description";
		private static string PLUGIN_CLASS = "Class";
		private static string PLUGIN_ASSEMBLY = "Assembly";
		
		public PluginManager( string path, p2pclient.P2PClientManager p2pClientManager ) 
		{
			BasePath = path;
			this.p2pClientManager = p2pClientManager;
			plugins = new OrderedMap();
			
			LoadPlugins();
			
		}
		
		private void LoadPlugins()
		{
			Console.WriteLine( "Loading plugins" );
			string[] files;
		
			string pluginsListDir = basePath + PLUGINS_LIST_DIR;
			
			files = Directory.GetFiles( pluginsListDir, "*.xml" );
			for( int i = 0; i < files.Length; ++i ) {
				XmlDocument doc = new XmlDocument();
				doc.Load( files[i] );
				
				XmlNodeList nl = doc.GetElementsByTagName( PLUGIN_NAME );
				// Each descriptor needs exactly one Name, Description, Class and Assembly element,
				// found anywhere in the document. A missing or repeated element skips that file
				// with a console message.
				if( nl.Count == 1) {
					string name = nl[0].InnerText;
					Console.WriteLine( "Loading plugin " + name );
				
					nl = doc.GetElementsByTagName( PLUGIN_DESCRIPTION );
					if( nl.Count == 1) {
						string description = nl[0].InnerText;
					
						nl = doc.GetElementsByTagName( PLUGIN_CLASS );
						if( nl.Count == 1) {
							string plClass = nl[0].InnerText;

							nl = doc.GetElementsByTagName( PLUGIN_ASSEMBLY );
							if( nl.Count == 1) {
								string plAssembly = nl[0].InnerText;

								Assembly plAssemblyObject = Assembly.LoadFrom( plAssembly );
								Type plTypeObject = plAssemblyObject.GetType( plClass );
								
								// Name, Description and P2PCliMgr are set only after construction,
								// so a plugin's constructor cannot rely on them.
								Plugin p = (Plugin) Activator.CreateInstance( plTypeObject );
								p.Name = name;
								p.Description = description;
								p.P2PCliMgr = p2pClientManager;
								
								// Plugins are keyed by name, so a second descriptor with the same
								// Name makes Hashtable.Add throw.
								plugins.Put( p.Name, p );
								
							} else {
								Console.WriteLine( "Incorrect plugin assembly specification " + files[i] );
							}
						} else {
							Console.WriteLine( "Incorrect plugin class name specification " + files[i] );
						}
					} else {
						Console.WriteLine( "Incorrect plugin description specification " + files[i] );
					}
				} else {
					Console.WriteLine( "Incorrect plugin name specification " + files[i] );
				}
			}
		}
		
		/// <summary>
		/// Returns null when no plugin with that name was loaded.
		/// </summary>
		public Plugin getPluginByName( string name ) {
			return (Plugin) plugins.Get( name );
		}
		
		public void Init()
		{
			int s = plugins.Count();
			for( int i=0; i<s; ++i ) {
				
				Plugin p = (Plugin) plugins.Get( i );
				
				try {
					Console.WriteLine( "Initializing plugin " + p.Name );
					// Initialized is set only when Init returns. Other exception types propagate
					// and end the loop.
					p.Init( basePath );
					p.Initialized = true;
				
				} catch( PluginInitializationException e ) {
					Console.WriteLine( e.StackTrace );
				}
			}
		}
		
		public void Start()
		{
			int s = plugins.Count();
			for( int i=0; i<s; ++i ) {
				Plugin p = (Plugin) plugins.Get( i );
				// Plugins whose Init threw are never started, stopped or destroyed.
				if( p.Initialized == true ) {
					Console.WriteLine( "Starting plugin " + p.Name );
					p.Start();
				}
			}
		}

		public void Stop()
		{
			int s = plugins.Count();
			for( int i=0; i<s; ++i ) {
				Plugin p = (Plugin) plugins.Get( i );
				if( p.Initialized == true ) {
					Console.WriteLine( "Stopping plugin " + p.Name );
					p.Stop();
				}
			}
		}

		public void Destroy()
		{
			int s = plugins.Count();
			for( int i=0; i<s; ++i ) {
				Plugin p = (Plugin) plugins.Get( i );
				if( p.Initialized == true ) {
					Console.WriteLine( "Destroying plugin " + p.Name );
					p.Destroy();
				}
			}
		}
	}
}
