/*
 * A per-node view of one peer connection keeps its state and current task, and mirrors changes
 * into the user's ReallyP2PConn counters in ReallyP2PConnMap. Because of that, the map must
 * already hold an entry for the user before IsVirtualConn or ConnTask changes the counters. Only
 * the user id and the virtual-connection flag are serialized.
 */
namespace client.ui.controls
{
	using System;
	using System.Runtime.Serialization;
	using DataModelBase.Beans;

	[Serializable]
	public class VirtualP2PConn : IVirtualP2PConn, ISerializable
	{
		/// <summary>
		/// Records whether this object's SOCKS attempt is counted in CountTryingP2PConn, so each
		/// increment is paired with one decrement.
		/// </summary>
		private int checkSumm = 0;
		private String userId = String.Empty;
		private Boolean isVrtConn = false;
		private P2PCONN_STATE connState = P2PCONN_STATE.NONE;
		private P2PCONN_TASK connTask = P2PCONN_TASK.NONE;
		private P2PCONN_STATUS connStatus = P2PCONN_STATUS.CONNECTED;

		public VirtualP2PConn(string userId)
		{
			this.userId = userId;
		}

		protected VirtualP2PConn(SerializationInfo info, StreamingContext context)
		{
			// isVrtConn is set directly, so restoring does not touch the map's counters; state,
			// task and status return to their defaults.
			userId = info.GetString("UserId");
			isVrtConn = info.GetBoolean("IsVirtualConn");
		}

		#region IVirtualP2PConn Members

		public P2PCONN_STATUS ConnStatus
		{
			get { return connStatus; }
			set { if (connStatus != value) { connStatus = value;} }
		}

		public bool IsVirtualConn
		{
			get { return isVrtConn; }
			set
			{
				// Only a real change moves CountVirtualP2PConn, by +1 on becoming true and -1 on
				// becoming false.
				if (isVrtConn != value && value != false)
				{
					ReallyP2PConnMap.GetConn(userId).CountVirtualP2PConn++;
				}
				else if (isVrtConn != value && value == false)
				{
					ReallyP2PConnMap.GetConn(userId).CountVirtualP2PConn--;
				}
				isVrtConn = value;
			}
		}

		public P2PCONN_STATE ConnState
		{
			get { return connState; }
			set { connState = value; }
		}

		public P2PCONN_TASK ConnTask
		{
			get { return connTask; }
			set
			{
				// Trace: NONE to START_SOCKS adds 1, START_SOCKS to START_TURN subtracts 1,
				// START_TURN to START_SOCKS adds 1, and START_SOCKS to NONE subtracts 1. Every
				// other transition, such as START_TURN to NONE, leaves the count unchanged.
				if (value == P2PCONN_TASK.START_SOCKS && connTask == P2PCONN_TASK.NONE && checkSumm == 0)
				{
					ReallyP2PConnMap.GetConn(userId).CountTryingP2PConn += 1;
					checkSumm = 1;
				}
				else if (value == P2PCONN_TASK.START_SOCKS && connTask == P2PCONN_TASK.START_TURN && checkSumm == 0)
				{
					ReallyP2PConnMap.GetConn(userId).CountTryingP2PConn += 1;
					checkSumm = 1;
				}
				else if (value == P2PCONN_TASK.START_TURN && connTask == P2PCONN_TASK.START_SOCKS && checkSumm == 1)
				{
					ReallyP2PConnMap.GetConn(userId).CountTryingP2PConn -= 1;
					checkSumm = 0;
				}
				else if (value == P2PCONN_TASK.NONE && connTask == P2PCONN_TASK.START_SOCKS && checkSumm == 1)
				{
					ReallyP2PConnMap.GetConn(userId).CountTryingP2PConn -= 1;
					checkSumm = 0;
				}
				connTask = value;
			}
		}

		#endregion

		#region IVirtualP2PConn Members

		public void SetConnState(P2PCONN_STATE connstate)
		{
			// States other than P2P and NONE leave IsVirtualConn unchanged.
			if (connstate == P2PCONN_STATE.P2P)
			{
				IsVirtualConn = true;
			}
			if (connstate == P2PCONN_STATE.NONE)
			{
				IsVirtualConn = false;
			}
			connState = connstate;
		}

		#endregion

		#region ISerializable Members

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("UserId", userId);
			// The flag is written as a string, which the deserializing constructor reads with
			// GetBoolean.
			info.AddValue("IsVirtualConn", IsVirtualConn.ToString());
		}
		#endregion
	}
}
