/*
 * Holds a share type's name, integer type and class name, and converts them to and from a small
 * XML document with a ShareType root holding Name, Type and Class elements. fromXml reads back
 * what toXml writes, finding each element by tag name anywhere in the document.
 */
using System;
using System.Xml;

namespace ShareManager.p2p.Share
{
    public class ShareType
    {
        private int type;
        private string name;
        private string classname;

        public ShareType()
        {
        }

        public string Name { get => name; set => name = value; }
        public int Type { get => type; set => type = value; }
        public string Classname { get => classname; set => classname = value; }

        public string toXml()
        {
            string ret = "";

            XmlDocument myXmlDocument = new XmlDocument();
            XmlNode parent = myXmlDocument.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            // The declaration is appended before the root because XmlDocument allows it only as
            // the first node.
            myXmlDocument.AppendChild(parent);

            XmlElement root = myXmlDocument.CreateElement("", "ShareType", "");
            XmlElement elem = myXmlDocument.CreateElement("Name");
            elem.InnerText = name;
            root.AppendChild(elem);

            elem = myXmlDocument.CreateElement("Type");
            elem.InnerText = Convert.ToString(type);
            root.AppendChild(elem);

            elem = myXmlDocument.CreateElement("Class");
            elem.InnerText = classname;
            root.AppendChild(elem);

            myXmlDocument.AppendChild(root);

            ret = myXmlDocument.OuterXml;
            return ret;
        }

        public void fromXml(string xmlString)
        {
            XmlDocument xml = new XmlDocument();
            // With no resolver, external resources such as DTDs are not fetched during loading.
            xml.XmlResolver = null;
            xml.LoadXml(xmlString);

            // Type is read only if Name exists, and Class only if Type exists, so a missing
            // element leaves the later fields unchanged.
            XmlNodeList nlist = xml.GetElementsByTagName("Name");
            if (nlist.Count > 0)
            {
                name = nlist[0].InnerText;

                nlist = xml.GetElementsByTagName("Type");
                if (nlist.Count > 0)
                {
                    // Non-numeric Type text makes Convert.ToInt32 throw after name has already
                    // been updated.
                    type = Convert.ToInt32(nlist[0].InnerText);

                    nlist = xml.GetElementsByTagName("Class");
                    if (nlist.Count > 0)
                        classname = nlist[0].InnerText;
                }
            }
        }
    }
}
