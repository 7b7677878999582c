/*
 * Saves a configuration Hashtable in one of two formats. XMLSerializeConfig writes an XML tree in
 * which each key holds a list of strings, while the Write overloads write plain "key=value" lines.
 * The Write overloads chain from assembly to path to stream, and ConfigFileHelper picks the file
 * name next to the assembly from a fixed list of extensions.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Reflection;
using System.Xml;

namespace utils.helpers
{
	/// <summary>
	/// Summary description for ConfigFileWriter.
	/// </summary>
	public abstract class ConfigFileWriter
	{
		/// <summary>
		/// Produces a &lt;Config&gt; root with one &lt;Element&gt; per entry, each holding a
		/// &lt;Key&gt; and a &lt;Values&gt; list of &lt;Value&gt; strings; every value must be an
		/// ArrayList of strings or the cast throws.
		/// </summary>
		public static void XMLSerializeConfig(string path, Hashtable config)
		{
			XmlDocument doc = new XmlDocument();
			XmlTextWriter textWriter = null;
			try
			{
				XmlDeclaration decl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
				doc.AppendChild(decl);
			
				XmlElement elemRoot = doc.CreateElement("Config");
				elemRoot.SetAttribute("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
				elemRoot.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
			
				IDictionaryEnumerator renum = config.GetEnumerator();
				while (renum.MoveNext())
				{
					XmlElement elemParent = doc.CreateElement("Element");
					elemRoot.AppendChild(elemParent);
					XmlElement elemKey = doc.CreateElement("Key");
					elemKey.SetAttribute("type", "key");
					elemKey.InnerText = renum.Key.ToString();
					elemParent.AppendChild(elemKey);
				
					XmlElement elemValues = doc.CreateElement("Values");
					elemValues.SetAttribute("type", "array");
					elemParent.AppendChild(elemValues);

					foreach(string sValue in ((ArrayList)renum.Value))
					{
						XmlElement elemValue = doc.CreateElement("Value");
						elemValue.InnerText = sValue;
						elemValues.AppendChild(elemValue);
					}

			
				}

				// The root is attached after the declaration, once all its children are built.
				doc.AppendChild(elemRoot);

				textWriter = new XmlTextWriter(path, null);

				// Opt for a human readable output
				textWriter.Formatting = Formatting.Indented;
		
				doc.WriteContentTo(textWriter);

			}
			catch (Exception ex)
			{
				// Any failure is rethrown as a general Exception naming the path, carrying the
				// innermost exception when there is one.
				throw new Exception(string.Format("Unable to load config file [{0}].  It is either missing or corrupt.", path), ex.InnerException != null ? ex.InnerException : ex);
			}
			finally
			{
				if (textWriter != null)
					textWriter.Close();
			}
			
		}

		/// <summary>
		/// Uses the first existing "&lt;assembly&gt;.&lt;ext&gt;" file; when none exists, falls
		/// back to the assembly's path with the "config" extension.
		/// </summary>
		public static void Write(Assembly a, Hashtable config)
		{
			string path = ConfigFileHelper.FindPathFromAssembly(a);
			if (path == String.Empty)
				path = ConfigFileHelper.GetDefaultPathFromAssembly(a);

			Write(path, config);
		}

		public static void Write(string path, Hashtable config)
		{
			try
			{
				// FileMode.Create truncates an existing file, so its previous contents are
				// replaced.
				using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
					Write(fs, config);

			}
			catch(Exception ex)
			{
				throw new IOException( string.Format("Unable to save properties file [{0}].  Please verify the file is not in use and that there is sufficient storage.", path), ex);
			}
		}

		public static void Write(Stream s, Hashtable config)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				// write all properties out.
				foreach(object propKey in config.Keys)
				{
					// Keys and values are cast to string, so unlike the XML format this one
					// expects a single string per key; any other type throws and surfaces as an
					// IOException.
					sb.Append(((string)propKey)).Append("=");
					// Get and persist property value.
					sb.Append(((string)config[propKey])).Append("\n");
				}

				// The writer is flushed but not disposed, which leaves s open for the caller;
				// Write(path) closes it through its using block.
				StreamWriter sw = new StreamWriter(s);
				// Each entry already ends in "\n", so WriteLine leaves one extra empty line at the
				// end.
				sw.WriteLine(sb.ToString());
				sw.Flush();
			}
			catch(Exception ex)
			{
				throw new IOException("Error saving configuration data.", ex);
			}
		}


	}

	#region DEFAULT PATH FOR CONFIG FILE
	internal abstract class ConfigFileHelper
	{
		/// <summary>
		/// The order sets priority: FindPathFromAssembly takes the first file that exists, and the
		/// first entry is the default; for example, "x.dll" gives "x.dll.config".
		/// </summary>
		static readonly string[] kValidExtensions = new string[] {"config", "configuration", "prop", "properties"};

		public static string FindPathFromAssembly(Assembly a)
		{
			string path = string.Empty;

			foreach (string extension in kValidExtensions  )
			{
				string temp = string.Format("{0}.{1}", a.Location, extension);
				if (File.Exists(temp))
				{
					path = temp;
					break;
				}
			}

			return path;
		}

		public static string GetDefaultPathFromAssembly(Assembly a)
		{
			return string.Format( "{0}.{1}", a.Location, kValidExtensions[0]);
		}

	}



	#endregion
}
