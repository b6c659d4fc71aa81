// Stand-in for the Photon server: rooms, players, custom properties and raised events, polled by the Photon client stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

/// <summary>
/// Keeps Photon rooms and players in memory for clients that poll it: each sync runs one session's
/// operations in order under one lock. A change to a room reaches its other players as messages
/// appended to their Queue, which their next sync hands over and empties. Properties are kept per
/// key as the client's tagged [key, value] pairs. At the start of any sync, sessions not seen for
/// ten seconds are removed and leave their rooms.
/// </summary>
class PhotonClient {
	public string Session;
	public DateTime Seen;                          // UTC of its last request
	public PhotonRoom Room;
	public int Actor;
	public Dictionary<string, JsonNode> Props = new Dictionary<string, JsonNode>(); // key's JSON -> [key, value]
	public JsonArray Queue = new JsonArray();      // messages since its last sync
}

class PhotonRoom {
	public string Name;
	public int MaxPlayers, Master, NextActor = 1;
	public bool Open, Visible;
	public List<PhotonClient> Players = new List<PhotonClient>();
	public Dictionary<string, JsonNode> Props = new Dictionary<string, JsonNode>();
}

// POST photon/sync {session, ops:[...]} runs the client's operations in order and answers
// {code:0, results:[one per op], messages:[what happened for it since its last sync]}, or {code:1, msg} for an unknown
// session. POST photon/alive {session} only keeps the session. A session silent for DropAfter leaves.
// Values are the client's tagged values ({"t":tag,"v":value}; "H" a table of [key, value] pairs), kept as they came.
class PhotonState {
	// Photon's error codes; the client hands them on in codeAndMsg[0].
	const int GameIdAlreadyExists = 32766, GameFull = 32765, GameClosed = 32764, NoRandomMatchFound = 32760, GameDoesNotExist = 32758;
	static readonly TimeSpan DropAfter = TimeSpan.FromSeconds(10);

	readonly Dictionary<string, PhotonClient> clients = new Dictionary<string, PhotonClient>();
	readonly List<PhotonRoom> rooms = new List<PhotonRoom>();

	public void MapRoutes(WebApplication app) {
		app.MapPost("/photon/{op}", (HttpContext ctx, string op) => Handle(ctx, op));
	}

	async Task Handle(HttpContext ctx, string op) {
		JsonNode body;
		using (var reader = new StreamReader(ctx.Request.Body)) body = JsonNode.Parse(await reader.ReadToEndAsync());
		JsonObject answer;
		try {
			lock (this) answer = op == "sync" ? Sync(body) : op == "alive" ? Alive(body) : null;
		} catch (Exception e) {
			Console.Error.WriteLine("[photon] " + op + ": " + e);
			answer = new JsonObject { ["code"] = 4, ["msg"] = e.Message };
		}
		if (answer == null) { ctx.Response.StatusCode = 404; return; }
		ctx.Response.ContentType = "application/json";
		await ctx.Response.WriteAsync(answer.ToJsonString());
	}

	JsonObject Alive(JsonNode body) {
		PhotonClient me;
		if (!clients.TryGetValue((string) body["session"], out me)) return Fail(1, "unknown session");
		me.Seen = DateTime.UtcNow;
		return new JsonObject { ["code"] = 0 };
	}

	JsonObject Sync(JsonNode body) {
		foreach (PhotonClient c in clients.Values.Where(c => DateTime.UtcNow - c.Seen > DropAfter).ToList()) Remove(c);
		string session = (string) body["session"];
		PhotonClient me;
		clients.TryGetValue(session, out me);
		var results = new JsonArray();
		foreach (JsonNode op in body["ops"].AsArray()) {
			string kind = (string) op["op"];
			if (kind == "connect" && me == null) clients[session] = me = new PhotonClient { Session = session };
			if (me == null) return Fail(1, "unknown session");
			results.Add(Do(me, kind, op));
		}
		if (me == null) return Fail(1, "unknown session");
		me.Seen = DateTime.UtcNow;
		JsonArray messages = me.Queue;
		me.Queue = new JsonArray();
		return new JsonObject { ["code"] = 0, ["results"] = results, ["messages"] = messages };
	}

