/*
 * Holds an item, a currency and an integer amount as public fields, with no logic.
 */
using UnityEngine;

public class MSLootEntity {
	public MSItem item;
	public MSCurrency currency;
	public int amount;
}
