// Stand-in for the game's web server: SSService's endpoints, in memory, loopback only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class GameServer {
    public const double DefaultStealWindowSeconds = 86400; // one day, as the game tells the stealer

    // dotnet run --project stubs/Server -- [port] [--steal-window seconds]
    public static int Main(string[] args) {
        int port = 5080;
        double window = DefaultStealWindowSeconds;
        for (int i = 0; i < args.Length; i++) {
            if (args[i] == "--steal-window" && i + 1 < args.Length
                && double.TryParse(args[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out window)) i++;
            else if (!int.TryParse(args[i], out port)) {
                Console.Error.WriteLine("usage: Server [port] [--steal-window seconds]");
                return 2;
            }
        }
        WebApplication app = Start(port, window);
        Console.WriteLine("Listening on " + string.Join(", ", app.Urls) + ", steal window " + window + " s");
        app.WaitForShutdown();
        return 0;
    }

    // Returns once the server listens on 127.0.0.1:port (port 0 picks a free one: read app.Urls).
    // The caller stops it (StopAsync / DisposeAsync). Every call gets its own empty state.
    public static WebApplication Start(int port, double stealWindowSeconds = DefaultStealWindowSeconds) {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
        WebApplication app = builder.Build();
        MapRoutes(app, new GameState(stealWindowSeconds));
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    // All routes live here: /api/<endpoint> for SSService, /photon/... for the Photon stand-in.
    static void MapRoutes(WebApplication app, GameState state) {
        app.MapPost("/api/{endpoint}", (HttpContext ctx, string endpoint) => state.Handle(ctx, endpoint));
        ((IApplicationBuilder) app).Properties["state"] = state; // for a test to read what was stored
        new PhotonState().MapRoutes(app);
    }
}

class Account {
    public int Id;
    public string Username, DeviceId, FbId, Token, DeviceType, DeviceToken;
    public byte[] Save;
}

class Invite {
    public int Id, SenderAccountId;
    public string GameId, SenderName, SenderFbId, ReceiverFbId;
    public DateTime Created;
}

class StolenItem {
    public int Id;
    public string Item, LockColor;                 // item JSON exactly as the game sent it; the secret colour
    public Account Stealer, Victim;
    public DateTime Expiry;                        // UTC
    public int ChancesLeft = 3;
    public List<string> ColorsTried = new List<string>();
    public string Status = "locked";               // locked -> unlocked | stolen (chances used up) -> claimed
    public bool StealerDone, VictimDone;           // row acknowledged/claimed away on that side
}

class GameState {
    // Codes: 0 ok, 1 unknown token, 2 username taken, 3 Facebook id already linked, 4 missing/bad field,
    // 5 account or invite not found, 1001 no such item for you, 1002 not claimable yet,
    // 1003 victim took it back, 1004 steal-back window expired, 1005 lock already decided.
    const string DateFormat = "yyyy-MM-dd HH:mm:ss"; // UTC; DateTime.Parse-able, and not auto-parsed by Json.NET
    static readonly string[] LockColors = { "White", "Red", "Green", "Blue", "Purple", "Yellow" }; // MSLockColor

    readonly double stealWindowSeconds;
    readonly List<Account> accounts = new List<Account>();
    readonly List<Invite> invites = new List<Invite>();
    readonly List<StolenItem> items = new List<StolenItem>();
    int nextAccountId = 1, nextInviteId = 1, nextItemId = 1;

    public GameState(double stealWindowSeconds) { this.stealWindowSeconds = stealWindowSeconds; }

    public async Task Handle(HttpContext ctx, string endpoint) {
        IFormCollection form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : FormCollection.Empty;
        object answer;
        try {
            lock (this) answer = Dispatch(endpoint, form);
        } catch (Exception e) {
            Console.Error.WriteLine("[server] " + endpoint + ": " + e);
            answer = Answer(4, new { message = e.Message });
        }
        if (answer == null) { ctx.Response.StatusCode = 404; return; }
        if (answer is int status) { ctx.Response.StatusCode = status; return; }  // get_data with a bad token: no bytes
        if (answer is byte[] bytes) {
            ctx.Response.ContentType = "application/octet-stream";
            await ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length);
            return;
        }
        await ctx.Response.WriteAsJsonAsync(answer);
    }

    static object Answer(int code, object data = null) { return new { code, data = data ?? new { } }; }

    static string Field(IFormCollection f, string name) { return ((string)f[name] ?? string.Empty).Trim(); }

    object Dispatch(string endpoint, IFormCollection f) {
        switch (endpoint) {
            case "register": return Register(f);
            case "check_fb_exists": return CheckFbExists(f);
            case "load_account": return LoadAccount(f);
        }
        string[] withToken = { "update_device_token", "send_notification", "send_invite", "check_invite", "accept_invite",
            "reject_invite", "connect_facebook", "steal_item", "get_stolen_items", "attempt_unlock", "claim_item",
            "acknowledge_item", "update_save_data", "get_data" };
        if (!withToken.Contains(endpoint)) return null;
        string token = Field(f, "token");
        Account me = token.Length == 0 ? null : accounts.FirstOrDefault(a => a.Token == token);
        if (me == null) return endpoint == "get_data" ? (object)401 : Answer(1, new { message = "unknown token" });

        switch (endpoint) {
            case "update_device_token":
                me.DeviceType = Field(f, "device_type");
                me.DeviceToken = Field(f, "device_token");
                return Answer(0);
            case "send_notification": return Answer(0);
            case "send_invite": return SendInvite(me, f);
            case "check_invite": return CheckInvites(me);
            case "accept_invite":
            case "reject_invite": return RemoveInvite(me, f);
            case "connect_facebook": return ConnectFacebook(me, f);
            case "steal_item": return Steal(me, f);
            case "get_stolen_items": return GetStolenItems(me);
            case "attempt_unlock": return AttemptUnlock(me, f);
            case "claim_item": return Claim(me, f);
            case "acknowledge_item": return Acknowledge(me, f);
            case "update_save_data": return UpdateSave(me, f);
            default: return me.Save ?? new byte[0]; // get_data: no save yet -> empty body (the game sees no data)
        }
    }

    // ---- accounts ----

    Account ByFbId(string fbId) {
        return fbId.Length == 0 ? null : accounts.FirstOrDefault(a => a.FbId == fbId);
    }

    object Register(IFormCollection f) {
        string username = Field(f, "username"), fbId = Field(f, "fb_id");
        if (username.Length == 0) return Answer(4, new { message = "username missing" });
        if (accounts.Any(a => string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase)))
            return Answer(2, new { message = "username taken" });
        Account linked = ByFbId(fbId);
        if (linked != null) return Answer(3, new { account_id = linked.Id });
        var account = new Account {
            Id = nextAccountId++, Username = username, DeviceId = Field(f, "device_id"), FbId = fbId,
            Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant()
        };
        accounts.Add(account);
        return Answer(0, new { account_id = account.Id, username = account.Username });
    }

    object CheckFbExists(IFormCollection f) {
        Account linked = ByFbId(Field(f, "fb_id"));
        return linked == null ? Answer(0) : Answer(3, new { account_id = linked.Id });
    }

    // The game sends account_id (UserData.AccountId) and its Facebook id; the account id decides,
    // the Facebook id is a fallback when the id is unknown (e.g. -1 on a fresh install).
    object LoadAccount(IFormCollection f) {
        int id;
        Account account = int.TryParse(Field(f, "account_id"), out id) ? accounts.FirstOrDefault(a => a.Id == id) : null;
        if (account == null) account = ByFbId(Field(f, "fb_id"));
        if (account == null) return Answer(5, new { message = "no such account" });
        return Answer(0, new { token = account.Token, account_id = account.Id, username = account.Username });
    }

    object ConnectFacebook(Account me, IFormCollection f) {
        string fbId = Field(f, "fb_id");
        if (fbId.Length == 0) return Answer(4, new { message = "fb_id missing" });
        // An id already linked to another account switches the game to that account (its token and id).
        Account linked = ByFbId(fbId);
        if (linked != null && linked != me) return Answer(0, new { token = linked.Token, account_id = linked.Id });
        me.FbId = fbId;
        return Answer(0, new { token = me.Token, account_id = me.Id });
    }

    object UpdateSave(Account me, IFormCollection f) {
        IFormFile file = f.Files.GetFile("data");
        if (file == null) return Answer(4, new { message = "binary field 'data' missing" });
        using (var ms = new MemoryStream()) {
            file.CopyTo(ms);
            me.Save = ms.ToArray();
        }
        return Answer(0, new { bytes = me.Save.Length });
    }

    // ---- invites ----

    object SendInvite(Account me, IFormCollection f) {
        string receiver = Field(f, "receiver_fbid");
        if (receiver.Length == 0) return Answer(4, new { message = "receiver_fbid missing" });
        var invite = new Invite {
            Id = nextInviteId++, SenderAccountId = me.Id, GameId = Field(f, "game_id"), SenderName = Field(f, "sender_name"),
            SenderFbId = Field(f, "sender_fbid"), ReceiverFbId = receiver, Created = DateTime.UtcNow
        };
        invites.Add(invite);
        return Answer(0, new { invite_id = invite.Id });
    }

    object CheckInvites(Account me) {
        var list = invites.Where(i => me.FbId != null && me.FbId.Length > 0 && i.ReceiverFbId == me.FbId)
            .Select(i => new {
                id = i.Id, game_id = i.GameId, sender_name = i.SenderName, sender_fbid = i.SenderFbId,
                receiver_fbid = i.ReceiverFbId, date_created = i.Created.ToString(DateFormat, CultureInfo.InvariantCulture)
            }).ToList();
        return Answer(0, new { invites = list });
    }

    object RemoveInvite(Account me, IFormCollection f) {
        int id;
        Invite invite = int.TryParse(Field(f, "invite_id"), out id) ? invites.FirstOrDefault(i => i.Id == id) : null;
        if (invite == null || invite.ReceiverFbId != me.FbId) return Answer(5, new { message = "no such invite" });
        invites.Remove(invite);
        return Answer(0);
    }

    // ---- stolen items ----

    object Steal(Account me, IFormCollection f) {
        int victimId;
        Account victim = int.TryParse(Field(f, "victim_id"), out victimId) ? accounts.FirstOrDefault(a => a.Id == victimId) : null;
        string item = Field(f, "item"), color = Field(f, "lock_color");
        if (victim == null || victim == me) return Answer(4, new { message = "bad victim_id" });
        if (item.Length == 0) return Answer(4, new { message = "item missing" });
        if (!LockColors.Contains(color)) return Answer(4, new { message = "bad lock_color" });
        var s = new StolenItem {
            Id = nextItemId++, Item = item, LockColor = color, Stealer = me, Victim = victim,
            Expiry = DateTime.UtcNow.AddSeconds(stealWindowSeconds)
        };
        items.Add(s);
        return Answer(0, new { id = s.Id.ToString(), date_expiry = s.Expiry.ToString(DateFormat, CultureInfo.InvariantCulture) });
    }

    // ContendedItem reads every value as a string; the side is victim_id == own account id.
    // The lock colour itself is never sent.
    object GetStolenItems(Account me) {
        var list = items.Where(s => (s.Stealer == me && !s.StealerDone) || (s.Victim == me && !s.VictimDone))
            .Select(s => new {
                id = s.Id.ToString(), item = s.Item,
                stealer_id = s.Stealer.Id.ToString(), stealer_name = s.Stealer.Username,
                victim_id = s.Victim.Id.ToString(), victim_name = s.Victim.Username,
                date_expiry = s.Expiry.ToString(DateFormat, CultureInfo.InvariantCulture),
                chances_left = s.ChancesLeft.ToString(), colors_tried = string.Join(",", s.ColorsTried),
                // the game knows no "claimed": to the victim a claimed item is simply lost ("stolen")
                status = s.Status == "claimed" ? "stolen" : s.Status,
                is_victim = s.Victim == me
            }).ToList();
        return Answer(0, new { items = list });
    }

    StolenItem FindItem(IFormCollection f) {
        int id;
        return int.TryParse(Field(f, "item_id"), out id) ? items.FirstOrDefault(s => s.Id == id) : null;
    }

    object ItemState(StolenItem s) {
        return new { id = s.Id.ToString(), status = s.Status, chances_left = s.ChancesLeft.ToString(),
            colors_tried = string.Join(",", s.ColorsTried), victim_name = s.Victim.Username };
    }

    object AttemptUnlock(Account me, IFormCollection f) {
        StolenItem s = FindItem(f);
        string color = Field(f, "lock_color");
        if (s == null || s.Victim != me || s.VictimDone) return Answer(1001, new { message = "no such item" });
        if (!LockColors.Contains(color)) return Answer(4, new { message = "bad lock_color" });
        if (s.Status != "locked" || s.ChancesLeft <= 0) return Answer(1005, ItemState(s));
        if (DateTime.UtcNow >= s.Expiry) return Answer(1004, ItemState(s));
        if (color == s.LockColor) {
            // The item goes back to the victim (the game adds it itself), so the victim's row is done;
            // chances_left stays as it was, so the stealer's lock counter lights the winning attempt.
            s.Status = "unlocked";
            s.VictimDone = true;
        } else {
            s.ChancesLeft--;
            if (!s.ColorsTried.Contains(color)) s.ColorsTried.Add(color);
            if (s.ChancesLeft <= 0) s.Status = "stolen";
        }
        return Answer(0, ItemState(s));
    }

    object Claim(Account me, IFormCollection f) {
        StolenItem s = FindItem(f);
        if (s == null || s.Stealer != me || s.StealerDone) return Answer(1001, new { message = "no such item" });
        if (s.Status == "unlocked") return Answer(1003, ItemState(s));
        if (s.Status != "stolen" && DateTime.UtcNow < s.Expiry) return Answer(1002, ItemState(s));
        s.Status = "claimed";
        s.StealerDone = true; // leaves the stealer's list; the victim keeps a "stolen" row until acknowledged
        Prune(s);
        return Answer(0, new { id = s.Id.ToString(), item = s.Item, status = s.Status });
    }

    // is_victim is sent too, but the token already says which side this player is on.
    object Acknowledge(Account me, IFormCollection f) {
        StolenItem s = FindItem(f);
        if (s == null || (s.Victim != me && s.Stealer != me)) return Answer(1001, new { message = "no such item" });
        if (s.Victim == me) s.VictimDone = true;
        else s.StealerDone = true;
        Prune(s);
        return Answer(0);
    }

    void Prune(StolenItem s) {
        if (s.StealerDone && s.VictimDone) items.Remove(s);
    }
}
