/*
 * Holds a fighter's name, avatar, player id and items, and rates power as summed item tiers plus
 * one per boosted item.
 */
using System.Collections.Generic;

public class AvatarEntity
{
	public string name;
	public MSAvatar avatar;
	public int playerId;
	public List<MSItem> items;

	public int GetPowerRating()
	{
		int rating = 0;
		foreach (MSItem item in items)
		{
			if (item == null) continue;
			rating += item.tier;
			if (item.HasBoosts()) rating += 1;
		}
		return rating;
	}
}
