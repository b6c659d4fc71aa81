using BestHTTP;
using Newtonsoft.Json.Linq;

// A game server answer: {"code":..,"data":{..}}, or the raw bytes of a save file.
public class SSResult {
	public int code;
	public JObject data;
	public byte[] binaryData;

	// As BestHTTP hands it over: no response (the request failed) is code -1 with empty data.
	public SSResult(HTTPResponse response) : this(response != null ? response.DataAsText : null) {
	}

	public SSResult(string json) {
		if (json == null) {
			code = -1;
			data = new JObject();
			return;
		}
		JObject obj = JObject.Parse(json);
		code = (int) obj["code"];
		data = obj["data"] as JObject;
	}

	public SSResult(byte[] raw) {
		code = ErrorCode.None;
		binaryData = raw;
	}
}
