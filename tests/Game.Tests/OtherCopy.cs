using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Another copy of the game: the host program in its own process, against this test's server, one answer line per command.
public sealed class OtherCopy : IDisposable {
	readonly Process process;
	readonly string saveDir;
	readonly bool ownsSaveDir;

	// In a new save folder, or in the one given.
	public OtherCopy(string fbUser = null, string fbFriends = null, string saveDir = null) {
		ownsSaveDir = saveDir == null;
		this.saveDir = saveDir ?? Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"))).FullName;
		var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"") {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
		start.Environment["GAME_SAVE_DIR"] = this.saveDir;
		start.Environment["GAME_SERVER"] = Environment.GetEnvironmentVariable("GAME_SERVER");
		start.Environment["FB_USER"] = fbUser;
		start.Environment["FB_FRIENDS"] = fbFriends;
		process = Process.Start(start);
		process.ErrorDataReceived += (sender, e) => { };
		process.BeginErrorReadLine();
	}

	public void Send(string command) { process.StandardInput.WriteLine(command); }

	public string Read() {
		var answer = process.StandardOutput.ReadLineAsync();
		Assert.True(answer.Wait(TimeSpan.FromSeconds(60)), "the other copy did not answer");
		Assert.NotNull(answer.Result);
		Assert.DoesNotContain("error:", answer.Result);
		return answer.Result;
	}

	public string Do(string command) { Send(command); return Read(); }

	// The value as `get` prints it, a string without its quotes.
	public string Get(string path) {
		return Do("get " + path).Substring(path.Length + 3).Trim('"');
	}

	// Runs its frames until the value is as given, for at most 20 engine seconds.
	public void Until(string path, string value) {
		for (int i = 0; Get(path) != value; i++) {
			Assert.True(i < 40, path + " is not " + value);
			Do("wait 0.5");
		}
	}

	public void Dispose() {
		if (!process.HasExited) process.Kill(true);
		process.WaitForExit(10000);
		process.Dispose();
		if (ownsSaveDir) Directory.Delete(saveDir, true);
	}
}
