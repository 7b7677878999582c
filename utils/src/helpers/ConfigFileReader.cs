/*
 * Loads configuration into Hashtables, either from an XML file of Element and P2P entries or from
 * plain key=value text. The text path chains Read(path) into Read(Stream) into ParseReadLine, and
 * a later duplicate key replaces an earlier one. Each layer rethrows failures as a new exception
 * that wraps the underlying one.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Xml;

namespace utils.helpers
{
	/// <summary>
	/// Read.
	/// </summary>
	public abstract class ConfigFileReader
	{
		public static Hashtable XMLDeserializeConfig(string path)
		{
			Hashtable hash = new Hashtable();
			XmlDocument doc = new XmlDocument();
			// A null resolver keeps the document from loading external resources.
			doc.XmlResolver = null;
			
			// Every failure, including the empty-file check, is rethrown as an IOException that
			// wraps the original.
			try
			{
				using (FileStream s = File.Open(path,FileMode.Open,FileAccess.Read))
				{
					if (s.Length==0) throw new IOException(String.Format("Please verify the file size {0}.",path));

					doc.Load(s);
					// Within each Element, a child with an attribute whose value is "key" supplies
					// the key, and a child with one valued "array" supplies the list of its
					// children's texts. An Element with no key child gets an empty key, and a
					// repeated key makes Add throw.
					XmlNodeList xmlnodelist = doc.GetElementsByTagName("Element");			
					foreach(XmlNode node in xmlnodelist)
					{	
						ArrayList arr = new ArrayList();
						string key = String.Empty;
						foreach (XmlNode attr in node.ChildNodes)
						{							
							// Comments and text between the children have no attributes.
							if (attr.Attributes == null) continue;
							foreach (XmlAttribute val in attr.Attributes)						
							{
								if (val.InnerText.Equals("key"))
									key = attr.InnerText;
								else if (val.InnerText.Equals("array"))
								{
									XmlNodeList list = attr.ChildNodes;			
									foreach (XmlNode lsnode in list)
										arr.Add(lsnode.InnerText);
								}							
							}
						}
						hash.Add(key,arr);
					}

					// Each child of every P2P node becomes one P2PSetting built from its Name,
					// Value and Type children, with missing parts left empty. All of them go into
					// a single list stored under "P2PSETTINGS".
					xmlnodelist = doc.GetElementsByTagName("P2P");
					ArrayList p2parr = new ArrayList();
					foreach(XmlNode node in xmlnodelist)
					{	
						foreach (XmlNode attr in node.ChildNodes)
						{							
							string name = String.Empty;
							string val = String.Empty;
							string typ = String.Empty;
							foreach (XmlNode node2 in attr.ChildNodes)
							{								
								if (node2.Name == "Name") name = node2.InnerText;
								if (node2.Name == "Value") val = node2.InnerText;
								if (node2.Name == "Type") typ = node2.InnerText;
							}							
							p2parr.Add(new P2PSetting(name,val,typ));							
						}		
					}

					hash.Add("P2PSETTINGS",p2parr);
				}
			}
			catch(Exception ex)
			{
				throw new IOException(string.Format("Unable to save properties file [{0}].  Please verify the file is not in use and that there is sufficient storage.",path),ex);
			}
				
			return hash;
		}
		
		/// <summary>
		/// Read the specified configuration file for the <c>Assembly</c> a object is located in.
		/// </summary>
		/// <param name="a">The <c>Assembly</c> the file resides in.</param>
		/// <returns>A <c>Hashtable</c> of key/value pairs.</returns>
		public static Hashtable Read(Assembly a)
		{
			string fileurl= ConfigFileHelper.FindPathFromAssembly(a);

			// A path that is not found yields null instead of an exception.
			if (fileurl==string.Empty)
				return null;

			return Read(fileurl);
		}

		/// <summary>
		/// Read.
		/// </summary>
		public static Hashtable Read(string path)
		{						
			FileStream s = null;						

			try
			{
				s = new FileStream(path,FileMode.Open, FileAccess.Read);
				return Read(s);
			}

			catch(Exception ex)
			{
				// Chain the exception.

				throw new Exception(string.Format("Unable to load config file [{0}].  It is either missing or corrupt.",path),ex.InnerException != null ? ex.InnerException : ex);
			}

			finally
			{
				// Close the stream if it was opened.

				if (s != null)
					s.Close();
			}			
		}

		/// <summary>
		/// Read
		/// </summary>
		/// <param name="s">Input <c>Stream</c>.</param>
		/// <returns>A <c>Hashtable</c> of resulting key values.</returns>
		public static Hashtable Read(Stream s)
		{
			Hashtable hash = new Hashtable();
			
			try
			{
				// The reader is not disposed; the caller owns and closes the stream.
				StreamReader reader = new StreamReader(s);
			
				while (true)
				{
					string line = reader.ReadLine();

					if (line == null)
						break;
						
					ParseReadLine(line,ref hash);					
				}
			}

			catch(Exception ex)
			{
				throw new Exception("Unable to load properties file.  It is either missing or corrupt.",ex);
			}
			
			return hash;
		}		

		/// <summary>
		/// Parse Read Line.
		/// </summary>
		protected static void ParseReadLine(string line, ref Hashtable hash)
		{
			// Length is checked before trimming, so "a=" is skipped while " a=b" is kept.
			if (line == null || line.Length < 3 ) return;
			line = line.TrimStart();
			if (line.StartsWith("#") || line.StartsWith(";") || line.StartsWith("/")) return;
				
			// The split is at the first '=', so "u=a=b" gives key "u" and value "a=b"; spaces
			// around '=' stay in the key and value.
			int pos = line.IndexOf("=");
			if (pos < 0) return;
			string key = line.Substring(0,pos);
			string val = line.Substring(pos+1);

			// Removing first makes the last occurrence of a key win.
			if (hash.ContainsKey(key))
				hash.Remove(key);

			hash.Add(key,val);				
		}
	}
}
