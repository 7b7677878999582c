/*
 * Keeps a set of local shares stored as XML files under DefaultPath/shares/list, and trades share,
 * connection, chat and Xbox state with peers over a line-based text protocol. The constructor
 * loads share types and shares from disk. AddShare, RemoveShare and the Allow/Disallow methods
 * keep the in-memory collection and the per-share files in step. Outgoing requests are built by
 * the GetRequest methods and sent through UserConnection. Incoming text goes to Response, which
 * splits it into CRLF-terminated records, dispatches on each record's first '|' field and returns
 * the joined replies. Results reach the host through the callback delegate as a Hashtable keyed by
 * typeCallback.
 */
using System;
using System.IO;
using System.Xml;
using System.Threading;
using System.Collections;
using System.Windows.Forms;
using System.Net.Sockets;
using DataModelBase.Beans;
using DataModelBase.Beans.Colections;
using utils.helpers;
using Leaf.ThreadPool;

namespace ShareManager.p2p.Share
{
	/// <summary>
	/// Each record in the protocol is a command followed by '|'-separated fields. Plain fields are
	/// key=value. Share descriptions are BODY$ fields whose '+'-separated parts are key~value.
	/// </summary>
	public class ShareManager
	{
		/// <summary>
		/// Passed to each new ServerThread together with m_StoppedThread. StopServer sets this
		/// event to ask a running thread to end.
		/// </summary>
		private ManualResetEvent m_StopThread;
		private ManualResetEvent m_StoppedThread;

		/// <summary>
		/// Local shares, filled from disk at construction. GetShares() hands out this same
		/// instance.
		/// </summary>
		private ShareCollection shares = new ShareCollection(false);
		/// <summary>
		/// Share types keyed by the ToString of their Type, loaded from shares/config/types.
		/// </summary>
		private Hashtable hashShareTypes = new Hashtable();
		private string defaultPath = "";
		private string appData = "";
		private string username = "";

		private ServerThread server = null;
		/// <summary>
		/// Maps a remote userId to a ShareCollection holding that user's shares across all
		/// networks. Each entry carries its own NetId. Writes go through ChangeRemoteSharesList
		/// under the table's SyncRoot lock.
		/// </summary>
		private Hashtable remShares = new Hashtable();
		/// <summary>
		/// Invoked with a single Hashtable argument. The Hashtable's typeCallback key names the
		/// event, and the other keys depend on that event.
		/// </summary>
		private Delegate callback = null;

		private NetworkCollection networks = new NetworkCollection();
		/// <summary>
		/// Maps a remote userId to the string array parsed from the game field of that user's last
		/// RESPONSE. Entries are dropped on DISCONNECT and by StopServer.
		/// </summary>
		private Hashtable games = new Hashtable();
		/// <summary>
		/// Placed in the third slot of the game info that this side sends in RESPONSE records.
		/// </summary>
		private string FBNetId = "";
		
		/// <summary>
		/// Reads LocalSettings, ApplicationData and Username from data. DefaultPath has to be set
		/// before LoadShareTypes and LoadShares run, because both build their paths from it.
		/// UserConnection is given this instance only after loading and event creation, so the
		/// manager is fully built when it is handed over.
		/// </summary>
		public ShareManager(Hashtable data, Delegate callback)
		{
			this.DefaultPath = (string)data["LocalSettings"];
			this.appData = (string)data["ApplicationData"];
			this.Username = (string)data["Username"];
			this.callback = callback;

			LoadShareTypes();
			LoadShares();

			//Initilize ManualResetEvent Objects
			this.m_StoppedThread = new ManualResetEvent(false);
			this.m_StopThread = new ManualResetEvent(false);

			UserConnection.Initilize(this);
		}

		private void LoadShareTypes()
		{
			try
			{
				// Every file in the types folder is expected to be a ShareType XML document. Any
				// failure, including a missing folder, ends the loop, and types already added are
				// kept.
				string[] filesPath = Directory.GetFiles(string.Format("{0}/{1}", DefaultPath, "shares/config/types"));

				for(int j = 0 ; j < filesPath.Length ; j++)
				{                    
					ShareType sh = new ShareType();
					XmlDocument document = new XmlDocument();

					document.Load(filesPath[j]);
					sh = new ShareType();

					sh.fromXml(document.OuterXml);
					// Hashtable.Add throws on a duplicate key. So a second file with the same type
					// stops loading the remaining type files, through the catch below.
					this.hashShareTypes.Add(sh.Type.ToString(), sh);
				}
			}
			catch(Exception ex)
			{
				ConfigurationManager.ToConsole("******* When initializing ShareManager there occured exception (Method - LoadShareTypes(...): {0} ********", ex.Message);
			}
		}

		public void LoadShares()
		{
			try
			{
				Share share = null;
				string[] folders = Directory.GetDirectories(string.Format("{0}/{1}",DefaultPath, "shares/list"));

				for (int i = 0; i < folders.Length; i++)
				{
					string[] subfolder = Directory.GetDirectories(folders[i]);

					for (int j = 0; j < subfolder.Length; j++)
					{
						string[] filesPath = Directory.GetFiles(subfolder[j]);

						for(int f = 0 ; f < filesPath.Length ; f++)
						{
							// The last path segment is compared with ShareTypes names. For
							// example, a folder ending in XBOX yields an XboxShare.
							if(ShareTypes.SharedFolder.ToString() == this.GetNameFolder(folders[i]))
								share = new FileShare();
							else if( ShareTypes.XBOX.ToString() == this.GetNameFolder(folders[i]))
								share = new XboxShare();
							else if( ShareTypes.WINDOWS_MEDIA.ToString() == this.GetNameFolder(folders[i]))
								share = new WindowsMediaShare();

							XmlDocument document = new XmlDocument();
							document.Load(filesPath[f]);

							if(!document.OuterXml.Equals("") && document.DocumentElement.Name == "Share")
							{
								share.fromXml(document.OuterXml);

								// Access lists are stored next to the share as <NetId>access.xml,
								// with no separator between the two parts. For example, NetId n1
								// gives n1access.xml.
								string fileAccess = string.Format("{0}/{1}{2}",subfolder[j], ((IShare)share).NetId, "access.xml");
								if(File.Exists(fileAccess))
								{
									document.Load(fileAccess);
									share.Alist.fromXml(document.OuterXml);
								}
                                
								this.shares.Add(share);
							}
						}
					}
				}

			}
			catch(Exception ex)
			{
				ConfigurationManager.ToConsole("******* When initializing ShareManager there occured exception (Method - LoadShares(...): {0} ********", ex.Message);
			}
		}

