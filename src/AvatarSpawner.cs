/*
 * Static helpers for avatars and their four gear slots. They read and change the per-avatar gear
 * lists kept in UserData, sum base stats with item stats and boosts, roll random bot opponents,
 * and build an avatar GameObject with its equipment attached. Slot order is fixed as helmet,
 * gauntlet, belt and backpack at indexes 0 to 3, and EquipTypeToEquipIndex, RollBotEntity and
 * Spawn all rely on it. Stat calculations start from CalculateBaseStats and then pass each item
 * through AddToStats.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class AvatarSpawner : MonoBehaviour
{
    /// <summary>
    /// Sums boost values per key across every non-null item, then writes one line per key through
    /// LootGenerator.GetBoostText. For example, two items with boosts of 1 and 2 under the same key
    /// give one line for a value of 3. With no boosts the result is an empty string, which
    /// AvatarInfoPanel checks for.
    /// </summary>
    public static string GetMergedBoosts(List<MSItem> items)
    {
        var boostMap = new Dictionary<string, float>();

        foreach (MSItem item in items)
        {
            if (item == null)
                continue;

            foreach (KeyValuePair<string, float> kvp in item.boosts)
            {
                if (boostMap.ContainsKey(kvp.Key))
                    boostMap[kvp.Key] += kvp.Value;
                else
                    boostMap.Add(kvp.Key, kvp.Value);
            }
        }

        string res = string.Empty;
        int ix = 0;
        foreach (KeyValuePair<string, float> kvp in boostMap)
        {
            // A newline goes before each line except the first, so the text has no trailing break.
            if (ix > 0)
                res += "\n";
            res += LootGenerator.GetBoostText(kvp.Key, kvp.Value);
            ix++;
        }
        return res;
    }

	public static AvatarEntity GetPlayerEntity()
	{
        AvatarEntity e = new AvatarEntity();
        e.name = UserData.Username;
        e.avatar = UserData.CurrentAvatar;
        e.items = AvatarSpawner.GetGearForAvatar(UserData.CurrentAvatar);
        return e;
	}

    public static AvatarStats CalculateBaseStats(MSAvatar avatar)
    {
        JObject jobj = GameResources.GetAvatarObj(avatar);

        AvatarStats stats = new AvatarStats();
        stats.hp = jobj.Value<int>("baseHp");
        stats.atk = jobj.Value<int>("baseAtk");
        stats.def = jobj.Value<float>("baseDef");
        stats.recovery = jobj.Value<float>("baseRecovery");
        stats.cc = jobj.Value<float>("baseCritChance");
        stats.cd = jobj.Value<float>("baseCritDmg");
        // Stamina, action costs and stamina recovery start at the same values for every avatar;
        // only item boosts change them.
        stats.stamina = 6;
        stats.fastAttackCost = 2;
        stats.strongAttackCost = 3;
        stats.defendCost = 1;
        stats.stamina_recovery = 3;
        return stats;
    }

    /// <summary>
    /// Previews stats as if selectedItem were equipped. Each filled slot whose type differs from
    /// the selected item's type is counted, the slot of the same type is skipped, and selectedItem
    /// is added last. selectedItem's equipType is read once for each filled slot.
    /// </summary>
    public static AvatarStats CalculateDerivedStatsWithItem(MSAvatar avatar, MSItem selectedItem)
    {
        AvatarStats stats = AvatarSpawner.CalculateBaseStats(avatar);

        List<MSItem> items = AvatarSpawner.GetGearForAvatar(avatar);

        foreach (MSItem item in items)
        {
            if (item == null)
                continue;

            if (selectedItem.equipType != item.equipType)
                AddToStats(ref stats, item);
        }
        AddToStats(ref stats, selectedItem);
        return stats;
    }

    /// <summary>
    /// Marks the item already in the filter's slot as unequipped, marks the new item as equipped
    /// and puts it in that slot of the list returned by GetGearForAvatar.
    /// </summary>
    public static void SetGearForAvatar(MSAvatar avatar, CategoryFilter filter, MSItem item)
    {
        List<MSItem> items = AvatarSpawner.GetGearForAvatar(avatar);
        if (items[FilterToEquipIndex(filter)] != null)
            items[FilterToEquipIndex(filter)].isEquipped = false;
        item.isEquipped = true;
        items[FilterToEquipIndex(filter)] = item;
    }

    /// <summary>
    /// Works like the filter overload, except that the slot comes directly from the equipment type.
    /// </summary>
    public static void SetGearForAvatar(MSAvatar avatar, EquipmentType type, MSItem item)
    {
        List<MSItem> items = AvatarSpawner.GetGearForAvatar(avatar);
        if (items[EquipTypeToEquipIndex(type)] != null)
            items[EquipTypeToEquipIndex(type)].isEquipped = false;
        item.isEquipped = true;
        items[EquipTypeToEquipIndex(type)] = item;
    }

    public static void RemoveGearForAvatar(MSAvatar avatar, CategoryFilter filter)
    {
        List<MSItem> items = AvatarSpawner.GetGearForAvatar(avatar);
        // The equipped flag is cleared on the first matching entry of UserData.Items, found with
        // ItemUtils.Equals, and not on the slot's own object. The slot is then set to null even if
        // it was already empty.
        if (items[FilterToEquipIndex(filter)] != null)
            foreach (var item in UserData.Items)
                if (ItemUtils.Equals(item, items[FilterToEquipIndex(filter)]))
                {
                    item.isEquipped = false;
                    break;
                }
        items[FilterToEquipIndex(filter)] = null;
    }

	/// <summary>
	/// Removes an item from both gear and inventory. Only the first gear slot matching ci.item is
	/// cleared, but every matching entry in UserData.Items is removed. Returns true only when a
	/// gear slot was cleared. Both loops count down, because i-- &gt; 0 visits Count-1 down to 0,
	/// so RemoveAt never shifts an index that has not been visited yet.
	/// </summary>
	public static bool HandleContendedItem(ContendedItem ci)
	{
		bool result = false;
		//Unequip it
        List<MSItem> items = AvatarSpawner.GetGearForAvatar(ci.item.forAvatar);
		for(int i=items.Count; i-->0;)
		{
			if (items[i] != null && ItemUtils.Equals(items[i], ci.item) )
			{
                Debug.Log(string.Format("Contended Item : Unequipped {0}", ci.item.name));
				items[i] = null;
				result = true;
				break;
			}
		}

		//Delete it
        for (int i = UserData.Items.Count; i-->0;)
        {
			if (ItemUtils.Equals(UserData.Items[i], ci.item) )
			{
                Debug.Log(string.Format("Contended Item : Deleted from inventory {0}", ci.item.name));
                UserData.Items.RemoveAt(i);
			}
        }
		return result;
	}


    /// <summary>
    /// Picks the gear list for the avatar; any value other than the three listed falls through to
    /// ObelGear. Each list is indexed by slot from 0 to 3, with null for an empty slot.
    /// </summary>
    public static List<MSItem> GetGearForAvatar(MSAvatar avatar)
    {
        List<MSItem> items;
        switch (avatar)
        {
            case MSAvatar.AllRounder:
                items = UserData.NykeGear;
                break;
            case MSAvatar.Small:
                items = UserData.PiperGear;
                break;
            case MSAvatar.Muscular:
                items = UserData.WreckGear;
                break;
            default:
                items = UserData.ObelGear;
                break;
        }
        return items;
    }

    public static MSItem GetGearForAvatar(MSAvatar avatar, EquipmentType type)
    {
        List<MSItem> items = AvatarSpawner.GetGearForAvatar(avatar);
        return items[EquipTypeToEquipIndex(type)];
    }

    public static MSItem GetGearForAvatar(MSAvatar avatar, CategoryFilter filter)
    {
        List<MSItem> items = AvatarSpawner.GetGearForAvatar(avatar);
        return items[FilterToEquipIndex(filter)];
    }

    /// <summary>
    /// Uses the entity's own items rather than the UserData gear lists.
    /// </summary>
    public static AvatarStats CalculateDerivedStats(PlayerController pc)
    {
        AvatarStats stats = AvatarSpawner.CalculateBaseStats(pc.entity.avatar);

        List<MSItem> items = pc.entity.items;
        foreach (MSItem item in items)
        {
            AddToStats(ref stats, item);
        }

        return stats;
    }

    public static AvatarStats CalculateDerivedStats(MSAvatar avatar)
    {
        AvatarStats stats = AvatarSpawner.CalculateBaseStats(avatar);

        List<MSItem> items = AvatarSpawner.GetGearForAvatar(avatar);
        foreach (MSItem item in items)
        {
            AddToStats(ref stats, item);
        }

        return stats;
    }

    /// <summary>
    /// Any filter other than Helmets, Gauntlets or Belts maps to Backpack.
    /// </summary>
    public static EquipmentType FilterToEquipType(CategoryFilter filter)
    {
        switch (filter)
        {
            case CategoryFilter.Helmets:
                return EquipmentType.Helmet;
            case CategoryFilter.Gauntlets:
                return EquipmentType.Gauntlet;
            case CategoryFilter.Belts:
                return EquipmentType.Belt;
            default:
                return EquipmentType.Backpack;
        }
    }

    /// <summary>
    /// Rolls ten bots in four bands around basePowerLevel, then shuffles them.
    /// UnityEngine.Random.Range with ints excludes its upper bound, so Range(-3, 5) gives -3 to 4.
    /// For basePowerLevel 3, the first three bots get tier 1, gear 0 to 7 (later clamped to 4) and
    /// boosts of 3 or 4. Ten names are read, so the name list needs at least ten entries.
    /// </summary>
    public static List<BotEntity> RollBotList(int basePowerLevel = 0)
    {
        List<BotEntity> result = new List<BotEntity>();

        ListExtensions.Shuffle(GameResources.BotNames);

        // Get name from list, and shuffle to get a different name each time
        JArray botNames = GameResources.GetBotNames();
        ListExtensions.Shuffle(botNames);

        int nameIndex = 0;
        // The bands differ in tier offset (-2, -1, 0, +1) and in the spread of gear and boosts.
        // nameIndex keeps counting across all the loops, so each bot takes the next name.
        for (int i = 0; i < 3; i++, nameIndex++)
        {
            result.Add(RollBotEntity((string)botNames[nameIndex], basePowerLevel - 2, basePowerLevel + UnityEngine.Random.Range(-3, 5), basePowerLevel + UnityEngine.Random.Range(0, 2)));
        }

        for (int i = 0; i < 3; i++, nameIndex++)
        {
            result.Add(RollBotEntity((string)botNames[nameIndex], basePowerLevel - 1, basePowerLevel + UnityEngine.Random.Range(-3, 5), basePowerLevel + UnityEngine.Random.Range(-2, 2)));
        }

        for (int i = 0; i < 2; i++, nameIndex++)
        {
            result.Add(RollBotEntity((string)botNames[nameIndex], basePowerLevel, basePowerLevel + UnityEngine.Random.Range(-2, 5), basePowerLevel + UnityEngine.Random.Range(-1, 2)));
        }

        for (int i = 0; i < 2; i++, nameIndex++)
        {
            result.Add(RollBotEntity((string)botNames[nameIndex], basePowerLevel + 1, basePowerLevel + UnityEngine.Random.Range(-2, 5), basePowerLevel + UnityEngine.Random.Range(-1, 2)));
        }

        result.Shuffle();
        return result;
    }

    /// <summary>
    /// Clamps tier to 1..5 and gear and boosts to 0..4, so out-of-range rolls from RollBotList are
    /// pulled back into range. For example, tier -2, gear 6 and boosts -1 become tier 1, gear 4 and
    /// boosts 0.
    /// </summary>
    private static BotEntity RollBotEntity(string name, int tier = -1, int gear = -1, int boosts = -1)
    {
        BotEntity result = new BotEntity();
        result.name = name;
        result.avatar = ListExtensions.RandomEnumValue<MSAvatar>();
        result.result = BotFightResult.Unfought;

        // Sanitize input
        if (tier < 1)
            tier = 1;
        else if (tier > 5)
            tier = 5;
        if (gear < 0)
            gear = 0;
        else if (gear > 4)
            gear = 4;
        if (boosts < 0)
            boosts = 0;
        else if (boosts > 4)
            boosts = 4;

        List<MSItem> items = new List<MSItem>() { null, null, null, null };

        // Get available item types and randomize their order
        EquipmentType[] eTypes = new EquipmentType[] { EquipmentType.Helmet, EquipmentType.Gauntlet, EquipmentType.Belt, EquipmentType.Backpack };
        // Because the types are shuffled, the gear count decides how many slots are filled while
        // the shuffle picks which ones. Gear 2 fills the first two types in the shuffled order.
        eTypes.Shuffle();

        int boostsAssigned = 0;
        for (int i = 0; i < gear; i++)
        {
            MSItem item = LootGenerator.CreateItem(tier, result.avatar, eTypes[i]);

            // Boosters go on the first items created, so boosts beyond the gear count have no
            // effect: gear 2 with boosts 4 gives two boosted items.
            if (boostsAssigned < boosts)
            {
                boostsAssigned++;
                MSItem booster = LootGenerator.CreateBooster(tier);
                item.ApplyBooster(booster);
            }

            // The slot index follows the same fixed order as EquipTypeToEquipIndex.
            switch (eTypes[i])
            {
                case EquipmentType.Helmet:
                    items[0] = item;
                    break;
                case EquipmentType.Gauntlet:
                    items[1] = item;
                    break;
                case EquipmentType.Belt:
                    items[2] = item;
                    break;
                case EquipmentType.Backpack:
                    items[3] = item;
                    break;
            }
        }

        result.items = items;
        return result;
    }

    public static GameObject Spawn(AvatarEntity entity)
    {
        GameObject go = AvatarSpawner.Spawn(entity.avatar, entity.items);
        PlayerController pc = go.GetComponent<PlayerController>();
        pc.entity = entity;
        return go;
    }


    /// <summary>
    /// The list must hold at least four entries in slot order: helmet, gauntlet, belt, backpack.
    /// </summary>
    public static GameObject Spawn(MSAvatar avatarId, List<MSItem> items)
    {
        return Spawn(avatarId, items[0], items[1], items[2], items[3]);
    }

    /// <summary>
    /// Loads the base avatar and parents each non-null piece to a MountPoints transform on it,
    /// placed by LoadTransform. The gauntlet is loaded twice, once for each arm, and the belt and
    /// backpack both hang from the hip.
    /// </summary>
    public static GameObject Spawn(MSAvatar avatarId, MSItem helmet, MSItem glove, MSItem belt, MSItem backpack)
    {
        GameObject goAvatar = GameResources.LoadBaseAvatar(avatarId);
        MountPoints mps = goAvatar.GetComponent<MountPoints>();
        if (helmet != null)
        {
            GameObject helmetAvatar = GameResources.LoadEquipment(helmet.equipmentId, avatarId);
            helmetAvatar.transform.parent = mps.head;
            LoadTransform(ref helmetAvatar, avatarId, helmet);
        }

        if (glove != null)
        {
            GameObject gloveAvatar = GameResources.LoadEquipment(glove.equipmentId, avatarId);
            gloveAvatar.transform.parent = mps.leftArm;
            LoadTransform(ref gloveAvatar, avatarId, glove);
            gloveAvatar = GameResources.LoadEquipment(glove.equipmentId, avatarId);
            gloveAvatar.transform.parent = mps.rightArm;
            LoadTransform(ref gloveAvatar, avatarId, glove);
        }

        if (belt != null)
        {
            GameObject beltAvatar = GameResources.LoadEquipment(belt.equipmentId, avatarId);
            beltAvatar.transform.parent = mps.hip;
            LoadTransform(ref beltAvatar, avatarId, belt);
        }

        if (backpack != null)
        {
            GameObject backPackAvatar = GameResources.LoadEquipment(backpack.equipmentId, avatarId);
            backPackAvatar.transform.parent = mps.hip;
            LoadTransform(ref backPackAvatar, avatarId, backpack);
        }

        return goAvatar;
    }

    /// <summary>
    /// Adds an item's stats and boosts onto stats. Null items and Booster items add nothing, and
    /// unknown keys are ignored. hp and atk are truncated to int, so an hp stat of 12.7 adds 12.
    /// Some boosts lower action costs: guardian 0.5 turns the base defend cost of 1 into 0.5.
    /// </summary>
    private static void AddToStats(ref AvatarStats stats, MSItem item)
    {
        if (item == null || item.equipType == EquipmentType.Booster)
            return;

        foreach (KeyValuePair<string, float> kvp in item.stats)
        {
            if (kvp.Key == "hp")
                stats.hp += (int)kvp.Value;
            else if (kvp.Key == "atk")
                stats.atk += (int)kvp.Value;
            else if (kvp.Key == "def")
                stats.def += kvp.Value;
            else if (kvp.Key == "hpregen")
                stats.recovery += kvp.Value;
            else if (kvp.Key == "cc")
                stats.cc += kvp.Value;
            else if (kvp.Key == "cdmg")
                stats.cd += kvp.Value;
        }

        foreach (KeyValuePair<string, float> kvp in item.boosts)
        {
            if (kvp.Key == "guardian")
                stats.defendCost -= kvp.Value;
            else if (kvp.Key == "bash")
                stats.bash += kvp.Value;
            else if (kvp.Key == "flurry")
                stats.fastAttackCost -= kvp.Value;
            else if (kvp.Key == "battery")
                stats.stamina += kvp.Value;
            else if (kvp.Key == "clarity")
                stats.stamina_recovery += kvp.Value;
        }

    }

    /// <summary>
    /// Reads position, rotation and scale from the equipment's per-avatar JSON entry, where
    /// rotation is Euler angles in degrees. Each of the three keys must hold a JSON object that
    /// Vector3Converter can read.
    /// </summary>
    private static void LoadTransform(ref GameObject go, MSAvatar avatarId, MSItem item)
    {
        JObject jobj = GameResources.GetEquipmentObjForAvatar(item.equipmentId, avatarId);
        go.transform.localPosition = Newtonsoft.Json.JsonConvert.DeserializeObject<Vector3>(((JObject)jobj["position"]).ToString(), new Vector3Converter());
        var rotationVector = Newtonsoft.Json.JsonConvert.DeserializeObject<Vector3>(((JObject)jobj["rotation"]).ToString(), new Vector3Converter());
        go.transform.localRotation = Quaternion.Euler(rotationVector);
        go.transform.localScale = Newtonsoft.Json.JsonConvert.DeserializeObject<Vector3>(((JObject)jobj["scale"]).ToString(), new Vector3Converter());
    }

    private static int FilterToEquipIndex(CategoryFilter filter)
    {
        return EquipTypeToEquipIndex(FilterToEquipType(filter));
    }

    /// <summary>
    /// Helmet maps to 0, Gauntlet to 1, Belt to 2 and Backpack to 3; any other type, such as
    /// Booster, falls back to 0. For example, FilterToEquipIndex(Belts) goes from Belts to Belt to
    /// 2.
    /// </summary>
    private static int EquipTypeToEquipIndex(EquipmentType type)
    {
        int ix = 0;
        switch (type)
        {
            case EquipmentType.Helmet:
                ix = 0;
                break;
            case EquipmentType.Gauntlet:
                ix = 1;
                break;
            case EquipmentType.Belt:
                ix = 2;
                break;
            case EquipmentType.Backpack:
                ix = 3;
                break;
        }
        return ix;
    }
}
