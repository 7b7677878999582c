/*
 * Keeps a set of keys, each with an optional state value, in a Hashtable, and converts it to and
 * from two XML forms. The plain form is a list of Allow elements holding keys only; the extended
 * form gives each Allow a Member child and a State child. The plain form drops values when writing
 * and loads every key with a null value. Loading adds to the current entries without clearing them
 * first.
 */
using System.Collections;
using System.Xml;

namespace ShareManager.p2p.Share
{
	public class AccessList
	{
		/// <summary>
		/// Values are null unless set through SetValue, the two-argument Add or fromXmlExt.
		/// </summary>
		private Hashtable accesses = new Hashtable();
		public AccessList()
		{

		}

		public ICollection Accesses 
		{
			get 
			{
				return accesses.Keys;
			}
		}

		/// <summary>
		/// Hashtable.Add throws ArgumentException when the key is already present, whereas SetValue
		/// overwrites or inserts.
		/// </summary>
		public void Add(object Key,object Value) 
		{
			accesses.Add(Key,Value);
		}
		public void Add(object Key) 
		{
			accesses.Add(Key,null);
		}
		public void Remove(object Key) 
		{
			accesses.Remove(Key);
		}
		public object GetValue(object Key) 
		{
			return accesses[Key];
		}
		public void SetValue(object Key,object Value) 
		{
			accesses[Key] = Value;
		}
		public bool Contains(object Key) 
		{
			return accesses.ContainsKey(Key);
		}
		/// <summary>
		/// Returns the live table, so changes the caller makes show up in this list.
		/// </summary>
		public Hashtable GetExtContacts() 
		{
			return accesses;
		}
		public void Clear() 
		{
			accesses.Clear();
		}
		public void Destroy() 
		{
			Clear();
		}
		public void fromXml(string xmlstring) 
		{					
			XmlDocument xmlDoc = new XmlDocument();				
			// A null resolver stops external entities or DTDs named in the input from being
			// fetched.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(xmlstring);
			XmlNodeList iList = xmlDoc.GetElementsByTagName("Allow");				
			for(int i=0;i<iList.Count;i++) 
			{
				string id = iList[i].InnerText;
				// A repeated Allow text, or one already in the list, makes Add throw.
				accesses.Add(id,null);
			}
		}
		public string toXml() 
		{
			string returnValue = string.Empty;
			XmlDocument xmlDoc = new XmlDocument();			
			XmlNode xmlNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
			xmlDoc.AppendChild(xmlNode);
			XmlElement xmlParentNode = xmlDoc.CreateElement("Access");						
			// Every key must be a string, or the foreach cast fails.
			foreach(string key in accesses.Keys) 
			{					
				XmlElement xmlnewNode = xmlDoc.CreateElement("Allow");
				xmlnewNode.InnerText = key;
				xmlParentNode.AppendChild(xmlnewNode);
			}
			xmlDoc.AppendChild(xmlParentNode);
			returnValue = xmlDoc.OuterXml;
			return returnValue;
		}
		public void fromXmlExt(string xmlstring) 
		{					
			XmlDocument xmlDoc = new XmlDocument();				
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(xmlstring);
			XmlNodeList iList = xmlDoc.GetElementsByTagName("Allow");				
			foreach(XmlNode xNode in iList)
			{
				string Member=string.Empty;
				object state=null;		
				foreach(XmlNode cNode in xNode.ChildNodes)
				{
					// Without a Member child the key is the empty string. An empty State reads
					// back as null, which matches how toXmlExt writes a null value.
					if(cNode.Name=="Member")Member=cNode.InnerText;
					if(cNode.Name=="State"&&cNode.InnerText!=string.Empty)state=cNode.InnerText;
				}
				accesses.Add(Member,state);
			}			
		}
		public string toXmlExt() 
		{
			string returnValue = string.Empty;
			XmlDocument xmlDoc = new XmlDocument();			
			XmlNode xmlNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
			xmlDoc.AppendChild(xmlNode);
			XmlElement xmlParentNode = xmlDoc.CreateElement("Access");						
			foreach(DictionaryEntry key in accesses) 
			{					
				XmlElement xmlAllowNode = xmlDoc.CreateElement("Allow");
				XmlElement xmlMemberNode = xmlDoc.CreateElement("Member");
				xmlMemberNode.InnerText = (string)key.Key;
				xmlAllowNode.AppendChild(xmlMemberNode);
				XmlElement xmlStateNode = xmlDoc.CreateElement("State");
				if(key.Value==null)xmlStateNode.InnerText=null;
				else xmlStateNode.InnerText = key.Value.ToString();
				xmlAllowNode.AppendChild(xmlStateNode);
				xmlParentNode.AppendChild(xmlAllowNode);
			}
			xmlDoc.AppendChild(xmlParentNode);
			returnValue = xmlDoc.OuterXml;
			return returnValue;
		}
	}
}
