/*
 * Sends a web request and, as a coroutine, tries it up to three times. Each try builds a fresh
 * UnityWebRequest from the stored URI, method and parameter, and disposes of the one before. After
 * a failed try it waits before the next. When the loop ends, Done becomes true whether the last
 * try worked or not, so callers read Success before they read Text or Data. Dispose frees only the
 * last request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 请求发起-响应解析
/// 自动尝试次数
/// </summary>
public class HttpRequest : IDisposable {
	/// <summary>
	/// Holds the latest try; the getters read it, and createRequest replaces it on each try.
	/// </summary>
	private UnityWebRequest request;
	private string uri;
	private RequestMethod method;
	private object param;
	/// <summary>
	/// Recorded once in the constructor; createRequest uses it to choose the overload, so only
	/// exact string, byte[] or WWWForm parameters are sent.
	/// </summary>
	private Type typeOfParam;
	private bool isDone;
	private int tryCount = 3;
	private float retryInterval = 3f;
	/// <summary>
	/// In seconds; it is copied onto every new request.
	/// </summary>
	private int timeout = 10;

	public HttpRequest(string uri, RequestMethod method, object param = null, int timeout = 10) {
		this.uri = uri;
		this.method = method;
		this.param = param;
		this.timeout = timeout;
		isDone = false;
		if (this.param != null) {
			typeOfParam = this.param.GetType();
		}
	}

	public bool Success {
		get {
			// Needs both a transport without error and an HTTP 200 status; any other code, such as
			// 304, counts as failure.
			return request != null && !request.isError && request.responseCode == 200;
		}
	}

	public bool Done {
		get {
			return isDone;
		}
	}

	public float DownloadProgress {
		get {
			return request == null ? 0f : request.downloadProgress;
		}
	}

	public string Text {
		get {
			if (request == null || request.downloadHandler == null) {
				return string.Empty;
			}
			return request.downloadHandler.text;
		}
	}

	public byte[] Data {
		get {
			if (request == null || request.downloadHandler == null) {
				return null;
			}
			return request.downloadHandler.data;
		}
	}

	/// <summary>
	/// Leaves request null for GET-less combinations such as PUT with a WWWForm, POST with byte[],
	/// or PUT or POST with no parameter; Send then stops at once.
	/// </summary>
	private void createRequest() {
		if (request != null) {
			request.Dispose();
			request = null;
		}
		switch (method) {
			case RequestMethod.GET:
				request = UnityWebRequest.Get(uri);
				break;
			case RequestMethod.PUT:
				if (param != null) {
					if (typeOfParam == typeof(string)) {
						request = UnityWebRequest.Put(uri, (string)param);
					} else if (typeOfParam == typeof(byte[])) {
						request = UnityWebRequest.Put(uri, (byte[])param);
					}
				}
				break;
			case RequestMethod.POST:
				if (param != null) {
					if (typeOfParam == typeof(string)) {
						request = UnityWebRequest.Post(uri, (string)param);
					} else if (typeOfParam == typeof(WWWForm)) {
						request = UnityWebRequest.Post(uri, (WWWForm)param);
					}
				}
				break;
		}
		if (request != null) {
			request.timeout = timeout;
		}
	}

	public void Dispose() {
		if (request != null) {
			request.Dispose();
		}
	}

	/// <summary>
	/// Must run through StartCoroutine. Example: two failures and then a success take three sends
	/// and two 3-second waits.
	/// </summary>
	public IEnumerator Send() {
		int tries = 0;
		while (tries < tryCount) {
			++tries;
			createRequest();
			if (request == null) {
				break;
			}
			yield return request.Send();
			if(request.isError || request.responseCode != 200) {
				Debug.LogError(string.Format ("http request fail! url: [ {0} ], err: [ {1} ], code: [ {2} ]", uri, request.error, request.responseCode));
				yield return new WaitForSeconds (retryInterval);
				continue;
			}
			break;
		}
      
		isDone = true;
	}
  
  ///<summary>
  /// 获取时间戳
  /// </summary>
  public static string TimeStamp{
      get{
        // Seconds since the Unix epoch in UTC, truncated to an int and prefixed as a "?V=" query
        // string.
        TimeSpan t = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1));
        int timestamp = Convert.ToInt32(t.TotalSeconds);
        return "?V="+timestamp.ToString();
      }
  }

	/// <summary>
	/// http请求方法
	/// </summary>
	public enum RequestMethod {
		GET,
		POST,
		PUT
	}
}
