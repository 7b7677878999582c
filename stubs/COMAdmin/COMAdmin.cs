// Stand-in for the COM+ admin catalog (COMAdmin) and the SENS network event interface (SensEvents)
// as client.ui.ConnManager uses them: a transient subscription keeps its subscriber, and saving it
// connects the subscriber's ConnectionMade/ConnectionLost to the machine's network availability
// (System.Net.NetworkInformation.NetworkChange) in place of the SENS service.
using System;
using System.Collections;
using System.Net.NetworkInformation;

namespace SensEvents
{
	public struct SENS_QOCINFO
	{
		public uint dwSize;
		public uint dwFlags;
		public uint dwOutSpeed;
		public uint dwInSpeed;
	}

	public interface ISensNetwork
	{
		void ConnectionMade(string bstrConnection, uint ulType, ref SENS_QOCINFO lpQOCInfo);
		void ConnectionMadeNoQOCInfo(string bstrConnection, uint ulType);
		void ConnectionLost(string bstrConnection, uint ulType);
		void DestinationReachable(string bstrDestination, string bstrConnection, uint ulType, ref SENS_QOCINFO lpQOCInfo);
		void DestinationReachableNoQOCInfo(string bstrDestination, string bstrConnection, uint ulType);
	}
}

namespace COMAdmin
{
	public interface ICatalogObject
	{
		object get_Value(string name);
		void set_Value(string name, object value);
	}

	public interface ICatalogCollection
	{
		object Add();
		int SaveChanges();
	}

	public class COMAdminCatalogClass
	{
		private static Hashtable collections = new Hashtable();

		public object GetCollection(string name)
		{
			lock (collections)
			{
				if (collections[name] == null)
					collections[name] = new CatalogCollection();
				return collections[name];
			}
		}
	}

	internal class CatalogObject : ICatalogObject
	{
		private Hashtable values = new Hashtable();
		internal bool Saved;

		public object get_Value(string name)
		{
			return values[name];
		}

		public void set_Value(string name, object value)
		{
			values[name] = value;
		}
	}

	internal class CatalogCollection : ICatalogCollection
	{
		private const uint NETWORK_LAN = 1;
		private ArrayList items = new ArrayList();

		public object Add()
		{
			CatalogObject item = new CatalogObject();
			items.Add(item);
			return item;
		}

		/// <summary>
		/// Enabled network subscriptions not saved before start receiving the events they name.
		/// </summary>
		public int SaveChanges()
		{
			int saved = 0;
			foreach (CatalogObject item in items)
			{
				if (item.Saved)
					continue;
				item.Saved = true;
				saved++;
				SensEvents.ISensNetwork sink = item.get_Value("SubscriberInterface") as SensEvents.ISensNetwork;
				if (sink == null || !true.Equals(item.get_Value("Enabled")))
					continue;
				string method = (string)item.get_Value("MethodName");
				// Only a MethodName of ConnectionMade or ConnectionLost attaches a handler. Any
				// other name attaches nothing, including an empty one, which in COM+ events
				// subscribes to every method of the interface. The handlers attached here are
				// never detached.
				if (method == "ConnectionMade")
					NetworkChange.NetworkAvailabilityChanged += delegate(object sender, NetworkAvailabilityEventArgs e)
					{
						SensEvents.SENS_QOCINFO info = new SensEvents.SENS_QOCINFO();
						// The connection is always reported as "LAN" with type 1 here, whatever
						// adapter changed, where SENS passes the connection's own name and type.
						if (e.IsAvailable)
							sink.ConnectionMade("LAN", NETWORK_LAN, ref info);
					};
				else if (method == "ConnectionLost")
					NetworkChange.NetworkAvailabilityChanged += delegate(object sender, NetworkAvailabilityEventArgs e)
					{
						if (!e.IsAvailable)
							sink.ConnectionLost("LAN", NETWORK_LAN);
					};
			}
			return saved;
		}
	}
}
