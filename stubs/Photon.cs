// Stand-in for the Photon PUN client: rooms, players, custom properties and events through the server stand-in's photon/ routes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon {
	// Photon's Hashtable: a missing key reads as null.
	public class Hashtable : Dictionary<object, object> {
		public new object this[object key] {
			get { object v; TryGetValue(key, out v); return v; }
			set { base[key] = value; }
		}
		public override string ToString() { return "{" + string.Join(", ", this.Select(p => p.Key + "=" + p.Value)) + "}"; }
	}

	/// <summary>
	/// PUN's ReceiverGroup also has MasterClient, which is missing here, so RaiseEvent can reach
	/// only the others or everyone.
	/// </summary>
	public enum ReceiverGroup { Others, All }
}

namespace Photon { class Namespace { } }

/// <summary>
/// Both are empty here; in PUN the stream carries a PhotonView's serialized state, and the message
/// info gives the sender and timestamp of an RPC.
/// </summary>
public class PhotonStream { }
public struct PhotonMessageInfo { }

public class TypedLobby {
	public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions {
	public int maxPlayers;
	public bool isOpen = true, isVisible = true;
}

/// <summary>
/// Only the receiver group is kept; PUN's options also take target actors, caching and interest
/// groups.
/// </summary>
public class RaiseEventOptions {
	public ReceiverGroup Receivers;
}

public class PhotonPlayer {
	internal int id = -1;
	public Hashtable customProperties = new Hashtable();

	// Applied here at once; in a room also sent to the others, and OnPhotonPlayerPropertiesChanged is raised here too.
	public void SetCustomProperties(Hashtable propertiesToSet) {
		JToken props = PhotonNetwork.Encode(propertiesToSet);
		PhotonNetwork.Merge(customProperties, props);
		if (PhotonNetwork.room == null || !PhotonNetwork.room.players.Contains(this)) return;
		PhotonNetwork.Send(new JObject { { "op", "props" }, { "actor", id }, { "props", props } });
		PhotonNetwork.Deliver(() => PhotonNetwork.Callback("OnPhotonPlayerPropertiesChanged", (object) new object[] { this, PhotonNetwork.Decode(props) }));
	}
}

public class Room {
	public string name;
	public Hashtable customProperties = new Hashtable();
	internal List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int master;

	public int playerCount { get { return players.Count; } }

	/// <summary>
	/// Unlike PUN, no OnPhotonCustomRoomPropertiesChanged is raised for room properties, neither
	/// here nor when another client's change arrives.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet) {
		JToken props = PhotonNetwork.Encode(propertiesToSet);
		PhotonNetwork.Merge(customProperties, props);
		if (this == PhotonNetwork.room) PhotonNetwork.Send(new JObject { { "op", "roomprops" }, { "props", props } });
	}
}

// Each frame (Engine.Tick) takes the answer to the last request (waiting for it if it is not in yet), delivers what it
// brings in order, then sends the operations called since (or a poll). A timer keeps the session alive while no frames run.
public static class PhotonNetwork {
	public delegate void EventCallback(byte eventCode, object content, int senderId);
	public static EventCallback OnEventCall;
	public static PhotonPlayer player = new PhotonPlayer();
	public static Room room;

	static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
	static string server, session;         // session: this connection's id, null when disconnected
	static bool connected, joining;
	static List<JObject> outbox = new List<JObject>();
	static Queue<Action> inbox = new Queue<Action>();
	static Task<string> reply;
	static JObject[] sent;
	static string sentSession;
	static int loadFrame = -1;
	static Timer keepAlive;

	static PhotonNetwork() {
		Engine.Tick += Tick;
		Engine.WorldReset += Reset;
	}

	public static PhotonPlayer[] playerList { get { return room == null ? new PhotonPlayer[0] : room.players.ToArray(); } }
	public static bool isMasterClient { get { return room != null && room.master == player.id; } }

	/// <summary>
	/// gameVersion is ignored and the server comes from GAME_SERVER; PUN reads the server from its
	/// settings and keeps clients of different game versions apart.
	/// </summary>
	public static bool ConnectUsingSettings(string gameVersion) {
		if (session != null) { Debug.LogWarning("[Photon] ConnectUsingSettings: already connected"); return false; }
		string url = Environment.GetEnvironmentVariable("GAME_SERVER");
		if (string.IsNullOrEmpty(url)) { Deliver(() => Callback("OnFailedToConnectToPhoton")); return false; }
		server = url.TrimEnd('/') + "/photon/";
		session = Guid.NewGuid().ToString("N");
		Send(new JObject { { "op", "connect" } });
		if (keepAlive == null) keepAlive = new Timer(_ => { string s = session; if (s != null) Forget("alive", new JObject { { "session", s } }); }, null, 2000, 2000);
		return true;
	}

