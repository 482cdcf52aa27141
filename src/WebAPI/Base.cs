/*
 * Sends JSON HTTP requests asynchronously and reports the outcome through public fields that the
 * caller polls. A subclass fills parameters and calls BeginRequest from Request. GET and DELETE go
 * straight to ResponseCallback, while POST serializes parameters, writes the body in
 * RequestCallback and then waits for the response. ResponseCallback decodes the body through
 * GetResponse, parses the JSON, and counts the call as a success only when there is no errorCode
 * key and Deserialize returns true. Any exception goes to ExceptionAnalysis, which sets isError
 * and clears isBusy, and the is* checks then read errorCode or httpStatusCode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using UnityEngine;

namespace WebAPI
{
	public abstract class Base
	{
		/// <summary>
		/// Type of method
		/// </summary>
		public enum Method
		{
			/// <summary>
			/// BeginRequest turns these names into HTTP verbs with ToString().ToUpper(), so Delete
			/// becomes "DELETE".
			/// </summary>
			Get,
			Post,
			Put,
			Delete,
		}

		// HTTP通信のタイムアウト時間.
		public static int timeOut =  30000;

		/// <summary>
		/// Static, so every request shares it. It is assigned to each request's Proxy, and a null
		/// value sends the request with no proxy.
		/// </summary>
		public static WebProxy webProxy;

		public AppData appData;

		private HttpWebRequest webRequest;

		private string jsonText;

		private byte[] sendBytes;

		public bool isSuccess;

		/// <summary>
		/// Unity game time at which isTimeout starts to report true. It is set 60 seconds after
		/// BeginRequest and does not depend on timeOut.
		/// </summary>
		private float timeoutTime;

		/// <summary>
		/// True from BeginRequest until ResponseCallback or ExceptionAnalysis finishes.
		/// </summary>
		public bool isBusy;

		public bool isError;

		public string responseText;

		/// <summary>
		/// The MiniJSON parse result. A JSON object becomes a Dictionary&lt;string, object&gt;, and
		/// every errorCode check depends on that type.
		/// </summary>
		public object responseData;

		public HttpStatusCode httpStatusCode;

		public string errorMessage;

		public bool isFinished;

		public Action<Base> onFinished;

		/// <summary>
		/// Body fields for POST. BeginRequest adds "os" and "version" just before serializing,
		/// which overwrites any entries with the same names.
		/// </summary>
		protected Dictionary<string, object> parameters = new Dictionary<string, object>();

		public string stackTrace = string.Empty;

		public bool enableRetryOnError = true;

		public Base()
		{
			appData = AppData.GetInstance();
		}

		/// <summary>
		/// Once the request is aborted, a pending End call throws, so its callback runs
		/// ExceptionAnalysis and sets isError.
		/// </summary>
		public void Abort()
		{
			try
			{
				if (webRequest != null)
				{
					webRequest.Abort();
					isSuccess = false;
				}
			}
			catch (Exception exception)
			{
				ExceptionAnalysis(exception);
			}
		}

		/// <summary>
		/// Accepts a server certificate only when there is no SSL policy error, so any chain or
		/// name error fails the request.
		/// </summary>
		public bool AcceptAllCertifications(object sender, X509Certificate certification, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == SslPolicyErrors.None;
		}

		protected void BeginRequest(Method method, string requestUri, HttpWebRequest httpWebRequest = null)
		{
			try
			{
				isBusy = true;
				isError = false;
				// This sets a static callback, which applies to every request in the process and
				// not just this one.
				ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(AcceptAllCertifications);
				if (httpWebRequest == null)
				{
					webRequest = (HttpWebRequest)WebRequest.Create(requestUri);
				}
				else
				{
					webRequest = httpWebRequest;
				}
				webRequest.Proxy = webProxy;
				webRequest.KeepAlive = false;
				webRequest.Method = method.ToString().ToUpper();
				webRequest.ContentType = "application/json";
				webRequest.Accept = "application/json";
				webRequest.UserAgent = SystemInfo.deviceModel;
				webRequest.Timeout = timeOut;
				// The game-time deadline is 60 seconds, separate from the 30000 ms network
				// Timeout. For example, at Time.time 5 the deadline is 65.
				timeoutTime = Time.time + 60f;
				// GetResponse decodes the body according to the ContentEncoding the server
				// returns.
				webRequest.Headers.Add("Accept-Encoding", "deflate,gzip");
				webRequest.Headers.Add("Authorization", appData.accessToken);
				// Zero means no revision is known, so the header is left out.
				if (appData.systemData.masterRevision != 0)
				{
					webRequest.Headers.Add("MasterRevision", appData.systemData.masterRevision.ToString());
				}
				// GET and DELETE carry no body, so they skip RequestCallback.
				if (method == Method.Get || method == Method.Delete)
				{
					AppDebug.Log(string.Format("Request:[{0}] {1}", GetType().FullName, webRequest.RequestUri));
					webRequest.BeginGetResponse(new AsyncCallback(ResponseCallback), null);
				}
				if (method == Method.Post)
				{
					parameters["os"] = ConstData.OS_TYPE;
					parameters["version"] = 1;
					if (parameters != null)
					{
						jsonText = MiniJSON.Json.Serialize(parameters);
						sendBytes = Encoding.UTF8.GetBytes(jsonText);
						webRequest.ContentLength = sendBytes.Length;
						AppDebug.Log(string.Format("Request:[{0}] {1} {2}", GetType().FullName, webRequest.RequestUri, jsonText));
					}
					else
					{
						webRequest.ContentLength = 0L;
					}
					// The body bytes are not written here but in RequestCallback, once the stream
					// is ready.
					webRequest.BeginGetRequestStream(new AsyncCallback(RequestCallback), null);
				}
			}
			catch (Exception exception)
			{
				ExceptionAnalysis(exception);
			}
		}

		private void RequestCallback(IAsyncResult result)
		{
			try
			{
				// The stream is disposed before BeginGetResponse is called, which ends the request
				// body.
				using (Stream requestStream = webRequest.EndGetRequestStream(result))
				{
					if (sendBytes != null)
					{
						requestStream.Write(sendBytes, 0, sendBytes.Length);
					}
				}
				webRequest.BeginGetResponse(new AsyncCallback(ResponseCallback), null);
			}
			catch (Exception exception)
			{
				ExceptionAnalysis(exception);
			}
		}

		private void ResponseCallback(IAsyncResult result)
		{
			try
			{
				// EndGetResponse throws a WebException with ProtocolError for error status codes,
				// so those responses are handled in ExceptionAnalysis.
				using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.EndGetResponse(result))
				{
					GetResponse(webResponse);
					AppDebug.Log(string.Format("Response:[{0}] {1}", GetType().FullName, responseText));
					responseData = MiniJSON.Json.Deserialize(responseText);
					Dictionary<string, object> response = responseData as Dictionary<string, object>;
					// A response that is not a JSON object, such as an array, counts as having no
					// errorCode.
					bool noErrorCode = response == null || !response.ContainsKey("errorCode");
					// Deserialize runs only when no errorCode is present, because of short-circuit
					// evaluation.
					isSuccess = noErrorCode && Deserialize();
					isBusy = false;
				}
			}
			catch (Exception exception)
			{
				ExceptionAnalysis(exception);
			}
		}

		private void GetResponse(HttpWebResponse webResponse)
		{
			httpStatusCode = webResponse.StatusCode;
			using (Stream responseStream = webResponse.GetResponseStream())
			{
				using (MemoryStream rawStream = new MemoryStream())
				{
					// Copies the whole body into memory in 1 KB chunks. The position is then
					// rewound so the decompression streams read from the start.
					byte[] buffer = new byte[1024];
					int readSize = 0;
					while ((readSize = responseStream.Read(buffer, 0, buffer.Length)) > 0)
					{
						rawStream.Write(buffer, 0, readSize);
					}
					rawStream.Position = 0L;
					// Any other encoding, including an empty one, is read as plain UTF-8.
					switch (webResponse.ContentEncoding.ToLower())
					{
						case "gzip":
							using (Ionic.Zlib.GZipStream gzipStream = new Ionic.Zlib.GZipStream(rawStream, Ionic.Zlib.CompressionMode.Decompress))
							{
								using (MemoryStream decodedStream = new MemoryStream())
								{
									while ((readSize = gzipStream.Read(buffer, 0, buffer.Length)) > 0)
									{
										decodedStream.Write(buffer, 0, readSize);
									}
									responseText = Encoding.UTF8.GetString(decodedStream.ToArray());
								}
							}
							break;
						case "deflate":
							using (Ionic.Zlib.DeflateStream deflateStream = new Ionic.Zlib.DeflateStream(rawStream, Ionic.Zlib.CompressionMode.Decompress))
							{
								using (MemoryStream decodedStream = new MemoryStream())
								{
									while ((readSize = deflateStream.Read(buffer, 0, buffer.Length)) > 0)
									{
										decodedStream.Write(buffer, 0, readSize);
									}
									responseText = Encoding.UTF8.GetString(decodedStream.ToArray());
								}
							}
							break;
						default:
							responseText = Encoding.UTF8.GetString(rawStream.ToArray());
							break;
					}
				}
			}
		}

		private void ExceptionAnalysis(Exception e)
		{
			WebException webException = e as WebException;
			// Only a protocol error carries a server response. For timeouts or connection
			// failures, httpStatusCode keeps its earlier value.
			if (webException != null && webException.Status == WebExceptionStatus.ProtocolError)
			{
				HttpWebResponse webResponse = webException.Response as HttpWebResponse;
				if (webResponse != null)
				{
					httpStatusCode = webResponse.StatusCode;
					if (AppDebug.isEnableLog)
					{
						GetResponse(webResponse);
						// When logging is enabled, the error body is saved as an .html file named
						// with a yyyyMMddHHmmss timestamp and the class's full name.
						using (StreamWriter writer = new StreamWriter(string.Format("{0}{1}API_{2}_{3}.html", appData.currentDataPath, Path.DirectorySeparatorChar, DateTime.Now.ToString("yyyyMMddHHmmss"), GetType().FullName)))
						{
							writer.Write(responseText);
						}
					}
				}
			}
			errorMessage = e.Message;
			isError = true;
			isBusy = false;
			AppDebug.Log(string.Format("Error:[{0}] {1}", GetType().FullName, e.Message));
		}

		/// <summary>
		/// Subclasses override this to fill parameters and call BeginRequest.
		/// </summary>
		public virtual void Request()
		{
		}

		/// <summary>
		/// Before any request, timeoutTime is 0, so this already returns true.
		/// </summary>
		public bool isTimeout()
		{
			return timeoutTime <= Time.time;
		}

		/// <summary>
		/// Hook for subclasses, called only when the response has no errorCode. Returning false
		/// marks the request as failed.
		/// </summary>
		protected virtual bool Deserialize()
		{
			return true;
		}

		/// <summary>
		/// Returns true for errorCode 10 and also sets isSuccess. A missing code, or a GetLong
		/// exception, gives false.
		/// </summary>
		public bool isMaintenance()
		{
			try
			{
				Dictionary<string, object> response = responseData as Dictionary<string, object>;
				if (response != null && response.ContainsKey("errorCode") && IDictionaryExtensions.GetLong(response, "errorCode") == 10L)
				{
					isSuccess = true;
					return true;
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The result is inverted here: errorCode 11 returns false and sets isSuccess, a missing
		/// code returns true, and an exception returns false.
		/// </summary>
		public bool isLatestMaster()
		{
			try
			{
				Dictionary<string, object> response = responseData as Dictionary<string, object>;
				if (response != null && response.ContainsKey("errorCode") && IDictionaryExtensions.GetLong(response, "errorCode") == 11L)
				{
					isSuccess = true;
					return false;
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Returns true for errorCode 12 and sets isSuccess. Any other case returns false.
		/// </summary>
		public bool isForceUpdate()
		{
			try
			{
				Dictionary<string, object> response = responseData as Dictionary<string, object>;
				if (response != null && response.ContainsKey("errorCode") && IDictionaryExtensions.GetLong(response, "errorCode") == 12L)
				{
					isSuccess = true;
					return true;
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// errorCode 100 returns false and sets isSuccess. A missing code returns true, and an
		/// exception returns false.
		/// </summary>
		public bool isValidAccessToken()
		{
			try
			{
				Dictionary<string, object> response = responseData as Dictionary<string, object>;
				if (response != null && response.ContainsKey("errorCode") && IDictionaryExtensions.GetLong(response, "errorCode") == 100L)
				{
					isSuccess = true;
					return false;
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Only these six 5xx codes return false and set isSuccess. Every other code returns true,
		/// including 4xx and the default 0 before any response.
		/// </summary>
		public bool isValidStatusCode()
		{
			if (httpStatusCode == HttpStatusCode.BadGateway || httpStatusCode == HttpStatusCode.GatewayTimeout || httpStatusCode == HttpStatusCode.HttpVersionNotSupported || httpStatusCode == HttpStatusCode.InternalServerError || httpStatusCode == HttpStatusCode.NotImplemented || httpStatusCode == HttpStatusCode.ServiceUnavailable)
			{
				isSuccess = true;
				return false;
			}
			return true;
		}
}
}
