// Stand-in for the Facebook SDK: sign-in as the user FB_USER ("id:name"), whose friends are FB_FRIENDS ("id:name,id:name"); answers come next frame.
// Like the real SDK it keeps the sign-in on the device: the signed-in id is remembered in the save folder until LogOut.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity {
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	/// <summary>
	/// Results here carry only the raw text and the cancel flag; the SDK's results also give an
	/// Error and a parsed ResultDictionary.
	/// </summary>
	public interface IResult {
		string RawResult { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IAppRequestResult : IResult { }

	class Result : ILoginResult, IGraphResult, IAppRequestResult {
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public override string ToString() { return "Result " + (Cancelled ? "cancelled" : RawResult); }
	}

	/// <summary>
	/// This token holds only the user id; the SDK's token also carries the token string, its expiry
	/// and the granted permissions.
	/// </summary>
	public class AccessToken {
		public static AccessToken CurrentAccessToken;
		public string UserId;
	}

	public static class FB {
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return user != null; } }
		static List<KeyValuePair<int, Action>> answers = new List<KeyValuePair<int, Action>>();
		static string[] user;
		static int requests;

		static FB() {
			Engine.Tick += () => {
				foreach (var a in answers.ToArray()) {
					if (a.Key >= Time.frameCount || !answers.Remove(a)) continue;
					try { a.Value(); }
					catch (Exception e) { Debug.LogException(e); }
				}
			};
			Engine.WorldReset += () => { answers.Clear(); IsInitialized = false; SignIn(null); };
		}

		static string Remembered { get { return Path.Combine(Application.persistentDataPath, "fb_login"); } }

		static void SignIn(string[] signedIn) {
			user = signedIn;
			AccessToken.CurrentAccessToken = user == null ? null : new AccessToken { UserId = user[0] };
		}

		static void Answer(Action answer) { answers.Add(new KeyValuePair<int, Action>(Time.frameCount, answer)); }

		// "id:name" pairs, comma separated.
		static string[][] Users(string setting) {
			var value = Environment.GetEnvironmentVariable(setting);
			if (string.IsNullOrEmpty(value)) return new string[0][];
			return value.Split(',').Where(s => s.Contains(':')).Select(s => s.Trim().Split(new[] { ':' }, 2)).ToArray();
		}

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null) {
			Answer(() => {
				IsInitialized = true;
				var named = Users("FB_USER").FirstOrDefault();
				if (named != null && File.Exists(Remembered) && File.ReadAllText(Remembered) == named[0]) SignIn(named);
				if (onInitComplete != null) onInitComplete();
			});
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
			// The permissions are ignored, and no login dialog is shown as it is by the SDK.
			Answer(() => {
				SignIn(Users("FB_USER").FirstOrDefault());
				if (user != null) {
					Directory.CreateDirectory(Application.persistentDataPath);
					File.WriteAllText(Remembered, user[0]);
				}
				var result = new Result { Cancelled = user == null };
				result.RawResult = user == null ? "{\"cancelled\":true}" : new JObject { { "user_id", user[0] } }.ToString(Formatting.None);
				Debug.Log("[fb] login " + (user == null ? "cancelled (no FB_USER)" : "as " + user[0] + " " + user[1]));
				if (callback != null) callback(result);
			});
		}

		public static void LogOut() {
			SignIn(null);
			File.Delete(Remembered);
		}

		/// <summary>
		/// This only logs; the SDK reports an app activation event to Facebook.
		/// </summary>
		public static void ActivateApp() { Debug.Log("[fb] ActivateApp"); }

		// "me?fields=..." gives the user's name, id and email; "me/friends..." the friends who play.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback) {
			Answer(() => {
				var result = new Result();
				string path = query.Split('?')[0].Trim('/');
				if (user == null) Debug.LogWarning("[fb] API " + query + ": not logged in");
				else if (path == "me") result.RawResult = new JObject { { "name", user[1] }, { "id", user[0] }, { "email", user[0] + "@example.com" } }.ToString(Formatting.None);
				else if (path == "me/friends")
					result.RawResult = new JObject { { "data", new JArray(Users("FB_FRIENDS").Select(f => new JObject { { "id", f[0] }, { "name", f[1] }, { "installed", true } })) } }.ToString(Formatting.None);
				else Debug.LogWarning("[fb] API " + query + ": unknown path");
				if (callback != null) callback(result);
			});
		}

		// Sent to the first friends, as many as maxRecipients allows.
		public static void AppRequest(string message, int? maxRecipients = null, string title = "", FacebookDelegate<IAppRequestResult> callback = null) {
			Answer(() => {
				var result = new Result { Cancelled = user == null };
				if (user != null) {
					var to = Users("FB_FRIENDS").Select(f => f[0]).Take(maxRecipients ?? int.MaxValue);
					result.RawResult = new JObject { { "request", (++requests).ToString() }, { "to", new JArray(to) } }.ToString(Formatting.None);
					Debug.Log("[fb] AppRequest \"" + title + "\": " + message + " -> " + result.RawResult);
				}
				if (callback != null) callback(result);
			});
		}
	}
}
