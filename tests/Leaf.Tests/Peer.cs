using System;
using System.Diagnostics;
using System.IO;

namespace Leaf.Tests
{
	/// <summary>
	/// A second client (PeerHost) in the network namespace "leafpeer" (10.202.0.2, linked to this
	/// machine's 10.202.0.1 by veth), since the share manager of each client binds port 6887 on
	/// every address. It has its own copy of the install, registry (MONO_REGISTRY_PATH) and HOME,
	/// and reaches the session's directory server at 10.202.0.1. Needs root for `ip netns`.
	/// </summary>
	public class Peer : IDisposable
	{
		public const string HOST_IP = "10.202.0.1";
		public const string IP = "10.202.0.2";

		private Process host;

		public Peer()
		{
			Shell("ip netns add leafpeer; ip link add leafpeer0 type veth peer name eth0 netns leafpeer; " +
			      "ip addr add " + HOST_IP + "/24 dev leafpeer0; ip link set leafpeer0 up; " +
			      "ip -n leafpeer addr add " + IP + "/24 dev eth0; ip -n leafpeer link set eth0 up; ip -n leafpeer link set lo up");

			string root = Path.Combine(Path.GetTempPath(), "leaf-peer-" + Guid.NewGuid().ToString("N"));
			string bin = Path.Combine(root, "Leaf", "bin");
			Install.Copy(Install.Bin, bin);
			File.Delete(Path.Combine(bin, "hstorage.lfn"));
			string config = Path.Combine(bin, "UIConfig.xml");
			File.WriteAllText(config, File.ReadAllText(config).Replace("127.0.0.1", HOST_IP).Replace("<Value>" + HOST_IP + "</Value>", "<Value>" + IP + "</Value>"));
			string dir = Path.GetDirectoryName(typeof(Peer).Assembly.Location);
			foreach (string file in Directory.GetFiles(Path.Combine(dir, "..", "..", "..", "PeerHost", "bin", "Debug"), "PeerHost.exe*"))
				File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));

			string env = "env HOME=" + Path.Combine(root, "home") + " MONO_REGISTRY_PATH=" + Path.Combine(root, "registry");
			Shell("mkdir -p " + Path.Combine(root, "home") + "; " + env + " mono " + Path.Combine(bin, "LeafSetup.exe") + " " + root);
			host = Process.Start(new ProcessStartInfo("ip", "netns exec leafpeer " + env + " LANG=C.UTF-8 mono PeerHost.exe")
				{ WorkingDirectory = bin, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, StandardOutputEncoding = System.Text.Encoding.UTF8 });
			Answer();
		}

		/// <summary>
		/// One command to the second client, and its answer.
		/// </summary>
		public string Ask(string command)
		{
			host.StandardInput.WriteLine(command);
			return Answer();
		}

		private string Answer()
		{
			while (true)
			{
				System.Threading.Tasks.Task<string> line = host.StandardOutput.ReadLineAsync();
				if (!line.Wait(90000)) throw new TimeoutException("the second client does not answer");
				if (line.Result == null) throw new InvalidOperationException("the second client ended");
				if (line.Result.StartsWith("> ")) return line.Result.Substring(2);
			}
		}

		private static void Shell(string command)
		{
			Process.Start(new ProcessStartInfo("sh", "-c \"" + command + "\"") { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
		}

		public void Dispose()
		{
			host.Kill();
		}
	}
}
