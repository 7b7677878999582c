/*
 * Checks the configuration and crypto helpers of utils.helpers. Shipped settings must load from
 * the install folder, and the XML reader must type array and P2P entries and refuse broken files.
 * Symmetric encryption must vary on each call yet still decrypt.
 */
using System.Collections;
using System.IO;
using utils.helpers;
using Xunit;

namespace Leaf.Tests
{
	public class ConfigTests
	{
		[Fact]
		public void ShippedSettingsLoadThroughTheRegistryInstallDir()
		{
			string bin = Install.Bin;
			Assert.Equal(Path.GetFullPath(bin), Path.GetFullPath(ConfigurationManager.DefaultPath));
			Assert.Equal("Leaf", ConfigurationManager.GetString("DEFAULT_CAPTION"));
			Assert.Equal("Wrong value: port.", ConfigurationManager.GetString("ERROR_VALUE", "port"));
			Assert.Equal(string.Empty, ConfigurationManager.GetString("NO_SUCH_KEY"));
			Assert.NotNull(ConfigurationManager.GetImage("DIALOG_IMAGE"));
			Assert.Equal(5, ConfigurationManager.GetArrayImage("PROG_BAR_ENABLED_IMAGES").Count);

			// Asserts only if a PACKET_PORT entry is present, and then its value must already be a
			// boxed int.
			foreach (P2PSetting setting in ConfigurationManager.GetArray("P2PSETTINGS"))
				if (setting.Name == "PACKET_PORT")
					Assert.Equal(6889, (int)setting.Value);
		}

		[Fact]
		public void XmlReaderKeepsArraysAndTypedP2PSettingsAndRejectsBrokenFiles()
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, "c.xml");
			// The comment node must be skipped; under P2P, Type 0 must yield an int and Type 1 a
			// string.
			File.WriteAllText(file, "<C><Element><!-- a list --><K type=\"key\">LIST</K><V type=\"array\"><I>a</I><I>b</I></V></Element>" +
				"<P2P><S><Name>N</Name><Value>7</Value><Type>0</Type></S><S><Name>T</Name><Value>x</Value><Type>1</Type></S></P2P></C>");
			Hashtable hash = ConfigFileReader.XMLDeserializeConfig(file);
			Assert.Equal(new object[] { "a", "b" }, ((ArrayList)hash["LIST"]).ToArray());
			ArrayList p2p = (ArrayList)hash["P2PSETTINGS"];
			Assert.Equal(7, ((P2PSetting)p2p[0]).Value);
			Assert.Equal("x", ((P2PSetting)p2p[1]).Value);

			File.WriteAllText(file, "");
			Assert.Throws<IOException>(() => ConfigFileReader.XMLDeserializeConfig(file));
			// A repeated key must fail like the empty file, not overwrite the first entry.
			File.WriteAllText(file, "<C><Element><K type=\"key\">A</K></Element><Element><K type=\"key\">A</K></Element></C>");
			Assert.Throws<IOException>(() => ConfigFileReader.XMLDeserializeConfig(file));
		}

		[Fact]
		public void SymmetricEncryptionDiffersEachTimeAndDecryptsBothForms()
		{
			byte[] data = System.Text.Encoding.UTF8.GetBytes("secret");
			byte[] one = Crypt.Encrypt_Symmetric(data, "pw"), two = Crypt.Encrypt_Symmetric(data, "pw");
			// The same input and password give different bytes, so each call adds something
			// random, which decryption must still handle.
			Assert.NotEqual(one, two);
			Assert.Equal(data, Crypt.Decrypt_Symmetric(two, "pw"));
			Assert.Equal("secret", Crypt.Decrypt_Symmetric(Crypt.Encrypt_Symmetric("secret", "pw"), "pw"));
		}
	}
}
