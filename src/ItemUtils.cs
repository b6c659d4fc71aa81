/*
 * Static helpers for MSItem: comparison by uid, a JSON round trip through Json.NET, and turning a
 * loot entity into an NGUI card under a parent. Building the card also credits the user through
 * UserData, so each call both shows and grants the loot.
 */
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

public static class ItemUtils {

	public static bool Equals(MSItem item1, MSItem item2) {

		// When either item is null the result is false, so two nulls also count as unequal.
		if (item1 == null || item2 == null) {

			return false;
		}

		return item1.uid == item2.uid;
	}

	public static string Serialize(MSItem item) {

		return JsonConvert.SerializeObject(item);
	}

	public static MSItem Deserialize(string data) {

		return JsonConvert.DeserializeObject<MSItem>(data);
	}

	/// <summary>
	/// Creates the item card from entity. And add the item or currency to user
	/// </summary>
	/// <param name="loot">Loot.</param>
	/// <param name="parent">Parent.</param>
	public static GameObject CreateItemCardFromEntity(MSLootEntity loot, GameObject parent) {
		GameObject GO = null;

        // An item takes precedence over currency. Loot with neither an item nor Gems or Credits
        // creates no card, grants nothing and returns null.
        if (loot.item != null) {

            var card = NGUITools.AddChild(parent, (GameObject)Resources.Load("ItemCard"));
            card.GetComponent<ItemCard>().SetItemFrom(loot.item, true);

            UserData.AddItem(loot.item);

            GO = card;
        } else if (loot.currency == MSCurrency.Gems || loot.currency == MSCurrency.Credits) {

            var card = NGUITools.AddChild(parent, (GameObject)Resources.Load("CurrencyCard"));
            card.GetComponent<CurrencyCard>().SetValue(loot.currency, loot.amount, true);

            UserData.AddCurrency(loot.currency, loot.amount);

            GO = card;
        }

		return GO;
	}
}
