// Stand-in for the directory server the client logs in to: hosts the NetsWebService and
// CalmeTroRegWebService pages (SOAP 1.1 RPC/encoded) at /axis/services/<name>, answers a plain
// GET on those paths, and serves the files of its folder (version.xml for the update check).
// Usage: mono DirectoryServer.exe [listener prefix, default http://127.0.0.1:8080/]
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace DirectoryServer
{
	public static class Program
	{
		private const string SERVICES = "/axis/services/";

		public static void Main(string[] args)
		{
			string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
			string site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
			Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", site);

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			Console.WriteLine("Directory server on {0}", prefix);

			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				// Each request is answered on a thread of its own. Answered one at a time, a request
				// whose body was slow to come held every other client's calls up past their
				// time-outs, and Mono's web client keeps a timed-out call's connection taken: after
				// two, each of that client's calls waited out its own time-out.
				new System.Threading.Thread(() => Answer(context, host, site)) { IsBackground = true }.Start();
			}
		}

		private static void Answer(HttpListenerContext context, Host host, string site)
		{
			// One request a connection: a kept-alive connection that the listener drops later
			// reached the clients as a lost network.
			context.Response.KeepAlive = false;
			try
			{
				Serve(context, host, site);
				context.Response.Close();
			}
			catch (Exception e)
			{
				Console.WriteLine("{0} {1}: {2}", context.Request.HttpMethod, context.Request.Url, e);
				// Once the answer has begun, or its client is gone, no error status can follow.
				try
				{
					context.Response.StatusCode = 500;
					context.Response.Close();
				}
				catch (Exception)
				{
					context.Response.Abort();
				}
			}
		}

		private static void Serve(HttpListenerContext context, Host host, string site)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			string path = request.Url.AbsolutePath;
			byte[] body;
			Console.WriteLine("{0} {1}", request.HttpMethod, path);

			if (path.StartsWith(SERVICES) && request.HttpMethod == "POST")
			{
				byte[] input;
				using (MemoryStream stream = new MemoryStream())
				{
					request.InputStream.CopyTo(stream);
					input = stream.ToArray();
				}
				string[] headers = new string[] {
					request.ContentType, request.Headers["SOAPAction"], request.Headers["Authorization"] };
				int status;
				string contentType;
				body = host.Process(path.Substring(SERVICES.Length) + ".asmx", headers, input, out status, out contentType);
				response.StatusCode = status;
				response.ContentType = contentType;
			}
			else if (path.StartsWith(SERVICES))
			{
				body = System.Text.Encoding.UTF8.GetBytes(path.Substring(SERVICES.Length) + " is here.");
				response.ContentType = "text/plain";
			}
			else
			{
				string file = Path.Combine(site, Path.GetFileName(path));
				if (!File.Exists(file))
				{
					response.StatusCode = 404;
					return;
				}
				body = File.ReadAllBytes(file);
				response.ContentType = "text/xml";
			}
			// The whole answer in one piece: its length, not chunks, ends it.
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
		}
	}

	/// <summary>
	/// Runs one request through ASP.NET in the site's application domain.
	/// </summary>
	public class Host : MarshalByRefObject
	{
		public byte[] Process(string page, string[] headers, byte[] input, out int status, out string contentType)
		{
			Request request = new Request(page, headers, input);
			HttpRuntime.ProcessRequest(request);
			request.Done.WaitOne();
			status = request.Status;
			contentType = request.ContentType;
			return request.Output.ToArray();
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	/// <summary>
	/// A POST with its body and the headers a SOAP call carries (Content-Type, SOAPAction,
	/// Authorization); the response is collected in memory.
	/// </summary>
	public class Request : SimpleWorkerRequest
	{
		private string[] headers;
		private byte[] input;
		public MemoryStream Output = new MemoryStream();
		public int Status = 200;
		public string ContentType = "text/xml";
		public System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);

		public Request(string page, string[] headers, byte[] input) : base(page, string.Empty, TextWriter.Null)
		{
			this.headers = headers;
			this.input = input;
		}

		public override string GetHttpVerbName() { return "POST"; }

		public override string GetKnownRequestHeader(int index)
		{
			switch (index)
			{
				case HeaderContentType: return headers[0];
				case HeaderContentLength: return input.Length.ToString();
				case HeaderAuthorization: return headers[2];
			}
			return null;
		}

		public override string GetUnknownRequestHeader(string name)
		{
			return string.Equals(name, "SOAPAction", StringComparison.OrdinalIgnoreCase) ? headers[1] : null;
		}

		public override string[][] GetUnknownRequestHeaders()
		{
			return headers[1] == null ? new string[0][] : new string[][] { new string[] { "SOAPAction", headers[1] } };
		}

		public override byte[] GetPreloadedEntityBody() { return input; }
		public override int GetPreloadedEntityBodyLength() { return input.Length; }
		public override int GetTotalEntityBodyLength() { return input.Length; }
		public override bool IsEntireEntityBodyIsPreloaded() { return true; }
		public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

		public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }

		public override void SendKnownResponseHeader(int index, string value)
		{
			if (index == HeaderContentType) ContentType = value;
		}

		public override void SendUnknownResponseHeader(string name, string value)
		{
			if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase)) ContentType = value;
		}

		public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }

		public override void EndOfRequest() { Done.Set(); }
	}
}
