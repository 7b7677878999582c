/*
 * Keeps one process-wide table of plugins, each created from an assembly whose file name is read
 * from configuration under a key. Initialize builds the single instance on its first call, and
 * that instance loads the plugin for PLUGINID.IM; Instance returns null until then. Later
 * LoadAssembly calls add more keys, and GetPlugin and IsPlugin read the table. Destroy calls each
 * plugin's Destroy and empties the table, yet Instance keeps returning the emptied manager.
 */
using System;
using System.Text;
using DataModelBase.plugin;


namespace utils.plugins
{
    public class PluginManager : IDisposable
    {
        public static PluginManager Instance
        {
            get
            {
                return pluginMngr;
            }
         }

         public static void Initialize()
         {
             if(pluginMngr==null)
                pluginMngr = new PluginManager();
         }

         /// <summary>
         /// Initialize must come first, since pluginMngr is otherwise null here.
         /// </summary>
         public static void Destroy()
         {
             pluginMngr.Dispose();
         }

        private static PluginManager pluginMngr = null;

        /// <summary>
        /// Maps each configuration key to one plugin instance. Hashtable returns null for a missing
        /// key, and IsPlugin and GetPlugin rely on that.
        /// </summary>
        System.Collections.Hashtable plugArray = new System.Collections.Hashtable();

        private PluginManager()
        {
            LoadAssembly(helpers.PLUGINID.IM);
        }
        #region LoadAssembly
        public void LoadAssembly(string key)
        {
            // The path is DefaultPath, a slash, then the file name configured for key. Any
            // failure, such as a missing file, an unloadable type or a plugin type without a
            // public parameterless constructor, lands in the catch and leaves key absent.
            try
            {
                //Load the assembly from the file/ The full name may need altering
                System.Reflection.Assembly assembly = 
                    System.Reflection.Assembly.LoadFrom(
                    string.Format("{0}/{1}",
                    helpers.ConfigurationManager.DefaultPath,
                    helpers.ConfigurationManager.GetString(key)) );
                //Get all the types contained in the class

                Type[] assemblyTypes = assembly.GetTypes();
                System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.DeclaredOnly |
                    System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance;


                System.Reflection.MethodInfo[] methods;
                /*Cycle through the types until one which implements an IPlugin interface
                * is encountered.
                */
                foreach (Type assemblyType in assemblyTypes)
                {
                    Type[] implementedInterfaces = assemblyType.GetInterfaces();

                    foreach (Type implementedInterface in implementedInterfaces)
                    {
                        // GetInterfaces includes inherited interfaces, so a type whose base class
                        // implements IPlugin also matches. Only the first matching type is used,
                        // and the method returns even when key already holds a plugin, so
                        // reloading a key never replaces its instance.
                        if (implementedInterface == typeof(IPlugin))
                        {
                            methods = assemblyType.GetMethods(flags);
                            if (plugArray[key] == null)
                                plugArray[key] = Activator.CreateInstance(assemblyType);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (helpers.ConfigurationManager.EnableConsole)
                    Console.WriteLine(ex.Message);
            }
        }
        #endregion

        #region GetPlugin
        /// <summary>
        /// Returns null for an unknown key, while a null key makes Hashtable throw
        /// ArgumentNullException.
        /// </summary>
        public IPlugin GetPlugin(string key)
        {
            return (IPlugin)(plugArray[key]);
        }
        #endregion

        #region IsPlugin
        public bool IsPlugin(string key)
        {
            if (plugArray[key] == null)
                return false;
            return true;
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            // If one plugin's Destroy throws, the remaining plugins are skipped and the table is
            // not cleared.
            foreach(IPlugin ip in plugArray.Values)
                ip.Destroy();
            plugArray.Clear();
        }
        #endregion
    }
}
