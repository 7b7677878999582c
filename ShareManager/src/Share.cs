/*
 * Abstract base for a share that stores itself as XML. toXml puts the subclass's own XML from
 * toShareXml, as text, inside a Share element with Name and Type attributes; fromXml hands that
 * text back to fromShareXml. NetId, Path, Access and Contacts cast this to
 * DataModelBase.Beans.IShare, so a subclass that does not implement that interface gets an
 * InvalidCastException from them. Each share creates its own AccessList in the constructor and
 * releases it through Destroy.
 */
using System;
using System.Xml;

namespace ShareManager.p2p.Share
{
	public abstract class Share
	{
		private System.String name = System.String.Empty;
		private int type = 0;
		private bool populated = false;
		private global::ShareManager.p2p.Share.AccessList alist = null;
		public Share()
		{
			alist = new global::ShareManager.p2p.Share.AccessList();
		}

        public global::ShareManager.p2p.Share.AccessList Alist
        {
            get { return alist; }
            set { alist = value; }
        }
		public System.String Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		/// <summary>
		/// The network of the share, kept by each kind of share as IShare.NetId.
		/// </summary>
		public string NetId
		{
			get { return ((DataModelBase.Beans.IShare)this).NetId; }
			set { ((DataModelBase.Beans.IShare)this).NetId = value; }
		}
		public string Path
		{
			get { return ((DataModelBase.Beans.IShare)this).Path; }
			set { ((DataModelBase.Beans.IShare)this).Path = value; }
		}
		public bool Access
		{
			get { return ((DataModelBase.Beans.IShare)this).Access; }
			set { ((DataModelBase.Beans.IShare)this).Access = value; }
		}
		public System.Collections.ICollection Contacts
		{
			get { return ((DataModelBase.Beans.IShare)this).Contacts; }
		}
		public int Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		private bool Populated
		{
			get
			{
				return populated;
			}
			set
			{
				populated = value;
			}
		}

		public System.String toXml()
		{
			System.String xmlString = System.String.Empty;
			XmlDocument xmlDoc = new XmlDocument();

			XmlNode xmlNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
			xmlDoc.AppendChild(xmlNode);
			XmlElement xmlElm = xmlDoc.CreateElement("Share");
			xmlElm.SetAttribute("Name", name);
			xmlElm.SetAttribute("Type", type.ToString());
			// CreateTextNode escapes the subclass markup, so it is stored as text; InnerText in
			// fromXml unescapes it again.
			XmlText txtInner = xmlDoc.CreateTextNode(toShareXml());
			xmlElm.AppendChild(txtInner);
			xmlDoc.AppendChild(xmlElm);

			xmlString = xmlDoc.OuterXml;
			return xmlString;
		}
       
		public void fromXml(System.String xmlString)
		{
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, LoadXml does not fetch external resources such as DTDs.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(xmlString);
			XmlNodeList nl = xmlDoc.GetElementsByTagName("Share");

			if (nl.Count > 0)
			{
				XmlAttributeCollection atts = nl[0].Attributes;
				// Order matters: a Share element whose first two attributes are Type then Name is
				// skipped and fromShareXml is not called.
				if (atts.Count > 1)
					if (atts[0].Name.Equals("Name") && 
						atts[1].Name.Equals("Type"))
					fromShareXml(nl[0].InnerText);
			}

		}
        public override bool Equals(object obj)
        {
            bool equal = false;

            // The exact runtime type must match, so shares of two different subclasses are never
            // equal even with the same Name and Type.
            if (obj == null || obj.GetType() != this.GetType())
                equal = false;
            else
            {
                Share share = (Share)obj;
                if (share.Name.Equals(Name) && share.Type == Type)
                    equal = true;
            }

            return equal;
        }

        public void Destroy()
        {
            // The shared access list is destroyed too, so a share's Alist should not be used after
            // this call.
            alist.Destroy();
        }

        public abstract String toShareXml();
        public abstract void fromShareXml(String xml);
	}
}
