using Newtonsoft.Json.Linq;

// A game server answer: {"code":..,"data":{..}}, or the raw bytes of a save file.
public class SSResult {
	public int code;
	public JObject data;
	public byte[] binaryData;

	public SSResult(string json) {
		JObject obj = JObject.Parse(json);
		code = (int) obj["code"];
		data = obj["data"] as JObject;
	}

	public SSResult(byte[] raw) {
		code = 0;
		binaryData = raw;
	}
}
