/*
 * Directory web service client that sends HTTP Basic credentials with every request.
 * InitializeService builds it with the URL and proxy from configuration and keeps the SHA-1 hash
 * of the password, and GetWebRequest turns the stored pair into the header.
 */
using System;
using System.Text;
using utils.helpers;
using client.ui.helpers;

namespace client.services
{	
	public class CalmeTroService : client.CalmeTrovc.CalmeTroWebServiceService 
	{	
		private string authUser = String.Empty;
		private string authPass = String.Empty;

		private CalmeTroService()
		{
			this.Url = utils.helpers.ConfigurationManager.GetString("LINK_WEB_SERVICE");
			this.Proxy = Options.WebProxy;
			utils.helpers.ConfigurationManager.ToConsole("WebProxy settings - {0}", new String[] {Proxy.ToString()});
		}

        public string AuthUser
        {
            get { return authUser; }
            set { authUser = value; }
        }

        public string AuthPass
        {
            get { return authPass; }
            set { authPass = value; }
        }
		
		protected override System.Net.WebRequest GetWebRequest(Uri uri)
		{
			System.Net.WebRequest request = base.GetWebRequest(uri);

			// If either value is empty, no header is added, so a client built by the constructor
			// alone sends requests without credentials.
			if (authUser != String.Empty && authPass != String.Empty)
			{
				string basicAuth = authUser + ":" + authPass;
				byte[] base64Buffer = Encoding.UTF8.GetBytes(basicAuth);
				basicAuth = Convert.ToBase64String(base64Buffer);
				basicAuth = "Basic " + basicAuth;
                request.Headers["AUTHORIZATION"] = basicAuth;
			}		
			return request;
		}

		public static CalmeTroService InitializeService(string username, string password)
		{
			CalmeTroService service = new CalmeTroService();
			service.PreAuthenticate = true;
            service.AuthUser = username;
            // Only the hash is kept and sent; RegistrationForm registers the same SHA-1 hash, so
            // the two agree.
            service.AuthPass = Crypt.GetHash_SHA1(password);
            return service;
		}

		public bool VerifyConnection()
		{
			return HttpUtils.VerifyConnection(Url, Proxy);
		}
	}
}
