/*
 * Rebuilds the command line for InstallUtil.exe from this program's arguments, runs that tool from
 * the running framework's folder, then starts "Leaf Service". Main splits the arguments into slash
 * switches and one leftover text, restores their original order, and quotes the leftover when it
 * names an existing file. StartProcess waits for the tool to exit, so StartService runs only after
 * installation ends.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.ServiceProcess;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace lnservinstaller
{
	class Installer
	{
		[STAThread]
		static void Main(string[] args)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				foreach(string arg in args)
				{
					sb.Append(arg);
					sb.Append(" ");
				}

				string arguments = sb.ToString();
				// counter is the offset of ch.
				int switchOffset = 0, counter = 0;
				string pattern = string.Empty;
				Hashtable ht = new Hashtable();

				// Each switch runs from a '/' to the next space and is stored with the offset of
				// its '/'. The space appended after every argument makes sure the last switch is
				// closed.
				foreach(char ch in arguments)
				{
					if(ch == '/')
					{
						pattern += ch;
						switchOffset = counter;
					}
					else if(ch != ' ' && pattern != string.Empty)
					{
						pattern += ch;
					}
					else if(ch == ' ' && pattern != string.Empty)
					{
						// A switch given twice makes Add throw, and the outer catch only prints
						// the message.
						ht.Add(pattern, switchOffset);
						pattern = string.Empty;
					}

					counter ++;
				}

				foreach(DictionaryEntry entry in ht)
				{
					arguments = arguments.Replace((string) entry.Key, "");
				}

				// Whatever is left after removing every switch is treated as the one non-switch
				// text, such as a path. Its offset in the joined line places it among the
				// switches.
				arguments = arguments.Trim();
				int index = sb.ToString().IndexOf(arguments);

				ht.Add(arguments, index);
				sb = new StringBuilder();

				ArrayList list = Sort(ht);
				foreach(DictionaryEntry tempEntry in list)
				{
					// Quoting keeps a path with spaces whole. For example, "/u" and "C:\My
					// Dir\svc.exe" join to "/u C:\My Dir\svc.exe ". The path sorts at offset 3,
					// after the switch at 0, which gives /u "C:\My Dir\svc.exe".
					if(File.Exists((string) tempEntry.Key))
					{
						sb.Append('"');
						sb.Append(arguments);
						sb.Append('"');
					}
					else 
					{
						sb.Append(tempEntry.Key.ToString().Trim());
					}

					sb.Append(" ");
				}

				// Drops the space added after the last entry.
				sb.Length -= 1;

				// Locate Framework installation folder (i.e "%systemroot%\Microsoft.NET\Framework\")
				// RuntimeEnvironment.GetRuntimeDirectory() gives folder for running framework
				
				// We first need to locate "InstallUtil.exe"
				string utilPath = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(),"InstallUtil.exe");
				Console.WriteLine(utilPath);

				FileInfo fileInfo = new FileInfo(utilPath);

				if(!fileInfo.Exists)
				{
					Console.WriteLine(String.Format("The {0} file was not found.",utilPath));
					return;
				}
				else
				{
					// Installation of Windows Service
					StartProcess(utilPath,sb.ToString());

					StartService("Leaf Service");
				}
			}
			catch(Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}

		private static void StartProcess(string utilPath, string args)
		{
			ProcessStartInfo StartInfo = null;
			
			if(args != null && args != string.Empty)
				StartInfo = new ProcessStartInfo(utilPath,args);
			else
				StartInfo = new ProcessStartInfo(utilPath);

			Console.WriteLine(StartInfo.Arguments);

			// Under Windows Vista and later, the process will be started with Privileges
			if(Environment.OSVersion.Version.Major >= 6)
				StartInfo.Verb = "runas";

			StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

			Process process = new Process();
			process.StartInfo = StartInfo;

			process.Start();
			process.WaitForExit();
		}

		private static void StartService(string servicename)
		{
			try
			{
				// Start the Window Service
				ServiceController serviceController = new ServiceController(servicename);

				// A service that is already running or starting is left alone. A wait longer than
				// 30 seconds throws, and the catch below prints it.
				if(serviceController.Status == ServiceControllerStatus.Stopped || serviceController.Status == ServiceControllerStatus.StopPending)
				{
					serviceController.Start();
					serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
				}
			}

			catch(Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}



		private static ArrayList Sort(Hashtable ht)
		{
			ArrayList list = new ArrayList(ht);
			list.Sort(new MyComparer());
			return list;
		}
	}
}