		#region Public members
		public string Username
		{
			get{return this.username;}
			set{this.username = value;}
		}

		public string DefaultPath
		{
			get{return this.defaultPath;}
			set{this.defaultPath = value;}
		}

		internal ShareCollection Shares
		{
			get{return this.shares;}
		}
		
		public Hashtable HashShareTypes
		{
			get{return this.hashShareTypes;}
		}
		#endregion
		
		public void SetFBnetwork(string fbnetId)
		{
			this.FBNetId = fbnetId;
		}
		
		/// <summary>
		/// Both events are reset first so that a stop signal left over from an earlier StopServer
		/// does not apply to the new thread.
		/// </summary>
		public void StartServer(Delegate callback)
		{
			this.m_StopThread.Reset();
			this.m_StoppedThread.Reset();
			this.server = new ServerThread(m_StopThread, m_StoppedThread, callback);
		}

		/// <summary>
		/// Only signals the thread while it is alive. Connections and every remote table are then
		/// cleared whether or not a server was running.
		/// </summary>
		public void StopServer()
		{
			if(server != null && server.IsAlive)
				m_StopThread.Set();
				
			UserConnection.CloseAll();
			this.remShares.Clear();
			this.networks.Clear();
			this.games.Clear();
		}

		/// <summary>
		/// Returns a new collection holding only the given user's remote shares on netId. It is
		/// empty when the user has no entry.
		/// </summary>
		public ShareCollection GetRemoteShares(string userId, string netId)
		{
			ShareCollection hat = new ShareCollection(false);

			if(remShares[userId] == null)
				return hat;

			foreach(IShare share in (ShareCollection)remShares[userId])
				if(share.NetId == netId)
					hat.Add(share);

			return hat;
		}

		#region Shares manipulatation
		/// <summary>
		/// Adds the share to memory first, then writes its files. File errors are swallowed inside
		/// AddShareToXml, so the in-memory add stands even when writing fails.
		/// </summary>
		public void AddShare(Share share)
		{
			this.shares.Add(share);
			AddShareToXml(share);
		}

		public void RemoveShare(Share share)
		{
			this.shares.Remove(share);
			RemoveShareFromXml(share);
		}

		public void RemoveAllShares()
		{
			this.shares.Clear();
			ClearShareXml();
		}

		/// <summary>
		/// Returns the live collection, not a copy. Changes made by the caller bypass the XML
		/// files.
		/// </summary>
		public ShareCollection GetShares()
		{
			return this.shares;
		}
		
		public ShareCollection GetShares(string netId)
		{
			ShareCollection hat = new ShareCollection(false);
			foreach(Share share in shares)
				if(((IShare)share).NetId == netId)
					hat.Add(share);

			return hat;
		}

		public ShareCollection GetShares(string netId, int type)
		{
			ShareCollection hat = new ShareCollection(false);
			foreach(Share share in shares)
				if(((IShare)share).NetId == netId && share.Type == type)
					hat.Add(share);

				return hat;
		}
		
		/// <summary>
		/// Selects shares whose access list contains the given name. CreateResponseString uses this
		/// to decide what a requesting peer may see.
		/// </summary>
		public ShareCollection GetSharesByUserName(string username)
		{
			ShareCollection hat = new ShareCollection(false);
			foreach(Share share in shares)
				if(share.Alist.Contains(username))
					hat.Add(share);

			return hat;
		}

		public ICollection GetAllowShare(Share share)
		{
			return share.Alist.Accesses;
		}

		/// <summary>
		/// Rewrites &lt;NetId&gt;access.xml under shares/list/&lt;Type&gt;/&lt;Name&gt; after
		/// adding the user. VerifyFile deletes the old file first. It returns false, changing
		/// nothing, when the share folder does not exist. When the Type/Name guard fails, nothing
		/// is changed and true is still returned.
		/// </summary>
		public bool AllowShare(Share share, string username)
		{
			string path = string.Format("{0}/{1}/{2}", DefaultPath, "shares/list", share.Type);
            
			if(share != null && share.Type != ShareTypes.NONE && share.Name != null)
			{
				string shareRootPath = string.Format("{0}/{1}",path,share.Name);
				string fileAccessName = string.Format("{0}/{1}{2}",shareRootPath, share.NetId,"access.xml");

				if( !this.VerifyFile(shareRootPath, fileAccessName) )
					return false;

				// The user is added only after the folder check passes, so a false result never
				// leaves memory ahead of disk.
				share.Alist.Add(username);
				this.CreateXml(fileAccessName, share.Alist.toXml());
			}

			return true;
		}
		
		/// <summary>
		/// Same path logic as AllowShare, but removes the user from the access list before
		/// rewriting the file.
		/// </summary>
		public bool DisallowShare(Share share, string username)
		{
			string path = string.Format("{0}/{1}/{2}", DefaultPath, "shares/list", share.Type);
            
			if(share != null && share.Type != ShareTypes.NONE && share.Name != null)
			{
				string shareRootPath = string.Format("{0}/{1}",path,share.Name);
				string fileAccessName = string.Format("{0}/{1}{2}",shareRootPath, share.NetId,"access.xml");
                
				if( !this.VerifyFile(shareRootPath, fileAccessName) )
					return false;

				share.Alist.Remove(username);
				this.CreateXml(fileAccessName, share.Alist.toXml());
			}

			return true;
		}

