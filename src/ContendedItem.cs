/*
 * Builds a record of one contested item from a server JSON object, reading every field as a string
 * and parsing the numbers, the expiry time and a comma-separated list of tried lock colors. Which
 * side the local player is on is fixed at construction: a victim_id equal to UserData.AccountId
 * marks the item Stolen, and any other id marks it TemporarilyYours. IsStolen and IsTaken read
 * that state, and GetChancesLeftString picks singular or plural wording.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using com.ootii.Messages;

public class ContendedItem {
	public string transactionId;
	public MSItem item;
	public DateTime expiryTimestamp;
	public string stealerName;
	public int victimId;
	public string victimName;
	public int chancesLeft;
	public ItemState state;
	public string status;
	
	public List<MSLockColor> colorsTried;
	
	public ContendedItem(JObject data) {
		item = ItemUtils.Deserialize((string) data["item"]);
		transactionId = (string) data["id"];
		expiryTimestamp = DateTime.Parse( (string) data["date_expiry"] );
		victimId = int.Parse( (string) data["victim_id"] );
		status = (string) data["status"];
		
		chancesLeft = int.Parse( (string) data["chances_left"] );
		stealerName = (string) data["stealer_name"];
		victimName = (string) data["victim_name"];
		colorsTried = new List<MSLockColor>();
		
		// An empty colors_tried string leaves colorsTried empty; otherwise each comma-separated
		// part must parse as an MSLockColor name or value, or Enum.Parse throws.
		if( (string) data["colors_tried"] != string.Empty ) {
			string colorString = (string) data["colors_tried"];
			string[] parts = colorString.Split(',');
			
			foreach( var part in parts ) {
				var colorVar = (MSLockColor) Enum.Parse(typeof(MSLockColor), part);
				colorsTried.Add( colorVar );
			}
		}
		
		if( victimId == UserData.AccountId ) {
			state = ItemState.Stolen;
		} else {
			state = ItemState.TemporarilyYours;
		}
	}
	
	public bool IsStolen() {
		return state == ItemState.Stolen;
	}
	
	public bool IsTaken() {
		return state == ItemState.TemporarilyYours;
	}
	
	public string GetChancesLeftString() {
		// Only counts above 1 get the plural, so 1, 0 and negative counts read like "0 chance
		// left".
		if(chancesLeft > 1) {
			return chancesLeft + " chances left";
		} else {
			return chancesLeft + " chance left";
		}
	}
}