	/// <summary>
	/// No OnDisconnectedFromPhoton follows here, unlike PUN, which raises it once the connection is
	/// closed.
	/// </summary>
	public static void Disconnect() {
		string s = session;
		if (s == null) return;
		Drop();
		outbox.Add(new JObject { { "session", s }, { "op", "disconnect" } });
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
		RoomOptions o = roomOptions ?? new RoomOptions();
		return Join(new JObject { { "op", "create" }, { "name", roomName ?? "" }, { "maxPlayers", o.maxPlayers }, { "isOpen", o.isOpen }, { "isVisible", o.isVisible } });
	}
	public static bool JoinRoom(string roomName) { return Join(new JObject { { "op", "join" }, { "name", roomName ?? "" } }); }
	public static bool JoinRandomRoom() { return Join(new JObject { { "op", "random" } }); }

	static bool Join(JObject op) {
		if (!connected || joining || room != null) { Debug.LogError("[Photon] " + op["op"] + ": not connected, or already joining or in a room"); return false; }
		joining = true;
		op["props"] = Encode(player.customProperties);
		Send(op);
		return true;
	}

	/// <summary>
	/// sendReliable is ignored and every event goes out in the same sync request, whereas PUN can
	/// send an event unreliably.
	/// </summary>
	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options) {
		if (room == null) return false;
		ReceiverGroup to = options == null ? ReceiverGroup.Others : options.Receivers;
		Send(new JObject { { "op", "event" }, { "code", eventCode }, { "content", Encode(eventContent) }, { "receivers", (int) to } });
		return true;
	}

	// Like PUN, holds back the messages still to come in this frame until the level is loaded.
	public static void LoadLevel(int levelNumber) {
		loadFrame = Time.frameCount;
		Application.LoadLevel(levelNumber);
	}

	internal static void Send(JObject op) {
		op["session"] = session;
		outbox.Add(op);
	}

	internal static void Deliver(Action a) { inbox.Enqueue(a); }

	// PUN's callbacks go by name to every active MonoBehaviour; a callback without parameters is called too.
	internal static void Callback(string method, params object[] args) {
		foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
			if (b != null && !Engine.Call(b, method, args) && args.Length > 0) Engine.Call(b, method);
	}

	static void Tick() {
		if (reply != null) {
			JObject answer = null;
			try {
				using (var reader = new JsonTextReader(new StringReader(reply.GetAwaiter().GetResult())) { DateParseHandling = DateParseHandling.None })
					answer = JObject.Load(reader);
			} catch (Exception e) { Debug.Log("[Photon] " + server + ": " + e.Message); }
			reply = null;
			Receive(answer);
		}
		while (inbox.Count > 0 && loadFrame != Time.frameCount) {
			try { inbox.Dequeue()(); }
			catch (Exception e) { Debug.LogException(e); }
		}
		string s = outbox.Count > 0 ? (string) outbox[0]["session"] : session;
		if (s == null) return;
		sent = outbox.TakeWhile(o => (string) o["session"] == s).ToArray();
		outbox.RemoveRange(0, sent.Length);
		foreach (JObject o in sent) o.Remove("session");
		sentSession = s;
		reply = Post("sync", new JObject { { "session", s }, { "ops", new JArray(sent) } });
	}

	static void Receive(JObject answer) {
		if (sentSession != session) return;  // the answer to a connection given up
		if (answer == null || (int) answer["code"] != 0) {
			bool connecting = sent.Any(o => (string) o["op"] == "connect");
			Debug.Log("[Photon] " + (connecting ? "can't connect: " : "disconnected: ") + (answer == null ? "no answer" : answer["msg"]));
			// A lost connection is only logged here; PUN raises OnConnectionFail and
			// OnDisconnectedFromPhoton.
			Drop();
			if (connecting) Deliver(() => Callback("OnFailedToConnectToPhoton"));
			return;
		}
		JArray results = (JArray) answer["results"];
		for (int i = 0; i < sent.Length; i++) {
			string op = (string) sent[i]["op"];
			JObject r = (JObject) results[i];
			if (op == "connect") Deliver(() => { connected = true; Callback("OnConnectedToMaster"); });
			else if (op == "create" || op == "join" || op == "random") Deliver(() => Joined(op, r));
		}
		foreach (JObject m in answer["messages"]) Deliver(() => Message(m));
	}

	static void Joined(string op, JObject r) {
		joining = false;
		int code = (int) r["code"];
		if (code != 0) {
			object codeAndMsg = new object[] { (short) code, (string) r["msg"] };
			Callback(op == "create" ? "OnPhotonCreateRoomFailed" : op == "join" ? "OnPhotonJoinRoomFailed" : "OnPhotonRandomJoinFailed", codeAndMsg);
			return;
		}
		player.id = (int) r["actor"];
		JObject snapshot = (JObject) r["room"];
		room = new Room { name = (string) snapshot["name"], master = (int) snapshot["master"] };
		Merge(room.customProperties, snapshot["props"]);
		foreach (JObject p in snapshot["players"]) room.players.Add(Actor(p));
		if (op == "create") Callback("OnCreatedRoom");
		Callback("OnJoinedRoom");
	}

	static PhotonPlayer Actor(JObject p) {
		if ((int) p["id"] == player.id) return player;
		var other = new PhotonPlayer { id = (int) p["id"] };
		Merge(other.customProperties, p["props"]);
		return other;
	}

	/// <summary>
	/// A change of master client raises no OnMasterClientSwitched here, unlike PUN.
	/// </summary>
	static void Message(JObject m) {
		if (room == null) return;
		string kind = (string) m["k"];
		int? id = (int?) m["id"];
		PhotonPlayer p = room.players.FirstOrDefault(x => x.id == id);
		if (kind == "join") {
			room.players.Add(p = Actor(m));
			Callback("OnPhotonPlayerConnected", p);
		} else if (kind == "leave" && p != null) {
			room.players.Remove(p);
			Callback("OnPhotonPlayerDisconnected", p);
		} else if (kind == "master") room.master = (int) m["id"];
		else if (kind == "props" && p != null) {
			Merge(p.customProperties, m["props"]);
			Callback("OnPhotonPlayerPropertiesChanged", (object) new object[] { p, Decode(m["props"]) });
		} else if (kind == "roomprops") Merge(room.customProperties, m["props"]);
		else if (kind == "event" && OnEventCall != null) OnEventCall((byte) m["code"], Decode(m["content"]), (int) m["id"]);
	}

	// Ends the connection here; the operations not sent yet for it are dropped.
	static void Drop() {
		string s = session;
		outbox.RemoveAll(o => (string) o["session"] == s);
		inbox.Clear();
		session = null;
		connected = joining = false;
		room = null;
		player.id = -1;
	}

	static void Reset() {
		if (session != null) Forget("sync", new JObject { { "session", session }, { "ops", new JArray(new JObject { { "op", "disconnect" } }) } });
		session = null;
		connected = joining = false;
		room = null;
		player = new PhotonPlayer();
		OnEventCall = null;
		outbox.Clear();
		inbox.Clear();
		reply = null;
		loadFrame = -1;
	}

	static async Task<string> Post(string route, JObject body) {
		var content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
		HttpResponseMessage response = await http.PostAsync(server + route, content);
		response.EnsureSuccessStatusCode();
		return await response.Content.ReadAsStringAsync();
	}

	static async void Forget(string route, JObject body) {
		try { await Post(route, body); } catch (Exception) { }
	}

	// Values travel as Photon's do, each with its type: {"t":tag,"v":value}. Tags: z bool, y byte, h short, i int, l long,
	// f float, d double, s string; an enum as its underlying type; "<tag>[]" a typed array (an enum array as i[]),
	// "o[]" object[] of tagged values, "H" a Hashtable as [[key, value], ...]; null is null.
	static readonly string[] tags = { "z", "y", "h", "i", "l", "f", "d", "s" };
	static readonly Type[] types = { typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(string) };

	internal static JToken Encode(object o) {
		if (o == null) return JValue.CreateNull();
		if (o is Hashtable) return new JObject { { "t", "H" }, { "v", new JArray(((Hashtable) o).Select(p => new JArray(Encode(p.Key), Encode(p.Value)))) } };
		if (o.GetType() == typeof(object[])) return new JObject { { "t", "o[]" }, { "v", new JArray(((object[]) o).Select(Encode)) } };
		if (o is Array) {
			int e = Tag(o.GetType().GetElementType());
			return new JObject { { "t", tags[e] + "[]" }, { "v", new JArray(((Array) o).Cast<object>().Select(x => new JValue(Convert.ChangeType(x, types[e])))) } };
		}
		int i = Tag(o.GetType());
		return new JObject { { "t", tags[i] }, { "v", new JValue(Convert.ChangeType(o, types[i])) } };
	}

	/// <summary>
	/// Only these primitive types, strings and their arrays pass; PUN also serializes Vector2,
	/// Vector3, Quaternion and PhotonPlayer, which throw here.
	/// </summary>
	static int Tag(Type t) {
		int i = Array.IndexOf(types, t.IsEnum ? Enum.GetUnderlyingType(t) : t);
		if (i < 0) throw new ArgumentException("Photon can't send a " + t);
		return i;
	}

	internal static object Decode(JToken token) {
		if (token == null || token.Type == JTokenType.Null) return null;
		string tag = (string) token["t"];
		JToken v = token["v"];
		if (tag == "H") {
			var h = new Hashtable();
			foreach (JArray p in v) h[Decode(p[0])] = Decode(p[1]);
			return h;
		}
		if (tag == "o[]") return v.Select(Decode).ToArray();
		if (tag.EndsWith("[]")) {
			Type t = types[Array.IndexOf(tags, tag.Substring(0, tag.Length - 2))];
			Array a = Array.CreateInstance(t, v.Count());
			for (int i = 0; i < a.Length; i++) a.SetValue(v[i].ToObject(t), i);
			return a;
		}
		return v.ToObject(types[Array.IndexOf(tags, tag)]);
	}

	// Custom properties: what is set replaces what was there, a null removes the key.
	internal static void Merge(Hashtable target, JToken props) {
		Hashtable h = (Hashtable) Decode(props);
		if (h == null) return;
		foreach (var p in h)
			if (p.Value == null) target.Remove(p.Key);
			else target[p.Key] = p.Value;
	}
}
