// Stand-in for BestHTTP: requests that post their fields through HttpClient and answer on the main thread in the next frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP {
	public enum HTTPMethods { Get, Post }

	public delegate void OnRequestFinishedDelegate(HTTPRequest request, HTTPResponse response);

	public class HTTPRequest {
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static List<HTTPRequest> sent = new List<HTTPRequest>();

		Uri uri;
		HTTPMethods method;
		OnRequestFinishedDelegate callback;
		List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		List<Tuple<string, byte[]>> binaries = new List<Tuple<string, byte[]>>();
		Task<HTTPResponse> task;
		int frame;

		static HTTPRequest() {
			Engine.Tick += Tick;
			Engine.WorldReset += () => sent.Clear();
		}

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback) {
			this.uri = uri;
			method = methodType;
			this.callback = callback;
		}

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		public void AddBinaryData(string fieldName, byte[] content) { binaries.Add(Tuple.Create(fieldName, content)); }

		// Fields go as a form (multipart/form-data when binary data is added).
		public void Send() {
			var message = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, uri);
			if (binaries.Count > 0) {
				var form = new MultipartFormDataContent();
				foreach (var f in fields) form.Add(new StringContent(f.Value), f.Key);
				foreach (var b in binaries) form.Add(new ByteArrayContent(b.Item2), b.Item1, b.Item1);
				message.Content = form;
			}
			else if (method == HTTPMethods.Post) message.Content = new FormUrlEncodedContent(fields);
			task = Answer(message);
			frame = Time.frameCount;
			sent.Add(this);
		}

		// Only this machine is reachable here: a request to another host fails as it would offline.
		static async Task<HTTPResponse> Answer(HttpRequestMessage message) {
			if (!message.RequestUri.IsLoopback) throw new HttpRequestException("no network to " + message.RequestUri.Host);
			using (var answer = await client.SendAsync(message).ConfigureAwait(false))
				return new HTTPResponse(await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
		}

		// Calls back the requests sent in an earlier frame, waiting for their answers, so that a round trip takes one frame.
		// A request that could not reach its server gets no response (null), as with the real library.
		static void Tick() {
			foreach (var r in sent.ToArray()) {
				if (r.frame >= Time.frameCount || !sent.Remove(r)) continue;
				((IAsyncResult) r.task).AsyncWaitHandle.WaitOne();
				HTTPResponse response = null;
				if (r.task.Status == TaskStatus.RanToCompletion) response = r.task.Result;
				else Debug.LogWarning("HTTP " + r.uri + " failed: " + (r.task.Exception == null ? "cancelled" : r.task.Exception.GetBaseException().Message));
				if (r.callback == null) continue;
				try { r.callback(r, response); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	public class HTTPResponse {
		public byte[] Data;
		public string DataAsText;

		public HTTPResponse(byte[] data) {
			Data = data;
			DataAsText = data == null ? null : Encoding.UTF8.GetString(data);
		}
	}
}
