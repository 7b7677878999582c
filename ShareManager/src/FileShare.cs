/*
 * Describes one shared path as share type 1, with access and availability flags and a network id.
 * It serializes these to and from a ShareType XML element. Name, Type and Alist come from the
 * Share base. Contacts and ExtContacts expose Alist, which toShareXml and fromShareXml neither
 * write nor read.
 */
using System;
using System.Collections;
using System.Xml;
using DataModelBase.Beans;

namespace ShareManager.p2p.Share
{
	public class FileShare: Share,IShare
	{
		private string NetId_=string.Empty;
		private string path_ = string.Empty;
		private bool  access_ = false;
		private bool available_ = true;
		/// <summary>
		/// Written to the Class element, and replaced by whatever fromShareXml reads there.
		/// </summary>
		private string classname="p2p.Share.FileShare";
		public FileShare()
		{
			// Every constructor sets Type to 1, which toShareXml writes as the Type element.
			Type = 1;
		}
		public FileShare(string path)
		{
			Type = 1;
			this.path_ = path;
		}
		public FileShare(string path, bool access)
		{
			Type = 1;
			this.path_ = path;
			this.access_ = access;
		}		
		public int ShareType
		{
			get
			{
				return Type;
			}
		}
		public string NetId 
		{
			get 
			{
				return NetId_;
			}
			set 
			{
				NetId_=value;
			}
		}

		/// <summary>
		/// Alias reads and writes the base Name, so both always hold the same value.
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
		public ICollection Contacts
		{
			get
			{
				return Alist.Accesses;
			}
		}
		public Hashtable ExtContacts
		{
			get
			{
				return Alist.GetExtContacts();
			}
		}
		
		public string Classname 
		{
			get 
			{
				return classname;
			}
			set 
			{
				classname=value;
			}
		}

		public override string toShareXml()
		{
			XmlDocument xml = new XmlDocument();
			XmlElement rootElement = xml.CreateElement("ShareType");
			XmlElement nameElement = xml.CreateElement("Name");
			nameElement.InnerText = this.Name;
			rootElement.AppendChild(nameElement);
			XmlElement typeElement = xml.CreateElement("Type");
			typeElement.InnerText = Convert.ToString(this.Type);
			rootElement.AppendChild(typeElement);
			XmlElement Class = xml.CreateElement("Class");
			Class.InnerText = classname;
			rootElement.AppendChild(Class);
			XmlElement pathElement = xml.CreateElement("Path");
			pathElement.InnerText = this.Path;
		    rootElement.AppendChild(pathElement);
			XmlElement accessElement = xml.CreateElement("Access");
			// bool.ToString gives True or False, which Boolean.Parse in fromShareXml accepts.
			accessElement.InnerText = this.Access.ToString();
			rootElement.AppendChild(accessElement);
			XmlElement availableElement =xml.CreateElement("Available");
			availableElement.InnerText = this.Available.ToString();
			rootElement.AppendChild(availableElement);
			XmlElement netIdElement =xml.CreateElement("NetworkId");
			netIdElement.InnerText = this.NetId;
			rootElement.AppendChild(netIdElement);
			xml.AppendChild(rootElement);
			return xml.OuterXml;
		}

		public override void fromShareXml(string xmlString)
		{
			XmlDocument xml = new XmlDocument();
			xml.XmlResolver = null;
			xml.LoadXml(xmlString);
			XmlElement root = xml.DocumentElement;
			XmlNodeList xmlNodeList;
			// Fields are read in a fixed order: Name, Type, Class, Path, Access, Available,
			// NetworkId. Each is read only if every earlier one was found, so at the first missing
			// element the rest keep their current values. GetElementsByTagName searches all
			// descendants, so the first match anywhere under the root is used.
			xmlNodeList = root.GetElementsByTagName("Name");
			if(xmlNodeList.Count>0)
			{
				this.Name = xmlNodeList[0].InnerText;
				xmlNodeList = root.GetElementsByTagName("Type");
				if(xmlNodeList.Count>0)
				{
					// A non-numeric Type makes Convert.ToInt32 throw FormatException after Name
					// has already been changed.
					this.Type = Convert.ToInt32(xmlNodeList[0].InnerText);
					xmlNodeList = root.GetElementsByTagName("Class");
					if(xmlNodeList.Count>0)
					{
						classname = xmlNodeList[0].InnerText;
						xmlNodeList = root.GetElementsByTagName("Path");
						if(xmlNodeList.Count>0)
						{
							this.Path = xmlNodeList[0].InnerText;
							xmlNodeList = root.GetElementsByTagName("Access");
							if(xmlNodeList.Count>0)
							{
								// Boolean.Parse throws FormatException for text other than True or
								// False, ignoring case.
								this.Access = Boolean.Parse(xmlNodeList[0].InnerText);
								xmlNodeList = root.GetElementsByTagName("Available");
								if(xmlNodeList.Count>0)
								{
									this.Available = Boolean.Parse(xmlNodeList[0].InnerText);
									xmlNodeList = root.GetElementsByTagName("NetworkId");
									if(xmlNodeList.Count>0)
										this.NetId=xmlNodeList[0].InnerText;
								}
							}
						}
					}
				}
			}
		}
	}
}
