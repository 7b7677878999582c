/*
 * Holds one contact's user name, first and last name, email, network id, state, status and invite
 * status. It is filled by one of three constructors: from separate strings, from an IContact, or
 * from a CalmeTrovc.Contact. Only CurrentState can change after construction; every other value is
 * read-only.
 */
using System;
using DataModelBase.Beans;

namespace client.ui.helpers
{
	public class ContactHelper	
	{
		//variables holding info about a contact

		private string username_ = string.Empty;
		private string fname_ = string.Empty;
		private string lname_ = string.Empty;
		private string email_ = string.Empty;
		private string netID_ = string.Empty;
		/// <summary>
		/// Every constructor overwrites this default with the state it is given.
		/// </summary>
		private StateMember stMember_ = StateMember.Existent;
		private int status_ = 0;
		private int invstatus_ = 0;

		//invokes a new contactHelper instance

		public ContactHelper(string username, string fname, string lname, string email, string NetworkID, StateMember CurrentState)
		{
			// This constructor sets neither Status nor InviteStatus, so both stay 0.
			username_ = username ;
			fname_ = fname ;
			lname_ = lname ;
			email_ = email ;
			netID_ = NetworkID;
			stMember_ = CurrentState;
		}

		public ContactHelper( IContact contact, string NetworkID, StateMember CurrentState)
		{
			username_ = contact.UserID ;
			fname_ = contact.FirstName ;
			lname_ = contact.LastName ;
			email_ = contact.Email ;
			// Only this constructor fills Status, copying it from the contact together with the
			// invite status.
			status_ = contact.Status ;
			invstatus_ = contact.InviteStatus;
			netID_ = NetworkID;
			stMember_ = CurrentState;
		}

		public ContactHelper (CalmeTrovc.Contact contact, string NetworkID, StateMember CurrentState)
		{
			username_ = contact.username ;
			fname_ = contact.fname ;
			lname_ = contact.lname ;
			email_ = contact.email ;		
			// userStatus becomes the invite status through Convert.ToInt32; Status stays 0 here.
			invstatus_ = Convert.ToInt32(contact.userStatus);
			netID_ = NetworkID;
			stMember_ = CurrentState;
		}

		//Read only properties	
		public int Status
		{
			get
			{ 
				return status_ ;
			}
		}
		public int InviteStatus
		{
			get
			{ 
				return invstatus_ ;
			}
		}

		public string UserName 
		{
			get
			{ 
				return username_ ;
			}
		}

		public string LName
		{
			get
			{
				return lname_ ;
			}
		}
		public string Email
		{
			get
			{ 
				return email_ ;
			}
		}

		public string FName
		{
			get
			{ 
				return fname_ ;
			}
		}
		public string NetworkID
		{
			get 
			{
				return netID_;
			}
		}
		
		//Read and write property

		public StateMember CurrentState
		{
			get 
			{
				return stMember_;
			}
			set
			{
				// The check only skips assigning an equal value, so the result is the same as a
				// plain assignment.
				if (stMember_ != value)
					stMember_ = value;
			}
		}
	}
}
