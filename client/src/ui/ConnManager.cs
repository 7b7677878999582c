/*
 * Registers this object in the COM+ catalog as a transient subscriber to five network events, then
 * reacts to two of them. The constructor adds one subscription per event name through
 * SubscribeToEvent. A connection-made event posts an auto-connection message to the main window
 * only while the state is TURN_ON. The state starts as TURN_OFF, so ChangeState(TURN_ON) must be
 * called before those messages appear. A connection-lost event always records a connection error
 * state.
 */
using System;
using COMAdmin;
using utils.helpers;
namespace client.ui
{
    public class ConnManager : SensEvents.ISensNetwork
    {
        private ICatalogCollection subCollection;
        private COMAdminCatalogClass comAdmin = new COMAdminCatalogClass();
        private EventState state = EventState.TURN_OFF;
        public ConnManager()
        {
            try
            {
                // Subscriptions go into the transient collection because each one holds a
                // reference to this live object rather than a class to create.
                subCollection =
                    (ICatalogCollection) comAdmin.GetCollection("TransientSubscriptions");
                SubscribeToEvent(subCollection, "ConnectionMade");
                SubscribeToEvent(subCollection, "ConnectionLost");
                SubscribeToEvent(subCollection, "ConnectionMadeNoQOCInfo");
                SubscribeToEvent(subCollection, "DestinationReachable");
                SubscribeToEvent(subCollection, "DestinationReachableNoQOCInfo");

            } //end try
            catch(Exception ex)
            {
				// Any failure is only logged, so the object can exist with some, all or none of
				// the five subscriptions in place and the caller never sees the exception.
				ConfigurationManager.ToConsole(
					"******* When initializing SensNetConn there occured exception (Method - Constructor(...): {0} ********", 
					new string[1] {ex.Message}); 
            } //end catch

        }
        public void ChangeState(EventState newstate)
        {
            state = newstate;
        }
        #region SensNetwork
        void SensEvents.ISensNetwork.ConnectionMade(string bstrConnection, uint ulType, ref SensEvents.SENS_QOCINFO lpQOCInfo)
        {
            // Events that arrive while the state is TURN_OFF are dropped, not queued.
            if(state == EventState.TURN_ON)
            {
                ((MainForm)LeafClientApp.MainWindow).UpdateBInvoke(new helpers.UIEventArgs((int)Messages.AutoConnectionToNetwork));
            }

        }

        void SensEvents.ISensNetwork.ConnectionLost(string bstrConnection, uint ulType)
        {
            // Unlike ConnectionMade, this runs whatever the state is.
            helpers.STM.SetState(helpers.TYPE_ERROR.CONNECTION | helpers.TYPE_ERROR.NET_CONN);
            
        }

        void SensEvents.ISensNetwork.ConnectionMadeNoQOCInfo(string bstrConnection, uint ulType)
        {
        }

        void SensEvents.ISensNetwork.DestinationReachable(string bstrDestination, string bstrConnection, uint ulType, ref SensEvents.SENS_QOCINFO lpQOCInfo)
        {
        }

        void SensEvents.ISensNetwork.DestinationReachableNoQOCInfo(string bstrDestination, string bstrConnection, uint ulType)
        {
        }

        #endregion SensNetwork
        /// <summary>
        /// Each call adds and saves one entry, so calling it twice with the same method name yields
        /// two subscriptions.
        /// </summary>
        private void SubscribeToEvent(
            ICatalogCollection subCollection,
            string methodName
            )
        {
            // Create a new subscription
            ICatalogObject sub = (ICatalogObject) subCollection.Add();
            sub.set_Value (
                "EventCLSID",
                "{D5978620-5B9F-11D1-8DD2-00AA004ABD5E}"
                );
            sub.set_Value (
                "Name",
                "Subscription to " + methodName + " event"
                );
            sub.set_Value (
                "MethodName",
                methodName
                );
            // Passing this makes the catalog call this instance's interface method named by
            // MethodName.
            sub.set_Value (
                "SubscriberInterface",
                this
                );
            sub.set_Value (
                "Enabled",
                true
                );
            sub.set_Value (
                "PerUser",
                true
                );
            // Save subscriptions into temporary subscription collection
            subCollection.SaveChanges ();
        }
    }
}
