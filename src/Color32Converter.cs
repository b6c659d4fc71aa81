/*
 * Plugs into Newtonsoft.Json for Color32 values only; since CanWrite is false the serializer
 * writes colors itself and never calls WriteJson.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Reads {"r","g","b","a"} (0 to 255) as a Color32.
public class Color32Converter : JsonConverter {
	public override bool CanConvert(Type objectType) {
		return objectType == typeof(Color32);
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
		JObject obj = JObject.Load(reader);
		// Members are read by name, so their order in the JSON does not matter.
		return new Color32((byte) obj["r"], (byte) obj["g"], (byte) obj["b"], (byte) obj["a"]);
	}

	public override bool CanWrite { get { return false; } }

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
		throw new NotSupportedException();
	}
}
