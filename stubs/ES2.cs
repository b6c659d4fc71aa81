// Stand-in for Easy Save 2: files of tagged values (one JSON object each) in the save folder; "Save?tag=x" is tag x of file Save.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class ES2 {
	// The names of the files addressed so far, which DeleteDefaultFolder removes (the folder may be the current one, so it stays).
	static HashSet<string> names = new HashSet<string>();

	static string FilePath(string path, out string tag) {
		int q = path.IndexOf('?');
		tag = null;
		if (q >= 0)
			foreach (var p in path.Substring(q + 1).Split('&'))
				if (p.StartsWith("tag=")) tag = p.Substring(4);
		string name = q >= 0 ? path.Substring(0, q) : path;
		names.Add(name);
		return Path.Combine(Application.persistentDataPath, name);
	}

	static JObject Read(string file) {
		return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
	}

	static JToken Tag(string path) {
		string tag, file = FilePath(path, out tag);
		var token = Read(file)[tag];
		if (token == null) throw new KeyNotFoundException("ES2: no tag " + tag + " in " + file);
		return token;
	}

	public static void Save<T>(T value, string path) {
		string tag, file = FilePath(path, out tag);
		var obj = Read(file);
		obj[tag] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, obj.ToString(Formatting.Indented));
	}

	public static T Load<T>(string path) { return Tag(path).ToObject<T>(); }

	public static List<T> LoadList<T>(string path) { return Tag(path).ToObject<List<T>>(); }

	// A file, or a tag in a file.
	public static bool Exists(string path) {
		string tag, file = FilePath(path, out tag);
		return File.Exists(file) && (tag == null || Read(file)[tag] != null);
	}

	public static byte[] LoadRaw(string path) {
		string tag;
		return File.ReadAllBytes(FilePath(path, out tag));
	}

	public static void SaveRaw(byte[] bytes, string path) {
		string tag, file = FilePath(path, out tag);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllBytes(file, bytes);
	}

	public static void DeleteDefaultFolder() {
		foreach (var name in names) File.Delete(Path.Combine(Application.persistentDataPath, name));
	}
}