		/// <summary>
		/// Same path logic as AllowShare, but empties the access list and writes the empty list
		/// back to disk.
		/// </summary>
		public bool DisallowAllShare(Share share)
		{
			string path = string.Format("{0}/{1}/{2}", DefaultPath, "shares/list", share.Type);
            
			if(share != null && share.Type != ShareTypes.NONE && share.Name != null)
			{
				string shareRootPath = string.Format("{0}/{1}",path,share.Name);
				string fileAccessName = string.Format("{0}/{1}{2}",shareRootPath, share.NetId,"access.xml");

				if( !this.VerifyFile(shareRootPath, fileAccessName) )
					return false;

				share.Alist.Clear();
				this.CreateXml(fileAccessName, share.Alist.toXml());
			}

			return true;
		}
		
		/// <summary>
		/// Returns false when rootPath is missing. Otherwise it deletes nameFile if present, so the
		/// caller writes a fresh file, and returns true. Any IO exception also gives false.
		/// </summary>
		private bool VerifyFile(string rootPath, string nameFile)
		{
			try
			{
				if(!Directory.Exists(rootPath))
					return false;
			
				if(File.Exists(nameFile))
					File.Delete(nameFile);

				return true;
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// Writes only when a type folder named after share.Type already exists under shares/list.
		/// The share's own folder is created if needed. Both &lt;NetId&gt;share.xml and
		/// &lt;NetId&gt;access.xml are then rewritten from the share's current state. Errors are
		/// swallowed.
		/// </summary>
		private void AddShareToXml(Share share)
		{
			try
			{
				string[] folders = Directory.GetDirectories(string.Format("{0}/{1}",DefaultPath, "shares/list"));
				for (int i = 0; i < folders.Length; i++)
				{
					if(share.Type.ToString() == this.GetNameFolder(folders[i]))
					{
						string shareRootPath = string.Format("{0}/{1}", folders[i],share.Name);
						
						if(!Directory.Exists(shareRootPath))
							Directory.CreateDirectory(shareRootPath);

						string fileShareName = string.Format("{0}/{1}{2}",shareRootPath, ((IShare)share).NetId, "share.xml");
						string fileAccessName = string.Format("{0}/{1}{2}",shareRootPath, ((IShare)share).NetId, "access.xml");
						
						if( this.VerifyFile(shareRootPath, fileShareName) )
							this.CreateXml(fileShareName, share.toXml());

						if( this.VerifyFile(shareRootPath, fileAccessName) )
							this.CreateXml(fileAccessName, share.Alist.toXml());
					}
				}
			}
			catch
			{;}
		}
		
		/// <summary>
		/// Deletes the two files for this NetId. The share folder is removed only if it is then
		/// empty, because shares with the same name on other networks keep their files in the same
		/// folder.
		/// </summary>
		private void RemoveShareFromXml(Share share)
		{
			try
			{
				string[] folders = Directory.GetDirectories(string.Format("{0}/{1}",DefaultPath, "shares/list"));
				for (int i = 0; i < folders.Length; i++)
				{
					if(share.Type.ToString() == this.GetNameFolder(folders[i]))
					{
						string shareRootPath = string.Format("{0}/{1}", folders[i],share.Name);

						if(Directory.Exists(shareRootPath))
						{						
							string fileShareName = string.Format("{0}/{1}{2}", shareRootPath, ((IShare)share).NetId, "share.xml");
							string fileAccessName = string.Format("{0}/{1}{2}",shareRootPath, ((IShare)share).NetId, "access.xml");

							this.VerifyFile(shareRootPath, fileShareName);
							this.VerifyFile(shareRootPath, fileAccessName);

							if(Directory.GetFiles(shareRootPath).Length == 0)
								Directory.Delete(shareRootPath);
						}	
					}
				}
			}
			catch
			{;}
		}

		/// <summary>
		/// Recursively deletes every share folder inside every type folder. The type folders
		/// themselves stay, so AddShareToXml can still find them later.
		/// </summary>
		private void ClearShareXml()
		{
			try
			{
				foreach (string folderRoot in Directory.GetDirectories(string.Format("{0}/{1}",DefaultPath, "shares/list")))
				{
					string[] folders = Directory.GetDirectories(folderRoot);

					for (int i = 0; i < folders.Length; i++)
						if(Directory.Exists(folders[i]))
							Directory.Delete(folders[i],true);
				}
			}
			catch
			{;}
		}
		
		/// <summary>
		/// The text is parsed before the writer is created, so text that does not parse never opens
		/// or truncates the target file. A null encoding makes XmlTextWriter write UTF-8. All
		/// errors are swallowed, and the writer is closed in finally.
		/// </summary>
		private void CreateXml(string path, string innerXml)
		{
			XmlTextWriter document = null;

			XmlDocument sourceDoc = new XmlDocument();
            
			try
			{
				sourceDoc.LoadXml(innerXml);
                
				document = new XmlTextWriter(path,null);
				sourceDoc.WriteContentTo(document);
			}
			catch{;}
			finally
			{
				if(document != null)
					document.Close();
			}
		}

		/// <summary>
		/// Scans backwards for the last DirectorySeparatorChar and returns the text after it. For
		/// example, a path ending in "\XBOX" gives "XBOX". Index 0 is never checked, so a path with
		/// no separator, or with one only at the start, is returned whole.
		/// </summary>
		private string GetNameFolder(string path)
		{
			int delim = -1;

			for(int i = path.Length -1; i > 0; i-- )
			{
				delim = path.IndexOf(Path.DirectorySeparatorChar, i, 1);
				if(delim != -1)
					break;
			}

			return path.Substring(delim + 1);
		}
		#endregion
		
		#region Networking
		/// <summary>
		/// Holds the networks SyncRoot while changing the collection. PulseAll wakes any thread
		/// waiting on that lock before it is released.
		/// </summary>
		public void AddNetwork(INetwork network)
		{
			try
			{
				Monitor.Enter(networks.SyncRoot);
				networks.Add(network);
			}
			finally
			{
				Monitor.PulseAll(networks.SyncRoot);
				Monitor.Exit(networks.SyncRoot);
			}
		}
		
		public void RemoveNetwork(INetwork network)
		{
			try
			{
				Monitor.Enter(networks.SyncRoot);
				networks.Remove(network);
			}
			finally
			{
				Monitor.PulseAll(networks.SyncRoot);
				Monitor.Exit(networks.SyncRoot);
			}
		}

		public void InitilizeConnection(string hostName)
		{
			UserConnection.InitilizeConnection(hostName);
		}

		public void CloseConnection(string hostName)
		{
			UserConnection.Close(hostName);
		}
		
		/// <summary>
		/// Sends a GET for netId. The peer answers with a RESPONSE record, which Response hands to
		/// GetSharesFromString.
		/// </summary>
		public void BeginInitilizeData(string hostName, string netId)
		{
			UserConnection.SendData(hostName, this.GetRequestGet(netId));
		}
		
		public void SendNotification(string hostName, string netId)
		{
			UserConnection.SendData(hostName, this.GetRequestChanged(netId));
		}
		
		/// <summary>
		/// Unlike the other senders, this one treats a false result from SendData as a failure and
		/// throws.
		/// </summary>
		public void ConnectToNetwork(string hostName, string netId)
		{
			if(!UserConnection.SendData(hostName, this.GetRequestConnect(netId)))
			{
				throw new Exception("Hostname is wrong");
			}
		}

		public void DisconnectFromNetwork(string hostName, string netId)
		{
			UserConnection.SendData(hostName, this.GetRequestDisconnect(netId));
		}

		public void ConnectToXbox(string hostName, string netId)
		{
			UserConnection.SendData(hostName, this.GetRequestConnectToXbox(netId));
		}

		public void DisconnectFromXbox(string hostName, string netId)
		{
			UserConnection.SendData(hostName, this.GetRequestDisconnectFromXbox(netId));
		}
		
		/// <summary>
		/// Reports to a peer that the member userId has joined or left the Xbox share on netId,
		/// depending on isConnect.
		/// </summary>
		public void NotifyFromXbox(string hostName, string netId, string userId, bool isConnect)
		{
			UserConnection.SendData(hostName, GetRequestOnDisconnectedFromXbox(netId, userId, isConnect));
		}

		public void SendMessageToChat(string hostName, string message)
		{
			UserConnection.SendData(hostName, GetRequestChat(message));
		}
		
		public string[] GetGameInfo(string userid)
		{
			return (string[])games[userid];
		}

		#region GetRequest
		private string GetRequestChanged(string NetId)
		{
			return "CHANGED|network="+NetId+"|"
				+"userId="+Username+"\r\n";
		}
		
		/// <summary>
		/// For example, NetId n1 and Username bob give "GET|network=n1|userId=bob|game=\r\n". The
		/// empty game field is enough to make the receiver's IsGame true, so the reply carries game
		/// info.
		/// </summary>
		private string GetRequestGet(string NetId)
		{
			return "GET|network="+NetId+"|"
				+"userId="+Username+"|"
				+"game=\r\n";
		}
		
		private string GetRequestConnect(string NetId)
		{
			return "CONNECT|network="+NetId+"|"
				+"userId="+Username+"\r\n";
		}
		
		private string GetRequestDisconnect(string NetId)
		{
			return "DISCONNECT|network="+NetId+"|"
				+"userId="+Username+"\r\n";
		}

		private string GetRequestConnectToXbox(string NetId)
		{
			return "XBOXCONNECT|network="+NetId+"|"
				+"userId="+Username+"\r\n";
		}

		private string GetRequestDisconnectFromXbox(string NetId)
		{
			return "XBOXDISCONNECT|network="+NetId+"|"
				+"userId="+Username+"\r\n";
		}
		
		private string GetRequestOnDisconnectedFromXbox(string NetId, string userId, bool isConnect)
		{
			if(!isConnect)
				return "XBOXDISCONNECTEDTOSERVER|network="+NetId+"|"
					+ "userId=" + Username +"|"
					+"member="+userId +"\r\n";
			else
				return "XBOXCONNECTEDTOSERVER|network="+NetId+"|"
					+ "userId=" + Username +"|"
					+"member="+userId +"\r\n";
		}
		
		/// <summary>
		/// The message is placed after BODY$ unescaped. A '|' inside it survives because
		/// GetMessageBody rejoins the fields, but a CRLF would split it into separate records.
		/// </summary>
		private string GetRequestChat(string message)
		{
			return "MESSAGE|userId="+Username+"|"
					+"BODY$"+message+"\r\n";
		}
		#endregion
		
		#region  CommString
		/// <summary>
		/// Forwards a connection error to the host as a ConnectionError callback carrying the host
		/// name and error code.
		/// </summary>
		public void OnError(string hostName, int errortype)
		{
			Hashtable hash = new Hashtable();

			hash["typeCallback"] = "ConnectionError";
			hash["hostName"] = hostName;
			hash["errortype"] = errortype;

			if(callback != null)
				callback.DynamicInvoke(new Object[] {hash});
		}

		/// <summary>
		/// Handles one block of received text and returns the reply text, which may be empty. For
		/// example, "CONNECT|network=n1|userId=amy\r\n" goes to ConnectResponse. That gives
		/// "CONNECTED|userId=bob|network=n1\r\n" when amy is an accepted, online contact on n1.
		/// Replies for several records are concatenated in order, and commands that need no answer
		/// add an empty string.
		/// </summary>
		public string Response(string incomstring)
		{
			ConfigurationManager.ToConsole(string.Format("Request string: {0}", incomstring));
			string outcomstring = "";

			if(incomstring.Trim().Length == 0)
				return outcomstring;

			ArrayList array = new ArrayList();
			// Only text ending in CRLF forms records. A trailing fragment without CRLF is dropped.
			SplitIncomString(incomstring, ref array);

			string[] resultArray;
			foreach(String inString in array)
			{
				resultArray = inString.Split('|');
				string currResutl = resultArray[0];

				switch(currResutl)
				{
					case "MESSAGE" : // message required
						OnMessage(resultArray);
						outcomstring += NoneResponse();
						break;
					case "GET" :
						outcomstring += GetResponse(resultArray);
						break;
					case "CHANGED" :
						outcomstring += ChangeResponse(resultArray);
						break;
					case "CONNECT" :
						outcomstring += ConnectResponse(resultArray);
						break;
					case "DISCONNECT" :
						// The reply is built, and the user's game info removed, before the host is
						// notified of the disconnect.
						outcomstring += DisconnectResponse(resultArray);
						OnDisconnect(resultArray, true);	// from incoming connection.
						break;
					case "RESPONSE" :
						outcomstring += NoneResponse();
						GetSharesFromString(resultArray);
						break;
					case "CONNECTED" :
						outcomstring += NoneResponse();
						OnConnect(resultArray, false);		// from outcoming connection.
						break;
					case "DISCONNECTEDONCONNECT" :
						outcomstring += NoneResponse();
						OnDisconnect(resultArray, false);   // from outcoming connection.
						break;
					case "DISCONNECTEDONDISCONNECT" :
						outcomstring += DisconnectedResponse(resultArray);
						break;
					case "XBOXCONNECT" :
						outcomstring += XboxConnectResponse(resultArray);
						break;
					case "XBOXDISCONNECT" :
						outcomstring += NoneResponse();
						OnXboxDisconect(resultArray);
						break;
					case "XBOXCONNECTED" :
						outcomstring += NoneResponse();
						OnXboxConnectedForMe(resultArray);
						break;
					case "XBOXDISCONNECTEDTOSERVER" :
						outcomstring += NoneResponse();
						OnXboxDisconnected(resultArray);
						break;
					case "XBOXCONNECTEDTOSERVER" :
						outcomstring += NoneResponse();
						OnXboxConnected(resultArray);
						break;
					default :
						outcomstring += NoneResponse();
						break;
				}
			}
			ConfigurationManager.ToConsole(string.Format("Response string: {0}", outcomstring));
			return outcomstring;
		}

		/// <summary>
		/// Recursively takes text up to each CRLF and skips empty records. For example,
		/// "A\r\n\r\nB\r\nC" yields A and B, while C has no terminator and is dropped.
		/// </summary>
		private void SplitIncomString(string incomstring, ref ArrayList array)
		{
			int indx = incomstring.IndexOf("\r\n");
			if((indx) != -1)
			{
				string currReq = incomstring.Substring(0, indx);
				if(currReq.Length > 0)
					array.Add(currReq);

				if(incomstring.Length > 2)
					SplitIncomString(incomstring.Substring(indx+2), ref array);
			}
		}

		/// <summary>
		/// Drops the command field and raises a ChatMessage callback with the sender and the
		/// message body.
		/// </summary>
		private void OnMessage(string[] dataArray)
		{
			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);
			
			string userId = GetUser(curArray);
			string message = GetMessageBody(curArray);
			
			Hashtable hash = new Hashtable();
			
			hash["typeCallback"] = "ChatMessage";
			hash["userId"] = userId;
			hash["message"] = message;

			if(callback != null)
				callback.DynamicInvoke(new Object[] {hash});
		}

		/// <summary>
		/// isFrom tells the host whether the connection was opened by the peer (true) or by this
		/// side (false). It is passed on as IsIncomConn.
		/// </summary>
		private void OnConnect(string[] dataArray, bool isFrom)
		{
			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);

			string userId = GetUser(curArray);
			string netId = GetNetworkId(curArray);

			// Notify upper level.
			Hashtable hash = new Hashtable();
			hash["typeCallback"] = "ConnectDisconnect";
			hash["userId"] = userId;
			hash["netId"] = netId;
			hash["IsOpen"] = true;
			hash["IsIncomConn"] = isFrom;	

			if(callback != null)
				callback.DynamicInvoke(new Object[] {hash});
		}
        
