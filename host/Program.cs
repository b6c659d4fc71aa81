// The start: plays the engine's part for the game's scripts; commands come one a line on standard input.
using System;
using UnityEngine;

public static class Program {
	public static void Main() {
		Boot();
		string line;
		while ((line = Console.ReadLine()) != null) {
			if (line.Trim() == "quit") break;
			Console.WriteLine(Commands.Run(line));
		}
	}

	// Registers the scenes, points the game at the server and loads scene 0.
	public static void Boot() {
		Scenes.Register();
		string server = Environment.GetEnvironmentVariable("GAME_SERVER");
		if (!string.IsNullOrEmpty(server)) SSService.BaseUrl = server.TrimEnd('/') + "/api/";
		Application.LoadLevel(0);
		Engine.Frame();
	}
}
