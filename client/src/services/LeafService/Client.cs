/*
 * Connects to the LeafService singleton that Server publishes on this machine and calls
 * SetFocusWindow on it, which posts an InstanceAlreadyRunning message to that instance's main
 * form. Any failure is logged and rethrown as the localized error about another profile being
 * logged in.
 */
using System;
using System.Runtime.Remoting;
using DataModelBase.Beans;
using utils.helpers;

namespace client.services.LeafService
{
    public abstract class Client
    {
        public static void Run()
        {
            try
            {
                ILeafService leaf =
                    (ILeafService) Activator.GetObject(typeof (ILeafService),
                                                       "http://127.0.0.1:6888/client.services.LeafService");

                leaf.SetFocusWindow();
            }
            catch (Exception e)
            {
                utils.helpers.ConfigurationManager.ToConsole("When running of client (checking of Leaf instance) throws exception - {0}", e.Message);
                throw new Exception(utils.helpers.ConfigurationManager.GetString("ERROR_USER_LOGGIN_ANOTHER_PROFILE"));
            }
        }
    }
}
