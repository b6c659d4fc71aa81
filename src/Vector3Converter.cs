/*
 * Plugs into Newtonsoft.Json for Vector3 only, building the vector from the object's x, y and z
 * members; CanWrite false leaves writing to the serializer, so WriteJson is never called.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Reads {"x","y","z"} as a Vector3.
public class Vector3Converter : JsonConverter {
	public override bool CanConvert(Type objectType) {
		return objectType == typeof(Vector3);
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
		JObject obj = JObject.Load(reader);
		return new Vector3((float) obj["x"], (float) obj["y"], (float) obj["z"]);
	}

	public override bool CanWrite { get { return false; } }

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
		throw new NotSupportedException();
	}
}
