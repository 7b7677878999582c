/*
 * Publishes LeafService as a singleton well-known remoting object over an HTTP channel on a fixed
 * port; this is the endpoint Client.Run connects to. Start first stops any channel it already
 * holds, so calling it again recreates the channel. Failure is logged and rethrown as the same
 * localized error that Client uses.
 */
using System;
using System.Collections;
using System.Text;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using DataModelBase.Beans;
using utils.helpers;

namespace client.services.LeafService
{
    public abstract class Server
    {
        private static HttpChannel httpChannel = null;

        public static void Start()
        {
            try
            {
                if (httpChannel != null)
                    Stop();

                IDictionary channelProperties = new Hashtable();
                channelProperties["port"] = 6888;
                // Binding to the loopback interface makes the service reachable only from
                // processes on this machine.
                channelProperties["bindTo"] = "127.0.0.1";

                httpChannel = new HttpChannel(channelProperties, null, null);

                ChannelServices.RegisterChannel(httpChannel);

                // Singleton mode sends every remote call to one shared LeafService instance.
                RemotingConfiguration.RegisterWellKnownServiceType(
                     typeof(client.services.LeafService.LeafService),
                    "client.services.LeafService",
                    WellKnownObjectMode.Singleton);
            }
            catch (Exception e)
            {
                utils.helpers.ConfigurationManager.ToConsole("When starting of service (checking of Leaf instance) throws exception - {0}", e.Message);
                throw new Exception(utils.helpers.ConfigurationManager.GetString("ERROR_USER_LOGGIN_ANOTHER_PROFILE"));
            }
        }

        public static void Stop()
        {
            try
            {
                ChannelServices.UnregisterChannel(httpChannel);
                httpChannel = null;
            }
            catch (Exception e)
            {
                utils.helpers.ConfigurationManager.ToConsole("When stoping of service (checking of Leaf instance) throws exception - {0}", e.Message);
            }
        }
    }
}
