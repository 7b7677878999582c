/*
 * Holds a network's id, name, auto-connect flag and membership state for the UI, built either from
 * raw values or from an INetwork bean.
 */
namespace client.ui.helpers {
    using System.Windows.Forms;

	public class NetworkHelper {

		// Network information
        private string id_;
		private string name_;
		/// <summary>
		/// Stays false when built from name and id; only the INetwork constructor copies a value
		/// in.
		/// </summary>
		private bool autoConnect_ = false;
		/// <summary>
		/// Both constructors replace this default.
		/// </summary>
		private StateMember stMember_ = StateMember.Existent;
		
		public NetworkHelper(string name, string id, StateMember CurrentState) {
			this.id_ = id;
			this.name_ = name;
			this.stMember_ = CurrentState;
		}

        public NetworkHelper(DataModelBase.Beans.INetwork network,
                             StateMember CurrentState) {
            this.id_ = network.NetID;
			this.name_ = network.NetworkName;
            this.stMember_ = CurrentState;
            this.autoConnect_ = network.AutoConnect;
		}
        
        public string ID { get { return this.id_; } }
		public string Name { get { return name_; } set { name_ = value; } }
		public bool AutoConnect { get { return autoConnect_; }
			                      set { autoConnect_ = value; } }
		public StateMember CurrentState { get { return stMember_; } 
			                              // The guarded write ends with the same value a plain
			                              // assignment would.
			                              set { if (stMember_ != value) 
						                                stMember_ = value; } }
	}
}
