using System;
using System.Diagnostics;
using System.IO;
using PacketRoutingPlugin;
using Xunit;

namespace Leaf.Tests
{
	/// <summary>
	/// The packet router's frame filter and the installer tool's command line.
	/// </summary>
	public class RouterAndInstallerTests
	{
		/// <summary>
		/// An Ethernet frame with an IPv4 header from source, of the protocol given, and an 8-byte
		/// UDP or 20-byte TCP header.
		/// </summary>
		internal static byte[] Frame(byte protocol, byte[] source)
		{
			// 17 is the IP protocol number for UDP; any other value gets a TCP header.
			int transport = protocol == 17 ? 8 : 20;
			// A 14-byte Ethernet header, a 20-byte IPv4 header without options, then the transport
			// header: 42 bytes for UDP and 54 for TCP.
			byte[] frame = new byte[14 + 20 + transport];
			for (int i = 0; i < 6; i++) frame[i] = 0xFF;
			frame[6] = 0x02; frame[11] = 0x01;
			// Bytes 12 and 13 hold EtherType 0x0800, IPv4. Then 0x45 is version 4 with a five-word
			// header.
			frame[12] = 0x08;
			frame[14] = 0x45;
			frame[14 + 9] = protocol;
			// Inside the IP header, the protocol sits at offset 9, the source at 12 and the
			// broadcast destination at 16.
			Array.Copy(source, 0, frame, 14 + 12, 4);
			new byte[] { 255, 255, 255, 255 }.CopyTo(frame, 14 + 16);
			frame[34] = 0x0C; frame[35] = 0x02; // port 3074
			// For UDP the length field is 8, the header alone. For TCP the data offset is five
			// words.
			if (protocol == 17) frame[34 + 5] = 8;
			else frame[34 + 12] = 0x50;
			return frame;
		}

		[Fact]
		public void TheRoutersFilterTakesSystemLinkUdpFrom0001AndNothingElse()
		{
			// As PacketRouter.Begin sets it.
			PacketRoutingFilter filter = new PacketRoutingFilter();
			filter.setProtocol("udp");
			filter.setSourceIPAddress("0.0.0.1");
			filter.setOperand("and");
			byte[] systemLink = Frame(17, new byte[] { 0, 0, 0, 1 });
			// Even a matching frame is refused until the filter is activated.
			Assert.False(filter.isPacketValid(systemLink));
			filter.activate();
			Assert.True(filter.isPacketValid(systemLink));
			Assert.False(filter.isPacketValid(Frame(17, new byte[] { 10, 0, 0, 1 })));
			Assert.False(filter.isPacketValid(Frame(6, new byte[] { 0, 0, 0, 1 })));
			// A 12-byte buffer is too short for any header and is refused.
			Assert.False(filter.isPacketValid(new byte[12]));
			filter.deactivate();
			Assert.False(filter.isPacketValid(systemLink));
		}

		[Fact]
		public void TheInstallerKeepsTheSwitchesInOrderAndQuotesAPathWithSpaces()
		{
			// The spaces in the folder and file names test the quoting, and the Guid keeps the
			// folder unique.
			string dir = Path.Combine(Path.GetTempPath(), "leaf-installer " + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "My Service.dll"), string.Empty);
			Process tool = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Install.Bin, "lnservinstaller.exe") + "\" /u \"My Service.dll\" /LogFile=out.log")
				{ WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true });
			// The tool prints the installer path on the first line and its arguments on the
			// second. Output is read to the end before WaitForExit so that a full pipe cannot
			// block the child.
			string[] lines = tool.StandardOutput.ReadToEnd().Split('\n');
			tool.WaitForExit();
			Assert.EndsWith("InstallUtil.exe", lines[0]);
			// The switches keep their order, and only the path with spaces gains quotes.
			Assert.Equal("/u \"My Service.dll\" /LogFile=out.log", lines[1]);
			Directory.Delete(dir, true);
		}
	}
}