		private void OnDisconnect(string[] dataArray, bool isFrom)
		{
			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);

			string userId = GetUser(curArray);
			string netId = GetNetworkId(curArray);

            
			//Notify upper level.

			Hashtable hash = new Hashtable();
			
			hash["typeCallback"] = "ConnectDisconnect";
			hash["userId"] = userId;
			hash["netId"] = netId;
			hash["IsOpen"] = false;
			hash["IsIncomConn"] = isFrom;

			if(callback != null)
				callback.DynamicInvoke(new Object[] {hash});
		}

		/// <summary>
		/// Processes a RESPONSE. It stores the sender's game info, then either replaces the
		/// sender's shares for this network or, when a NOTHING field is present, removes every
		/// remote share of that sender. It then raises ChangeOfShares. Fields from index 1 onward
		/// are tried as shares, and InitRemoteShare returns null for those that are not BODY$
		/// fields.
		/// </summary>
		private void GetSharesFromString(string[] dataArray)
		{
			ShareCollection hat = null;
			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);

			string userId = GetUser(curArray);
			string netId = GetNetworkId(curArray);

			games[userId] = GetGameInfo(curArray);

			if(!VrfyOnNothing(curArray))
			{
				hat = new ShareCollection(false);
                for(int i = 1; i < curArray.Length; i++)
				{
					Share share = InitRemoteShare(curArray[i], netId);
					if(share != null)
						hat.Add(share);
				}

				this.ChangeRemoteSharesList(hat, userId, netId, false);
			}
			else
				this.ChangeRemoteSharesList(null, userId, netId, true);

