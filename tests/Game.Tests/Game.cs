// Starts the game as the host does, against the server stand-in on a free loopback port, in a new save folder.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable {
	public readonly WebApplication Server;
	public readonly string SaveDir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

	public Game(string fbUser = null, string fbFriends = null, WebApplication server = null) {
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
		Server.StopAsync().Wait();
		Directory.Delete(SaveDir, true);
	}
}
