/*
 * Wraps the portal web service client used to exchange ini data, signatures and authentication
 * with the server. The client and its SOAP header are static, so every Portal instance shares
 * them, and only the first construction sets the URL. Later constructions with another URL leave
 * it unchanged. AuthenticateClient fills the shared header that later calls carry, and IsAvailable
 * probes whether the service can be reached.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Web.Services.Protocols;

using NLog;

using TachiFox.ch.tachifox.portal;

using TachiFoxLib.Models;
using TachiFoxLib.Models.Communication;
using TachiFoxLib.Models.INI;

namespace TachiFox.Models.Communication
{
	public class Portal : Base
	{
		#region Allgemein
		private static Logger logger = LogManager.GetCurrentClassLogger();

		private static TachiFoxPortal _tFPortalInstance;
		private static SecuredWebServiceHeader _soapHeader;

		public static readonly string WebServiceExtension = ".asmx";

		public const int NextCommMonthInterval = 1;
		public const int ExpireDateMonthInterval = 12;
		#endregion

		#region Constructor
		public Portal() 
		{
			CreateTFPortalInstance();
		}
		public Portal(string webserviceUrl) 
		{
			CreateTFPortalInstance(webserviceUrl);
		}
		#endregion

		#region CreateTFPortalInstance
		private static void CreateTFPortalInstance()
		{
			CreateTFPortalInstance(null);
		}

		/// <summary>
		/// This runs only while the shared client is null. A non-empty URL that differs from the
		/// fixed portal address is logged and replaced by it, then gets the ".asmx" extension
		/// appended if it is missing. A null or empty URL leaves the client's default URL. Web
		/// errors during setup are swallowed, which leaves whatever was created up to that point.
		/// </summary>
		private static void CreateTFPortalInstance(string webServiceUrl)
		{
			try 
			{ 
				if (_tFPortalInstance == null)
				{
					_tFPortalInstance = new TachiFoxPortal();
					if (!String.IsNullOrEmpty(webServiceUrl))
					{
						if (webServiceUrl != "https://tachifox.portal.example/TachiFoxPortal")
						{
							logger.Log(LogLevel.Error, "INI-Pfad ohne HTTPS");
							webServiceUrl = "https://tachifox.portal.example/TachiFoxPortal";
						}
						if (!webServiceUrl.ToLower().EndsWith(WebServiceExtension))
						{
							webServiceUrl += WebServiceExtension;
						}
						_tFPortalInstance.Url = webServiceUrl;
					}
				}
				if (_soapHeader == null)
				{
					_soapHeader = new SecuredWebServiceHeader();
				}
			} 
			catch (WebException){}
		}
		#endregion

		#region GetIniResponse
		/// <summary>
		/// Sends only the ids that are non-null and non-empty. Returns null when there is no
		/// client, no input or an empty reply; otherwise each returned string becomes the Action of
		/// a ResponseParameter. SOAP and web errors reach the caller.
		/// </summary>
		public List<ResponseParameter> GetIniResponse(List<RequestParameter> requestParams)
		{
			try
			{
				if (_tFPortalInstance == null || requestParams == null || requestParams.Count == 0)
				{
					return null;
				}

				var ids = new List<string>();
				foreach (var parameter in requestParams)
				{
					if (parameter != null && !String.IsNullOrEmpty(parameter.Id))
					{
						ids.Add(parameter.Id);
					}
				}

				var strArray = _tFPortalInstance.GetIniResponse(ids.ToArray());
				if (strArray == null || !strArray.Any())
				{
					return null;
				}

				var responseParams = new List<ResponseParameter>();
				foreach (string resultAction in strArray)
				{
					responseParams.Add(new ResponseParameter {Action = resultAction});
				}

				return responseParams;
			}
			catch (SoapException)
			{
				throw;
			}
			catch (WebException)
			{
				throw;
			}
		}
		#endregion

		#region UpdateIni
		public Ini UpdateIni(Ini ini, string requestParam)
		{
			if (_tFPortalInstance == null)
			{
				return null;
			}

			try
			{
				// The ini is sent in its WriteToBytes form, while CreateSignature sends
				// WriteToFileBytes. The server's reply is parsed back into a new Ini.
				byte[] iniBytes = ini.WriteToBytes();
				if (iniBytes == null)
				{
					return null;
				}

				byte[] newIniBytes = null;
				newIniBytes = _tFPortalInstance.UpdateIni(iniBytes, requestParam);

				return newIniBytes == null ? null : Ini.ReadFromBytes(newIniBytes);
			}
			catch(SoapException)
			{
				throw;
			}
			catch (WebException)
			{
				throw;
			}
		}
		#endregion

		#region CreateSignature
		public IniSignature CreateSignature(string ident, Ini ini, string requestParam)
		{
			if (_tFPortalInstance == null)
			{
				return null;
			}

			try
			{
				byte[] iniBytes = ini.WriteToFileBytes();
				if (iniBytes == null)
				{
					return null;
				}

				// Only web errors are swallowed here and turned into null; a SOAP fault still
				// propagates to the caller.
				byte[] newIniSignBytes = _tFPortalInstance.GetIniSign(ident, iniBytes, requestParam);

				return newIniSignBytes == null ? null : IniSignature.ReadFromBytes(newIniSignBytes);
			}
			catch (WebException)
			{
			}

			return null;
		}
		#endregion

		#region AuthenticateClient
		public bool AuthenticateClient(string installationNbr, string email)
		{
			try 
			{
				if (_tFPortalInstance == null)
				{
					logger.Warn("Portal nicht verfügbar");
					return false;
				}

				// The header is shared, so the credentials set here travel with every later call
				// on the client. Once a token arrives, the token is kept and the email cleared; an
				// empty token or any exception yields false.
				_soapHeader.InstallationNbr = installationNbr;
				_soapHeader.Email = email;
				_tFPortalInstance.SecuredWebServiceHeaderValue = _soapHeader;

				string authToken = _tFPortalInstance.AuthenticateInstClient();
				if (String.IsNullOrEmpty(authToken))
				{
					return false;
				}
				_soapHeader.AuthenticatedToken = authToken;
				_soapHeader.Email = null;

				return true;
			}
			catch(Exception)
			{
			    return false;
			}
		}
		#endregion

		#region Properties
		public string WebServiceUrl
		{
			get { return _tFPortalInstance.Url; }
		}

		public string WebServiceUrlWithoutExtension
		{
			get
			{
				// Removes every occurrence of the extension, so "Portal.asmx" becomes "Portal".
				// Returns empty when there is no URL or the URL does not contain the extension.
				return !String.IsNullOrEmpty(WebServiceUrl) && WebServiceUrl.Contains(WebServiceExtension)
					? WebServiceUrl.Replace(WebServiceExtension, String.Empty) : String.Empty;
			}
		}

		public bool IsAvailable
		{
			get
			{
				if (_tFPortalInstance == null)
				{
					return false;
				}

				// Any exception from the probe is logged and counted as unavailable; the state the
				// probe returns is discarded.
				try
				{
					_tFPortalInstance.GetCommState();  // nur zu testzwecken, ob TF-Portal überhaupt erreichbar
				}
				catch (Exception ex)
				{
					logger.Error(() => ex.ToString());
					return false;
				}

				return true;
			}
		}
		#endregion
	}
}
