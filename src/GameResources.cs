/*
 * Holds game data tables as static JSON objects parsed from TextAssets in Resources, plus helpers
 * that load prefabs, textures and materials by built path. Init must run before any Get method,
 * because each lookup indexes the static objects that Init fills. LoadEquipment ties both halves
 * together: it reads the per-avatar model and material names from the Equipment table,
 * instantiates the model prefab and applies the material.
 */
using UnityEngine; 
using Newtonsoft.Json.Linq;
using com.ootii.Messages;

public class GameResources
{
	public static JObject Avatars;
	public static JObject Abilities;
	public static JObject BotNames;
	public static JObject Equipment;
	public static JObject ItemNames;
	public static JObject ItemStats;
	public static JObject Maps;
	public static JObject ShopItems;

	public static void Init() {
		// Each table is a Resources TextAsset with the same name as its field; a missing asset
		// leaves textAsset null, so reading .text throws.
		var textAsset = (TextAsset) Resources.Load("Avatars");
		Avatars = JObject.Parse(textAsset.text);

		textAsset = (TextAsset) Resources.Load("Abilities");
		Abilities = JObject.Parse(textAsset.text);

		textAsset = (TextAsset) Resources.Load("Equipment");
		Equipment = JObject.Parse(textAsset.text);

		textAsset = (TextAsset) Resources.Load("BotNames");
		BotNames = JObject.Parse(textAsset.text);

		textAsset = (TextAsset) Resources.Load("ItemNames");
		ItemNames = JObject.Parse(textAsset.text);

		textAsset = (TextAsset) Resources.Load("ItemStats");
		ItemStats = JObject.Parse(textAsset.text);
		
		textAsset = (TextAsset) Resources.Load("Maps");
		Maps = JObject.Parse(textAsset.text);
		
		textAsset = (TextAsset) Resources.Load("ShopItems");
		ShopItems = JObject.Parse(textAsset.text);
	}

	public static GameObject LoadBaseAvatar(MSAvatar avatar) {
		// Prefab names take the form "Monkey - " plus the enum name, so MSAvatar.Small loads
		// "Monkey - Small"; the result is a new scene instance.
		var resourceId = string.Format("Monkey - {0}", avatar.ToString());
		var go = (GameObject) Object.Instantiate(Resources.Load(resourceId));
		return go;
	}

	public static GameObject LoadGear(string equipmentId) {
		// Returns the prefab asset itself, not an instance, or null when the path holds no
		// GameObject.
		var go = Resources.Load(string.Format("Gear/{0}", equipmentId)) as GameObject;
		return go;
	}

	public static Texture2D LoadComic(int chapter, int page) {
		// The page number always gets a leading 0, so chapter 2 page 3 loads Comic/chpt2_03 and
		// page 12 would load Comic/chpt2_012.
		var texture = Resources.Load(string.Format("Comic/chpt{0}_0{1}", chapter, page)) as Texture2D;
		return texture;
	}
	
	public static Texture2D LoadTutorial(int page) {
		var texture = Resources.Load(string.Format("Tutorials/Tutorial{0}", page)) as Texture2D;
		return texture;
	}

	public static GameObject LoadEquipment(string equipmentId, MSAvatar avatarId) {
		var equipmentObj = GetEquipmentObjForAvatar(equipmentId, avatarId);
		
		// Passing the stored names through string.Format leaves plain names unchanged.
		var model = string.Format(equipmentObj.Value<string>("model"));
		var material = string.Format(equipmentObj.Value<string>("material"));

		var go = Object.Instantiate(Resources.Load(string.Format("Gear/{0}", model))) as GameObject;
		var meshRenderer = go.GetComponent<MeshRenderer>();

		// The material goes on the root MeshRenderer if there is one, else on the first
		// MeshRenderer found among the children.
		if (meshRenderer != null) {
			meshRenderer.material = (Material) Resources.Load(material);
		} else {
			meshRenderer = go.GetComponentInChildren<MeshRenderer>();
			meshRenderer.material = (Material) Resources.Load(material);
		}
		return go;
	}
	
	public static JObject GetAvatarObj(MSAvatar avatar) {
		// Keys are enum names; a key that is absent gives null.
		return (JObject) Avatars[avatar.ToString()];
	}
	
	public static JObject GetAbilityObj(string ability) {
		return (JObject) Abilities[ability];
	}

	public static JArray GetBotNames() {
		return (JArray) BotNames["names"];
	}
	
	public static JObject GetEquipmentObj(string equipmentId) {
		return (JObject) Equipment[equipmentId];
	}
	
	public static JObject GetEquipmentObjForAvatar(string equipmentId, MSAvatar avatarId) {
		var equipment = GetEquipmentObj(equipmentId);
		// Equipment entries are keyed first by equipment id, then by avatar name, so one item can
		// have a different model for each avatar.
		return (JObject) equipment[avatarId.ToString()];
	}

	public static JObject GetItemStat(string stat) {
		return (JObject) ItemStats[stat];
	}

	public static JObject GetMapObj(string mapId) {
		return (JObject) Maps[mapId];
	}
	
	public static JObject GetShopItem(string item) {
		return (JObject) ShopItems[item];
	}
	
	public static Texture2D GetUITexture(string textureId) {
		return Resources.Load("UI/" + textureId) as Texture2D;
	}
}