			//Notify upper level.

			Hashtable hash = new Hashtable();
			
			hash["typeCallback"] = "ChangeOfShares";
			hash["userId"] = userId;
			hash["netId"] = netId;

			if(callback != null)
				callback.DynamicInvoke(new Object[] {hash});
		}

		/// <summary>
		/// With remove false, an existing user keeps shares from other networks. Only entries whose
		/// NetId matches are swapped for the new set. A new user is stored with the passed
		/// collection itself. With remove true, the user's whole entry goes, across all networks.
		/// </summary>
		private void ChangeRemoteSharesList(ShareCollection shares, string userId, string netId, bool remove)
		{
			try
			{
				Monitor.Enter(this.remShares.SyncRoot);
				if(!remove)
				{
					if(remShares[userId] != null)
					{
						//Remove current user shares for this net
						ArrayList array = new ArrayList();
						foreach(IShare version in ((ShareCollection)remShares[userId]))
							if(version.NetId == netId)
								array.Add(version);

						for(int i = 0; i < array.Count; i++)
							((ShareCollection)remShares[userId]).Remove((IShare)array[i]);

						//Add new user shares for this net
						((ShareCollection)remShares[userId]).AddRange(shares);
					}
					else
						remShares.Add(userId, shares);
				}
				else
					remShares.Remove(userId);

			}
			finally
			{
				Monitor.PulseAll(this.remShares.SyncRoot);
				Monitor.Exit(this.remShares.SyncRoot);
			}
		}
		
		/// <summary>
		/// Writes remShares to RSCfg.xml in the application data folder, creating the file or
		/// truncating an existing one. Each user element gets a ShareName child and a Members child
		/// per share. Members are joined with ", ", so contacts a and b give "a, b".
		/// </summary>
		private void SaveXml(Hashtable hash)
		{
			try
			{
				XmlDocument document = new XmlDocument();
				XmlElement localcfg = document.CreateElement("LeafColumnsConfig");
				document.AppendChild(localcfg);
                
				foreach(DictionaryEntry version in hash)
				{
					XmlElement root = document.CreateElement("User");
					root.SetAttribute("Name",version.Key.ToString());
					localcfg.AppendChild(root);

					foreach(IShare share in (ShareCollection)version.Value)
					{
						XmlElement child = document.CreateElement("ShareName");
						child.InnerText = share.Alias;
						root.AppendChild(child);
                        
						string userFromNetwork = "";
						foreach(string user in share.Contacts)
						{
							if(userFromNetwork == "")
								userFromNetwork = user;
							else
								userFromNetwork = string.Format("{0}, {1}", userFromNetwork, user);
						}
                        
						XmlElement attr = document.CreateElement("Members");
						attr.InnerText = userFromNetwork;
						root.AppendChild(attr);
                        
					}
                    
				}

				string path = string.Format("{0}/RSCfg.xml", appData);
				FileStream file = null;
				
				if(!System.IO.File.Exists(path))
					file = System.IO.File.Create(path);
				else
					file = System.IO.File.Open(path,System.IO.FileMode.Truncate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read);
				
				lock(file)
				{
					file.SetLength(0);// Clear File
					document.Save(file);
				}
				file.Close();
			}
			catch{;}
		}

		// get share
		private Share InitRemoteShare(string innnerString, string netId)
		{
			Share remshare = null;
			string[] body = innnerString.Split('$');
			if(body.Length == 0 || body[0] != "BODY")
				return null;

			body = body[1].Split('+');
			string type = GetType(body);

			if(ShareTypes.SharedFolder.ToString() == type)
				remshare = new FileShare();
			else if(ShareTypes.XBOX.ToString() == type)
				remshare = new XboxShare();
			else if(ShareTypes.WINDOWS_MEDIA.ToString() == type)
				remshare = new WindowsMediaShare();

			remshare.Name = GetShareName(body);
			if(remshare.Type != ShareTypes.XBOX)
				remshare.Alist.fromXml(GetMembers(body));
			else
				remshare.Alist.fromXmlExt(GetMembers(body));       
            
			((IShare)remshare).NetId = netId;				
			return remshare;
		}

		/// <summary>
		/// Handles XBOXCONNECTED, the reply to this side's XBOXCONNECT. The member list in each
		/// BODY field replaces the access lists of the sender's Xbox shares on that network.
		/// </summary>
		private void OnXboxConnectedForMe(string[] dataArray)
		{
			ArrayList list = new ArrayList();
			ArrayList array = new ArrayList();
			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);
			
			string userId = this.GetUser(curArray);
			string netId = this.GetNetworkId(curArray);
			
			if(!VrfyOnNothing(curArray))
			{
				for(int i = 1; i < curArray.Length; i++)
					this.InitUserList(curArray[i], netId, userId);
			}

			//Notify upper level.
			Hashtable hash = new Hashtable();

			hash["typeCallback"] = "XboxConnectedForMe";
			hash["userId"] = userId;
			hash["netId"] = netId;			

			if(callback != null)
				callback.DynamicInvoke(new Object[] {hash});
		}        

		/// <summary>
		/// Handles XBOXDISCONNECTEDTOSERVER by clearing the member's ExtContacts entry on the
		/// sender's Xbox shares, then raises XboxDiconectedForOther.
		/// </summary>
		private void OnXboxDisconnected(string[] dataArray)
		{
			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);

			string userId = this.GetUser(curArray);
			string netId = this.GetNetworkId(curArray);
			string member = this.GetMember(curArray);

			this.SetNewStateForClient(userId, netId, member, false);

			//Notify upper level.
			Hashtable hash = new Hashtable();

			hash["typeCallback"] = "XboxDiconectedForOther";
			hash["userId"] = userId;
			hash["netId"] = netId;
			hash["member"] = member;			

			if(callback != null)
				callback.DynamicInvoke(new Object[] {hash});
		}

		/// <summary>
		/// Handles XBOXCONNECTEDTOSERVER by setting the member's ExtContacts entry to 1, then
		/// raises XboxConectedForOther.
		/// </summary>
		private void OnXboxConnected(string[] dataArray)
		{
			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);

			string userId = this.GetUser(curArray);
			string netId = this.GetNetworkId(curArray);
			string member = this.GetMember(curArray);

			this.SetNewStateForClient(userId, netId, member, true);

			//Notify upper level.
			Hashtable hash = new Hashtable();

			hash["typeCallback"] = "XboxConectedForOther";
			hash["userId"] = userId;
			hash["netId"] = netId;
			hash["member"] = member;			

			if(callback != null)
				callback.DynamicInvoke(new Object[] {hash});
		}

		
		private void InitUserList(string innnerString, string netId, string userId)
		{
			string[] body = innnerString.Split('$');
			if(body.Length == 0 || body[0] != "BODY")
				return;

			body = body[1].Split('+');

			// Only remote Xbox shares of this user on this network are changed. A user with no
			// stored shares is ignored.
			if(remShares[userId] != null)
				foreach(IShare share in (ShareCollection)remShares[userId])
				{
					if(share.NetId == netId && share.ShareType == ShareTypes.XBOX)
					{
						((Share)share).Alist.Clear();
						((Share)share).Alist.fromXmlExt(GetMembers(body));
					}
				}			
		}

		/// <summary>
		/// The member's ExtContacts value is 1 while connected and null after disconnecting,
		/// matching the 1/null convention of Alist.SetValue.
		/// </summary>
		private void SetNewStateForClient(string userId, string netId, string member, bool isConn)
		{
			if(remShares[userId] != null)
				foreach(IShare share in (ShareCollection)remShares[userId])
				{
					if(share.NetId == netId && share.ShareType == ShareTypes.XBOX)
					{
						if(isConn)
							share.ExtContacts[member] = 1;
						else
							share.ExtContacts[member] = null;
					}
				}							
		}
		
		/* data types exchanging handle */
		private string XboxConnectResponse(string[] dataArray)
		{
			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);

			string userId = this.GetUser(dataArray);
			string netId = this.GetNetworkId(dataArray);

			ShareCollection shs = this.GetShares(netId, ShareTypes.XBOX);
			string body = "NOTHING";

			if(shs.Count > 0)
				body = FormingOfListUsers((Share)shs[0], userId);

			Hashtable hash = new Hashtable();

			hash["typeCallback"] = "ConnectedXboxClient";
			hash["userId"] = userId;
			hash["netId"] = netId;	

			if(callback != null)
				callback.DynamicInvoke(new Object[] {hash});
			
			return string.Format("XBOXCONNECTED|userId={0}|network={1}|{2}\r\n", Username, netId, body);
		}

		private string FormingOfListUsers(Share share, string userId)
		{
			// Marking the requester with 1 happens before the list is serialized, so the returned
			// members already include them.
			share.Alist.SetValue(userId, 1);
			return string.Format("BODY$sharename~{0}+members~{1}", share.Name, share.Alist.toXmlExt());
		}
		
		/// <summary>
		/// Reverses XboxConnectResponse by setting the requester's value on the first local Xbox
		/// share to null.
		/// </summary>
		private void OnXboxDisconect(string[] dataArray)
		{
			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);

			string userId = this.GetUser(dataArray);
			string netId = this.GetNetworkId(dataArray);

			ShareCollection shs = this.GetShares(netId, ShareTypes.XBOX);
			if(shs.Count > 0)
				((Share)shs[0]).Alist.SetValue(userId, null);

			Hashtable hash = new Hashtable();
			
			hash["typeCallback"] = "DisconnectedXboxClient";
			hash["userId"] = userId;
			hash["netId"] = netId;	

			if(callback != null)
				callback.DynamicInvoke(new Object[] {hash});
		}
		
		/// <summary>
		/// Forgets the requester's game info and acknowledges with DISCONNECTEDONDISCONNECT.
		/// </summary>
		private string DisconnectResponse(string[] dataArray)
		{
			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);

			string userId = this.GetUser(dataArray);
			string netId = this.GetNetworkId(dataArray);

			if(this.games.ContainsKey(userId))
				this.games.Remove(userId);

			return string.Format("DISCONNECTEDONDISCONNECT|userId={0}|network={1}\r\n", Username, netId);
		}

		private string DisconnectedResponse(string[] dataArray)
		{
			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);

			string userId = this.GetUser(dataArray);
			string netId = this.GetNetworkId(dataArray);

			return string.Empty;
		}
		
		/// <summary>
		/// Accepts the connection only if VerifyUserState passes, and raises the callback only in
		/// that case. OnConnect receives the full array because it strips the command field itself.
		/// </summary>
		private string ConnectResponse(string[] dataArray)
		{
			string outcomstring = "";

			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);

			string userId = this.GetUser(dataArray);
			string netId = this.GetNetworkId(dataArray);

			if(this.VerifyUserState(netId, userId))
			{
				outcomstring = string.Format("CONNECTED|userId={0}|network={1}\r\n", Username, netId);

				this.OnConnect(dataArray, true);
			}
			else
				outcomstring = string.Format("DISCONNECTEDONCONNECT|userId={0}|network={1}\r\n", Username, netId);

			return outcomstring;
		}

		// does this user have thi netId
		private bool VerifyUserState(string netId, string userId)
		{
			try
			{
				Monitor.Enter(networks.SyncRoot);
 
				INetwork net = networks.GetObjectById(netId);

				if(net == null)
					return false;
                
				IContact contact = net.SyncContacts.GetObjectById(userId);
				if(contact == null || contact.Status == (int)NETSTATUS.OFFLINE || contact.InviteStatus == (int)CONTSTATUS.INVITE)
					return false;
                
				return true;
			}
			finally
			{
				Monitor.PulseAll(networks.SyncRoot);
				Monitor.Exit(networks.SyncRoot);
			}
		}

		/// <summary>
		/// A peer reports that its shares changed, and the reply asks it back for them with GET.
		/// The extra "shares" field has no key=value form, so the lookups ignore it. An empty
		/// string is returned when the user or network field is missing.
		/// </summary>
		private string ChangeResponse(string[] dataArray)
		{
			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);

			string userId = this.GetUser(dataArray);
			string netId = this.GetNetworkId(dataArray);

			if(netId == string.Empty || userId == string.Empty)
				return string.Empty;

			return "GET|shares|network="+netId+"|"
				+"userId="+Username+"|"
				+"game=\r\n";
		}

		private string GetResponse(string[] dataArray)
		{
			string outcomstring = "RESPONSE";

			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);

			outcomstring = CreateResponseString(curArray, outcomstring) ;

			return outcomstring;
		}

		private string NoneResponse()
		{
			return string.Empty;
		}

		/// <summary>
		/// Builds the RESPONSE to a GET. Only shares on the requested network whose access list
		/// contains the requester are included, each as a BODY$type~...+sharename~...+members~...
		/// field. With no such share, a NOTHING field is appended so the receiver drops its copy.
		/// Game info is added only when the request had a game field.
		/// </summary>
		private string CreateResponseString(string[] dataArray, string response)
		{
			bool onResult = false;

			string[] curArray = new String[dataArray.Length -1];
			Array.Copy(dataArray, 1, curArray, 0, curArray.Length);

			string userId = GetUser(dataArray);
			string netId = GetNetworkId(dataArray);
			bool game = this.IsGame(dataArray);

			if(netId == string.Empty || userId == string.Empty)
				return string.Empty;
			   
			string sendStr = string.Format("userId={0}|network={1}", Username, netId);
			if(game)
			{
				string[] gameData = GetGame();
				// For example, gameData a, b and f1 give "|game=a+b+f1". The receiver splits this
				// value back on '+' in GetGameInfo.
				sendStr = string.Format("{0}|game={1}+{2}+{3}", sendStr, gameData[0], gameData[1], gameData[2]);
			}

			ShareCollection shares = this.GetSharesByUserName(userId);

			foreach(Share share in shares)
			if(((IShare)share).NetId == netId)
			{
				onResult = true;
				if(share.Type != ShareTypes.XBOX)
					sendStr = string.Format("{0}|BODY$type~{1}+sharename~{2}+members~{3}", sendStr, share.Type, share.Name, share.Alist.toXml());
				else
					sendStr = string.Format("{0}|BODY$type~{1}+sharename~{2}+members~{3}", sendStr, share.Type, share.Name, share.Alist.toXmlExt());
			}
			
			if(onResult )
				return string.Format("{0}|{1}\r\n", response, sendStr);
			else
				return string.Format("{0}|{1}|NOTHING\r\n", response, sendStr);
		}

		/// <summary>
		/// Copies the game info returned for Username into a three-slot array, then always
		/// overwrites the third slot with FBNetId.
		/// </summary>
		private string[] GetGame()
		{
			String[] game = new String[3];

			String[] temp = DBConnection.Instance.GetGameInfo(Username);
			for(int i = 0; i < temp.Length; i++)
				game[i] = temp[i];
			
			game[2] = FBNetId;

			ConfigurationManager.ToConsole("*** FBNetId = {0} ****", FBNetId);

			return game;
		}

		/// <summary>
		/// These lookups split each field on '=' and return the second part of the first field
		/// whose key matches. For example, "userId=amy" gives "amy", and an absent key gives an
		/// empty string.
		/// </summary>
		private string GetUser(string[] dataArray)
		{
			for(int i = 0; i < dataArray.Length; i++)
			{
				string[] arrString = dataArray[i].Split('=');
				if(arrString[0] == "userId")
					return arrString[1];
			}
			return "";
		}
		
		private string GetMember(string[] dataArray)
		{
			for(int i = 0; i < dataArray.Length; i++)
			{
				string[] arrString = dataArray[i].Split('=');
				if(arrString[0] == "member")
					return arrString[1];
			}
			return "";
		}

		private string GetNetworkId(string[] dataArray)
		{
			for(int i = 0; i < dataArray.Length; i++)
			{
				string[] arrString = dataArray[i].Split('=');
				if(arrString[0] == "network")
					return arrString[1];
			}
			return "";
		}

		private bool IsGame(string[] dataArray)
		{
			for(int i = 0; i < dataArray.Length; i++)
			{
				string[] arrString = dataArray[i].Split('=');
				if(arrString[0] == "game")
					return true;
			}

			return false;
		}

		/// <summary>
		/// For example, "game=a+b+f1" gives a, b and f1. Without a game field, a two-element array
		/// of nulls is returned.
		/// </summary>
		private string[] GetGameInfo(string[] dataArray)
		{
			for(int i = 0; i < dataArray.Length; i++)
			{
				string[] arrString = dataArray[i].Split('=');
				if(arrString[0] == "game")
					return arrString[1].Split('+');
			}

			return new string[2];
		}

		/// <summary>
		/// Works like GetUser but on '~'-separated parts of a BODY field. For example, "type~XBOX"
		/// gives "XBOX".
		/// </summary>
		private string GetType(string[] dataArray)
		{
			for(int i = 0; i < dataArray.Length; i++)
			{
				string[] arrString = dataArray[i].Split('~');
				if(arrString[0] == "type")
					return arrString[1];
			}
			return string.Empty;
		}
		
		private string GetMembers(string[] dataArray)
		{
			for(int i = 0; i < dataArray.Length; i++)
			{
				string[] arrString = dataArray[i].Split('~');
				if(arrString[0] == "members")
					return arrString[1];
			}
			return string.Empty;
		}

		private string GetShareName(string[] dataArray)
		{
			for(int i = 0; i < dataArray.Length; i++)
			{
				string[] arrString = dataArray[i].Split('~');
				if(arrString[0] == "sharename")
					return arrString[1];
			}
			return "";
		}
		
		/// <summary>
		/// Rejoins the remaining fields with '|' and splits only at the first '$'. For example,
		/// fields userId=bob and BODY$a|b$c give "a|b$c", so a body may contain both separators.
		/// </summary>
		private string GetMessageBody(string[] dataArray)
		{
			for(int i = 0; i < dataArray.Length; i++)
			{
				// The body is the rest of the request, separators and all.
				string[] arrString = string.Join("|", dataArray, i, dataArray.Length - i).Split(new char[] {'$'}, 2);
				if(arrString[0] == "BODY")
					return arrString[1];
			}
			return "";
		}

		/// <summary>
		/// True when any field is exactly NOTHING, the marker sent in place of share bodies.
		/// </summary>
		private bool VrfyOnNothing(string[] dataArray)
		{
			for(int i = 0; i < dataArray.Length; i++)
			{
				if(dataArray[i] == "NOTHING")
					return true;
			}
			return false;
		}
		#endregion
		#endregion

		#region Disposing preparation

		/// <summary>
		/// Stops the server and empties the in-memory shares and types. Files on disk are left
		/// untouched.
		/// </summary>
		public void Dispose()
		{
			this.StopServer();
			this.shares.Clear();
			this.hashShareTypes.Clear();
		}

		#endregion
	}
}