	JsonObject Do(PhotonClient me, string kind, JsonNode op) {
		if (kind == "connect") return Ok();
		if (kind == "disconnect") { Remove(me); return Ok(); }
		if (kind == "create" || kind == "join" || kind == "random") {
			if (me.Room != null) return Fail(4, "already in a room");
			string name = (string) op["name"];
			PhotonRoom room;
			if (kind == "create") {
				if (string.IsNullOrEmpty(name)) name = Guid.NewGuid().ToString();
				if (rooms.Any(r => r.Name == name)) return Fail(GameIdAlreadyExists, "A game named " + name + " already exists.");
				rooms.Add(room = new PhotonRoom { Name = name, MaxPlayers = (int) op["maxPlayers"], Open = (bool) op["isOpen"], Visible = (bool) op["isVisible"] });
			} else if (kind == "join") {
				room = rooms.FirstOrDefault(r => r.Name == name);
				if (room == null) return Fail(GameDoesNotExist, "Game " + name + " does not exist.");
				if (!room.Open) return Fail(GameClosed, "Game " + name + " is closed.");
				if (Full(room)) return Fail(GameFull, "Game " + name + " is full.");
			} else {
				// Takes the first open, visible, non-full room in the order rooms were created and
				// reads no expected properties, whereas Photon's JoinRandomRoom can filter on
				// expected room properties.
				room = rooms.FirstOrDefault(r => r.Open && r.Visible && !Full(r));
				if (room == null) return Fail(NoRandomMatchFound, "No open game found.");
			}
			return Enter(me, room, op["props"]);
		}
		PhotonRoom at = me.Room;
		if (at == null) return Fail(4, "not in a room");
		if (kind == "props") {
			PhotonClient target = at.Players.FirstOrDefault(p => p.Actor == (int) op["actor"]);
			if (target == null) return Fail(4, "no such actor");
			Merge(target.Props, op["props"]);
			foreach (PhotonClient p in at.Players.Where(p => p != me))
				p.Queue.Add(new JsonObject { ["k"] = "props", ["id"] = target.Actor, ["props"] = op["props"].DeepClone() });
		} else if (kind == "roomprops") {
			Merge(at.Props, op["props"]);
			foreach (PhotonClient p in at.Players.Where(p => p != me)) p.Queue.Add(new JsonObject { ["k"] = "roomprops", ["props"] = op["props"].DeepClone() });
		} else if (kind == "event") {
			// Any receivers value but 1 reaches everyone except the sender here, whereas Photon
			// sends ReceiverGroup.MasterClient (2) to the master client alone and also honours
			// target actor lists, which this stub never reads.
			bool all = (int) op["receivers"] == 1; // ReceiverGroup: 0 Others, 1 All
			foreach (PhotonClient p in at.Players.Where(p => all || p != me))
				p.Queue.Add(new JsonObject { ["k"] = "event", ["code"] = (int) op["code"], ["content"] = op["content"]?.DeepClone(), ["id"] = me.Actor });
		} else return Fail(4, "unknown op " + kind);
		return Ok();
	}

	static bool Full(PhotonRoom r) { return r.MaxPlayers > 0 && r.Players.Count >= r.MaxPlayers; }

	JsonObject Enter(PhotonClient me, PhotonRoom room, JsonNode props) {
		me.Room = room;
		me.Actor = room.NextActor++;
		me.Props.Clear();
		Merge(me.Props, props);
		foreach (PhotonClient p in room.Players) p.Queue.Add(new JsonObject { ["k"] = "join", ["id"] = me.Actor, ["props"] = Table(me.Props) });
		room.Players.Add(me);
		if (room.Players.Count == 1) room.Master = me.Actor;
		var players = new JsonArray();
		foreach (PhotonClient p in room.Players) players.Add(new JsonObject { ["id"] = p.Actor, ["props"] = Table(p.Props) });
		var snapshot = new JsonObject { ["name"] = room.Name, ["master"] = room.Master, ["props"] = Table(room.Props), ["players"] = players };
		return new JsonObject { ["code"] = 0, ["actor"] = me.Actor, ["room"] = snapshot };
	}

	// Leaves its room (the others hear of it, and of a new master) and ends the session.
	void Remove(PhotonClient me) {
		clients.Remove(me.Session);
		PhotonRoom room = me.Room;
		if (room == null) return;
		me.Room = null;
		room.Players.Remove(me);
		if (room.Players.Count == 0) { rooms.Remove(room); return; }
		foreach (PhotonClient p in room.Players) p.Queue.Add(new JsonObject { ["k"] = "leave", ["id"] = me.Actor });
		if (room.Master != me.Actor) return;
		room.Master = room.Players.Min(p => p.Actor);
		foreach (PhotonClient p in room.Players) p.Queue.Add(new JsonObject { ["k"] = "master", ["id"] = room.Master });
	}

	// What is set replaces what was there; a null value removes the key.
	static void Merge(Dictionary<string, JsonNode> props, JsonNode table) {
		if (table == null) return;
		foreach (JsonNode pair in table["v"].AsArray()) {
			string key = pair[0].ToJsonString();
			if (pair[1] == null) props.Remove(key);
			else props[key] = pair.DeepClone();
		}
	}

	static JsonObject Table(Dictionary<string, JsonNode> props) {
		var v = new JsonArray();
		foreach (JsonNode pair in props.Values) v.Add(pair.DeepClone());
		return new JsonObject { ["t"] = "H", ["v"] = v };
	}

	static JsonObject Ok() { return new JsonObject { ["code"] = 0 }; }
	static JsonObject Fail(int code, string msg) { return new JsonObject { ["code"] = code, ["msg"] = msg }; }
}
