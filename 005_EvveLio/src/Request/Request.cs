/*
 * Signs, sends and logs calls to the storage service. execute serializes a RequestParams object to
 * JSON and signs it with an MD5 chain over the token secret, user id, request time and payload
 * digest. It then posts payload, credentials and version as a form body to the protocol, host and
 * the object's endPoint, and routes the raw response to log files by error code before returning
 * the parsed Response. describe posts an empty body to the _describe/ path and does no signing or
 * logging.
 */
using System;
using System.Text;
using System.Web;
using System.Security.Cryptography;
using Newtonsoft.Json;
using EvveLio.Utilities;
using System.Text.RegularExpressions;
using MPCBClient.Utilities;

namespace EvveLio.Request
{
	public static class Request<T, TReturn> where T : RequestParams<TReturn>
	{
		private const string SERVICE_POINT = "svc.storage.example/";

		public static Response<TReturn> execute(T paramObject, string token, string tokenSecret, long userId, long requestTimeOverride)
		{

      // A zero override means the tick count is used. Either way, values below 100 are raised to
      // 100, so an override of 5 and a tick count of 42 both become 100.
      long requestTime = requestTimeOverride == 0L ? Math.Abs(Environment.TickCount) : requestTimeOverride;
      if (requestTime < 100)
        requestTime = 100;
      string requestTimeString = requestTime.ToString();
      // Newtonsoft serializes public members by default, so the internal endPoint and
      // AdditionalLogFile stay out of the payload.
      string json = Newtonsoft.Json.JsonConvert.SerializeObject(paramObject, Formatting.None);
      string jsonMD5 = Hash.MD5(json, Encoding.UTF8);
      // The hashed text is the token secret, a dash, the numeric sum of userId and requestTime, a
      // colon and the payload's MD5; for userId 7 and requestTime 1000 that is the secret followed
      // by -1007: and the digest. Any change to the JSON text changes the signature.
      string finalHash = Hash.MD5(tokenSecret + "-" + (userId + requestTime) + ":" + jsonMD5, Encoding.UTF8);

      Auth requestObject = new Auth(token, finalHash, requestTime, RequestConfig.APP_VERSION, RequestConfig.AppKey);
      string authJson = Newtonsoft.Json.JsonConvert.SerializeObject(requestObject, Formatting.None);
      string payloadParameter = "payload=" + System.Web.HttpUtility.UrlEncode(json);
      string authParameter = "credentials=" + System.Web.HttpUtility.UrlEncode(authJson);
            
      string logMessage = requestTimeString + " - " + "(" + paramObject.endPoint + ") payload=" + json + "&credentials=" + authJson;
      Response<TReturn> response = Response<TReturn>.fromJson(ClientRequest.doWebRequest(RequestConfig.Protocol + "://" + SERVICE_POINT + paramObject.endPoint, Encoding.UTF8.GetBytes(payloadParameter + "&" + authParameter + "&version=" + HttpUtility.UrlEncode(RequestConfig.FLOW_VERSION)), requestTimeString, paramObject.infiniteRetryOnWebException, 3, RequestConfig.USER_AGENT));
      
      if (response.error.code == 999)
      {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("Unable to decode server response");
        if (paramObject.endPoint != "account/create") //do not log pass
          sb.AppendLine("request = " + logMessage);
        sb.AppendLine("response = " + response.raw);
        sb.AppendLine("stack trace:");
        sb.AppendLine(response.stackTrace);
        LoggerM.logMessage(sb.ToString(), LoggerM.LogFile.SERVER_DECODE_LOG);
      }
      else
      {
        // Matches "code": when it is not directly followed by 200, so a body with "code":401 is
        // written to the REQUEST log and one with "code":200 is not.
        Regex errorCheckRegex = new Regex("\"\\bcode\\b\":((?!200))");
        string requestLogMessage = "<< (" + requestTimeString + ") " + response.raw + Environment.NewLine + Environment.NewLine;
        if (paramObject.endPoint != "account/create") //do not log pass
          requestLogMessage = logMessage + Environment.NewLine + requestLogMessage;

        if (errorCheckRegex.IsMatch(response.raw))
          LoggerM.logMessage(requestLogMessage, LoggerM.LogFile.REQUEST);

        // Request types that name another log file get every exchange written there, whatever the
        // code.
        if (paramObject.AdditionalLogFile != LoggerM.LogFile.REQUEST)
          LoggerM.logMessage(requestLogMessage, paramObject.AdditionalLogFile);

        // For 401 responses the raw request and response go to the AUTH log as TDES-encrypted
        // JSON.
        if (response.error.code == 401)
        {
          var debugObject = new System.Collections.Generic.Dictionary<string, object>();
          debugObject["rawRequest"] = logMessage;
          debugObject["rawResponse"] = response.raw;

          LoggerM.logMessage("request error debug data: (" + Encryption.EncryptStringTDES(JsonConvert.SerializeObject(debugObject), "ENCRYPTION_KEY_PLACEHOLDER") + ")", LoggerM.LogFile.AUTH);
        }
      }
			
			return response;
		}

    public static Response<DescribeResult> describe(string endPoint)
    {
      // Leading slashes are stripped so the path joins after _describe/ with a single slash.
      // Unlike in execute, the tick count here is not clamped.
      endPoint = endPoint.TrimStart(new char[] { '/' });
      string requestTimeString = Environment.TickCount.ToString();
      return Response<DescribeResult>.fromJson(ClientRequest.doWebRequest(RequestConfig.Protocol + "://" + SERVICE_POINT + "_describe/" + endPoint, new byte[] { }, requestTimeString, false, 3, ""));

    }
	}
}
