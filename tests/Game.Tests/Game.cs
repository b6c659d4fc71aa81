// Starts the game as the host does, against the server stand-in on a free loopback port, in a new save folder.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable {
	public readonly WebApplication Server;
	public readonly string SaveDir;
	readonly bool ownsServer, ownsSaveDir;

	// A new copy of the game; given a server or a save folder, it shares them with another copy.
	public Game(string fbUser = null, string fbFriends = null, WebApplication server = null, string saveDir = null) {
		ownsServer = server == null;
		ownsSaveDir = saveDir == null;
		SaveDir = saveDir ?? Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(SaveDir);
		Server = server ?? GameServer.Start(0);
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", SaveDir);
		Environment.SetEnvironmentVariable("GAME_SERVER", Url(Server));
		Environment.SetEnvironmentVariable("FB_USER", fbUser);
		Environment.SetEnvironmentVariable("FB_FRIENDS", fbFriends);
		Program.Boot();
	}

	static string Url(WebApplication server) {
		foreach (string url in server.Urls) return url + "/";
		return null;
	}

	// A host command, as typed.
	public string Do(string command) {
		string answer = Commands.Run(command);
		Assert.DoesNotContain("error:", answer);
		return answer;
	}

	public object Get(string path) {
		return Commands.Resolve(path);
	}

	// Runs frames until the condition holds, for at most the given engine seconds.
	public void Until(Func<bool> condition, float seconds = 10) {
		for (float t = 0; !condition(); t += Time.step) {
			Assert.True(t < seconds, "timed out");
			Engine.Frame();
		}
	}

	public void Dispose() {
		if (ownsServer) Server.StopAsync().Wait();
		if (ownsSaveDir) Directory.Delete(SaveDir, true);
	}

	// A guest account registered with that name, in the menu.
	public void RegisterGuest(string name) {
		Until(() => Application.loadedLevel == 1);
		Do("call ChooseAccountPanel.PlayAsGuest");
		Do("type SetUsernamePanel.usernameLabel " + name);
		Do("click SetUsernamePanel.acceptButton");
		Until(() => Application.loadedLevel == 2);
		Do("wait 1");
	}

	// A first launch with Facebook: no linked account yet, so the player picks a name; in the menu.
	public void RegisterWithFacebook(string name) {
		Until(() => Application.loadedLevel == 1);
		Do("call ChooseAccountPanel.FacebookConnect");
		Until(() => ((SetUsernamePanel) Get("LoginSceneController.setUsernamePanel")).gameObject.activeSelf);
		Do("type SetUsernamePanel.usernameLabel " + name);
		Do("click SetUsernamePanel.acceptButton");
		Until(() => Application.loadedLevel == 2);
		Do("wait 1");
	}

	// What the server stand-in keeps: its list of that name, and a field of one entry.
	public object[] Stored(string list) {
		object state = ((IApplicationBuilder) Server).Properties["state"];
		return ((IEnumerable) state.GetType().GetField(list, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(state)).Cast<object>().ToArray();
	}

	public static string Field(object entry, string name) {
		return (string) entry.GetType().GetField(name).GetValue(entry);
	}

	public string PopupMessage() {
		return PopupController.Instance.popupPanel.gameObject.activeInHierarchy ? PopupController.Instance.messageLabel.text : null;
	}
}
