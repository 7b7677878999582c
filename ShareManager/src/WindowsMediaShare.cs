/*
 * Describes one share of type 3 and converts it to and from a small XML string. toShareXml writes
 * a ShareType root holding Name, Type, Class, Path, Access, Available and NetworkId in that order,
 * and fromShareXml reads those same elements back into the fields. Alias reads and writes the
 * inherited Name, and Contacts and ExtContacts read from Alist.
 */
using System;
using System.Xml;
using System.Collections;
using DataModelBase.Beans;

namespace ShareManager.p2p.Share
{
	/// <summary>
	/// WindowsMediaShare
	/// </summary>
	public class WindowsMediaShare : Share , IShare
	{
		private string NetId_ = String.Empty;
		private string path_ = String.Empty;
		private bool access_ = false;
		private bool available_ = true;
		/// <summary>
		/// Written to the Class element and overwritten by fromShareXml.
		/// </summary>
		private string classname = "p2p.Share.WindowsMediaShare";
		
		public WindowsMediaShare()
		{
			// Every constructor sets Type 3, but fromShareXml can replace it with any number found
			// in the XML.
			this.Type = 3;
		}
		/// <param name="path"></param>
		public WindowsMediaShare(string path)
		{
			this.Type = 3;
			path_ = path;
		}
		/// <summary>
		/// 当access为true，是开放的
		/// </summary>
		/// <param name="path"></param>
		/// <param name="access"></param>
		public WindowsMediaShare(string path, bool access)
		{
			this.Type = 3;
			path_ = path;
			access_ = access;
		}
		/// <summary>
		/// ShareType
		/// </summary>
		public int ShareType
		{
			get 
			{
				return this.Type;
			}
		}
		/// <summary>
		/// NetId
		/// </summary>
		public string NetId
		{
			get
			{
				return NetId_;
			}
			set
			{
				NetId_ = value;
			}
		}
		/// <summary>
		/// Alias
		/// </summary>
		public string Alias
		{
			get
			{
				return this.Name;
			}
			set
			{
				this.Name = value;
			}
		}
		/// <summary>
		/// 得到路经
		/// </summary>
		/// <returns></returns>
		public string Path
		{
			get 
			{
				return path_;
			}
			set 
			{
				path_ = value;
			}
		}
		/// <summary>
		/// 是否开放，如果是开放，任何人可以访问
		/// </summary>
		/// <returns></returns>
		public bool Access
		{
			get 
			{
				return access_;
			}
			set 
			{
				access_ = value;
			}
		}
		/// <summary>
		/// Available
		/// </summary>
		public bool Available
		{
			get 
			{
				return available_;
			}
			set 
			{
				available_ = value;
			}
		}
		/// <summary>
		/// Contacts
		/// </summary>
		public ICollection Contacts
		{
			get 
			{
				return Alist.Accesses;
			}
		}
		/// <summary>
		/// ExtContacts
		/// </summary>
		public Hashtable ExtContacts
		{
			get 
			{
				return Alist.GetExtContacts();
			}
		}
		/// <summary>
		/// Classname
		/// </summary>
		public string Classname
		{
			get
			{
				return classname;
			}
			set
			{
				classname = value;
			}
		}
		/// <summary>
		/// toShareXml
		/// </summary>
		/// <returns></returns>
		public override string toShareXml() 
		{
			XmlDocument doc = new XmlDocument();
			// The root has an empty prefix and namespace, so no element carries a namespace.
			XmlElement root = doc.CreateElement("","ShareType","");

			XmlElement name = doc.CreateElement("Name");
			name.InnerText = Name;
			root.AppendChild(name);

			XmlElement type = doc.CreateElement("Type");
			type.InnerText = System.Convert.ToString ( Type ); 
			root.AppendChild(type);

			XmlElement classNode = doc.CreateElement("Class");
			classNode.InnerText = classname; 
			root.AppendChild(classNode);

			XmlElement path = doc.CreateElement("Path");
			path.InnerText = this.Path; 
			root.AppendChild(path);

			XmlElement access = doc.CreateElement("Access");
			// Boolean ToString gives "True" or "False", which Boolean.Parse in fromShareXml reads
			// back.
			access.InnerText = this.Access.ToString(); 
			root.AppendChild(access);

			XmlElement available = doc.CreateElement("Available");
			available.InnerText = this.Available.ToString(); 
			root.AppendChild(available);

			XmlElement networkId = doc.CreateElement("NetworkId");
			networkId.InnerText = this.NetId; 
			root.AppendChild(networkId);
			
			doc.AppendChild(root);
			
			return doc.OuterXml;
		}
		/// <summary>
		/// fromShareXml
		/// </summary>
		/// <param name="xmlString"></param>
		public override void fromShareXml(string xmlString) 
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while loading.
			doc.XmlResolver = null;
			doc.LoadXml ( xmlString );

			XmlElement rootNode = doc.DocumentElement;

			// Each element is read only if every element before it in the chain was found. For
			// example, XML with Name, Type and Path but no Class sets Name and Type and leaves
			// classname, Path, Access, Available and NetId unchanged. GetElementsByTagName
			// searches all descendants, and the first match is used.
			XmlNodeList list = rootNode.GetElementsByTagName("Name");
			if ( list.Count > 0 )
			{
				Name = list[0].InnerText ;

				list = rootNode.GetElementsByTagName("Type");
				if ( list.Count > 0 ) 
				{
					// Non-numeric text throws FormatException, leaving Name already set and the
					// later fields unchanged.
					Type = System.Convert.ToInt32 ( list[0].InnerText );

					list = rootNode.GetElementsByTagName("Class");
					if ( list.Count > 0 )
					{
						classname = list[0].InnerText;

						list = rootNode.GetElementsByTagName("Path");
						if ( list.Count > 0 )
						{
							Path = list[0].InnerText;

							list = rootNode.GetElementsByTagName("Access");
							if ( list.Count > 0 )
							{
								// Parse accepts "true" or "false" in any case and throws on other
								// text.
								Access = Boolean.Parse(list[0].InnerText);

								list = rootNode.GetElementsByTagName("Available");
								if ( list.Count > 0 )
								{
									Available = Boolean.Parse(list[0].InnerText);

									list = rootNode.GetElementsByTagName("NetworkId");
									if ( list.Count > 0 )
										NetId = list[0].InnerText;
								}
							}
						}
					}
				}
			}
		}
	}
}
