/*
 * Checks whether a URL answers an HTTP request within a timeout through a given proxy, returning
 * true or false instead of throwing.
 */
using System;
using System.Net;

namespace utils.helpers
{
	public abstract class HttpUtils
	{
		/// <summary>
		/// The timeout is in milliseconds, so this is 15 seconds.
		/// </summary>
		public const int kDefaultTimeout = 15000;
		public static bool VerifyConnection(string url, IWebProxy proxy)
		{
			return VerifyConnection(url, kDefaultTimeout,proxy);
		}
		public static bool VerifyConnection(string url, int timeout, IWebProxy proxy)
		{	
			try
			{
				HttpWebRequest wreq = (HttpWebRequest)WebRequest.Create(url);			
				wreq.Timeout = timeout;
				ConfigurationManager.ToConsole("WebProxy settings - {0}",Convert.ToString(proxy));
				wreq.Proxy = proxy;
				
				wreq.MediaType = "text/html";
				WebResponse wres = wreq.GetResponse();
				wres.Close();
				return true;
			}
			catch(Exception ex)
			{
				ConfigurationManager.ToConsole("VerifyConnection throws exception: {0}",ex.Message);
				return false;
			}
		}
		public static bool VerifyConnection(string url, int timeout, bool stripActionOffUrl, WebProxy proxy)
		{
			if(stripActionOffUrl)			
				url = url.Substring(0,url.LastIndexOf("/")+1);
			
			return VerifyConnection(url, timeout,proxy);
		}
	}
}
