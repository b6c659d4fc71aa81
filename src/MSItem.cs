/*
 * Holds one inventory item, either equipment with rolled stats or a booster with one boost, plus
 * the text and colors used to show it. LootGenerator fills the fields, and the stat and boost
 * lists are ordered key/value pairs. Two string methods produce a compact "key#value" encoding.
 * The other methods build UI text, icons and rarity colors, with lookups through GameResources and
 * the formatting helpers in LootGenerator.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

public class MSItem
{
    /// <summary>
    /// Assigned by LootGenerator when the name is rolled, as a 32-digit hex GUID.
    /// </summary>
    public string uid;

    public string name;
    public int tier;
    public string equipmentId; // JSON ref to other items, eg: Helmet1

    public MSAvatar forAvatar;

    public LootQuality rarity;
    public EquipmentType equipType;
    /// <summary>
    /// Stat key to rolled value, in the order LootGenerator.SortStats sets.
    /// </summary>
    public List<KeyValuePair<string, float>> stats;
    /// <summary>
    /// Boost key to value. For a booster this holds its own boost; for equipment it holds boosts
    /// copied in by ApplyBooster.
    /// </summary>
    public List<KeyValuePair<string, float>> boosts;

    public bool isEquipped;

    /// <summary>
    /// Both lists start empty, so the count checks and loops below never see null on a freshly
    /// built item.
    /// </summary>
    public MSItem()
    {
        stats = new List<KeyValuePair<string, float>>();
        boosts = new List<KeyValuePair<string, float>>();
    }

    /// <summary>
    /// Serializes the whole item to JSON via Json.NET.
    /// </summary>
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }

    /// <summary>
    /// Produces comma-separated "key#value" pairs, such as "atk#12,cc#3.5". Invariant culture keeps
    /// the decimal separator a period whatever the device locale.
    /// </summary>
    public string GetStatsString()
    {
        string statsString = string.Empty;

        for (int i = 0; i < stats.Count; i++)
        {
            if (i > 0)
            {
                statsString += ",";
            }
            KeyValuePair<string, float> statRoll = stats[i];
            statsString += string.Format("{0}#{1}", statRoll.Key, statRoll.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        return statsString;
    }

    public string GetBoostsString()
    {
        string boostsString = string.Empty;

        for (int i = 0; i < boosts.Count; i++)
        {
            if (i > 0)
            {
                boostsString += ",";
            }
            KeyValuePair<string, float> statRoll = boosts[i];
            boostsString += string.Format("{0}#{1}", statRoll.Key, statRoll.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        return boostsString;
    }

    /// <summary>
    /// Replaces this item's boosts with a new list holding the booster's entries. Passing an item
    /// that is not a booster changes nothing.
    /// </summary>
    public void ApplyBooster(MSItem booster)
    {
        if (booster.equipType == EquipmentType.Booster)
        {
            boosts = new List<KeyValuePair<string, float>> (booster.boosts);
        }
    }

    /// <summary>
    /// Boosters are looked up by id alone, while equipment icons also depend on the avatar the item
    /// is for.
    /// </summary>
    public string GetIcon()
    {
        if (this.equipType == EquipmentType.Booster)
        {
            var obj = GameResources.GetEquipmentObj(equipmentId);

            return obj.Value<string>("icon");
        }
        else
        {
            var obj = GameResources.GetEquipmentObjForAvatar(equipmentId, forAvatar);

            return obj.Value<string>("icon");
        }
    }

    /// <summary>
    /// Reads the first boost's record for this tier, so it needs at least one boost; an empty list
    /// throws.
    /// </summary>
    public string GetRestrictions()
    {
        var stat = GameResources.GetItemStat(boosts[0].Key + tier);

        return string.Format("{0}", stat.Value<string>("restrictions"));
    }

    public string GetRarityAndType()
    {
        return string.Format("{0} {1}", rarity, equipType);
    }

    public string GetColoredItemName()
    {
        return string.Format("{0}{1}[-]", LootGenerator.GetHexColorForQuality(rarity), name);
    }

    /// <summary>
    /// Lists one stat per line, such as "+ 12 Attack" or "+ 3.5% Crit Chance", with each label from
    /// LootGenerator.GetStatName.
    /// </summary>
    public string GetStats()
    {
        string statsString = string.Empty;

        for (int i = 0; i < stats.Count; i++)
        {
            KeyValuePair<string, float> statRoll = stats[i];

            if (i > 0)
            {
                statsString += "\n";
            }
            statsString += string.Format("+ {0}{1}", statRoll.Value, LootGenerator.GetStatName(statRoll.Key));
        }
        return statsString;
    }

    /// <summary>
    /// Joins the short description of each boost with newlines.
    /// </summary>
    public string GetBoosterText()
    {
        string statsString = string.Empty;

        for (int i = 0; i < boosts.Count; i++)
        {
            KeyValuePair<string, float> statRoll = boosts[i];

            if (i > 0)
            {
                statsString += "\n";
            }
            statsString += LootGenerator.GetBoostText(statRoll.Key, statRoll.Value);
        }
        return statsString;
    }

    public string GetBoosterLongText()
    {
        string statsString = string.Empty;

        for (int i = 0; i < boosts.Count; i++)
        {
            KeyValuePair<string, float> statRoll = boosts[i];

            if (i > 0)
            {
                statsString += "\n";
            }
            statsString += LootGenerator.GetBoostLongText(statRoll.Key, statRoll.Value);
        }
        return statsString;
    }

    /// <summary>
    /// Returns the rarity color as an opaque Color32, which converts implicitly to Color. The
    /// default covers Common and None.
    /// </summary>
    public Color GetRarityColor()
    {
        switch (this.rarity)
        {
            case LootQuality.Legendary:
                {
                    return new Color32(144, 68, 255, 255);
                }
            case LootQuality.Rare:
                {
                    return new Color32(234, 251, 72, 255);
                }
            case LootQuality.Uncommon:
                {
                    return new Color32(0, 192, 255, 255);
                }
            default:
                { // Common
                    return new Color32(204, 204, 204, 255);
                }
        }
    }

    /// <summary>
    /// Title color for item cards, chosen per rarity.
    /// </summary>
    public Color GetCardTitleColor()
    {
        switch (this.rarity)
        {
            case LootQuality.Legendary:
                {
                    return new Color32(144, 68, 255, 255);
                }
            case LootQuality.Rare:
                {
                    return new Color32(178, 166, 0, 255);
                }
            case LootQuality.Uncommon:
                {
                    return new Color32(0, 104, 178, 255);
                }
            default:
                { // Common
                    return new Color32(94, 94, 94, 255);
                }
        }
    }

    /// <summary>
    /// Card background colors, one per rarity, with the default also covering None.
    /// </summary>
    public Color GetCardBgColor()
    {
        switch (this.rarity)
        {
            case LootQuality.Legendary:
                {
                    return new Color32(37, 14, 71, 255);
                }
            case LootQuality.Rare:
                {
                    return new Color32(82, 82, 12, 255);
                }
            case LootQuality.Uncommon:
                {
                    return new Color32(0, 45, 107, 255);
                }
            default:
                { // Common
                    return new Color32(41, 41, 41, 255);
                }
        }
    }

    public bool HasBoosts()
    {
        return boosts.Count > 0;
    }

    /// <summary>
    /// An item counts as protected while any of its boosts has the key "security".
    /// </summary>
    public bool IsProtected()
    {
        for (int i = 0; i < boosts.Count; i++)
        {
            if (boosts[i].Key == "security")
            {
                return true;
            }
        }
        return false;
    }
}
