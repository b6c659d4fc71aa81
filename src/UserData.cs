/*
 * Keeps the player's profile, currencies, settings, records and inventory as tagged entries in the
 * ES2 file "Save". Each property getter reads its entry and returns a default when the tag is
 * missing. Each setter writes straight back to the file. Inventory is held twice: the Stored*
 * properties are the file copies, and the static lists are the in-memory copies. LoadInventory
 * fills the lists from the file, and SaveInventory writes them back. Item and currency changes
 * only reach the file through SaveInventory or the currency setters. Static fields also carry
 * battle, room and duel data between scenes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class UserData {
    /// <summary>
    /// Each property adds "?tag=name" to this file name, so every value is a separate tagged entry
    /// in one save file.
    /// </summary>
    public const string FileName = "Save";

    //  this is inventory limit per hero.
    public const int MaxInventorySize = 50;

    /// <summary>
    /// -1 is returned when no account id has been stored yet.
    /// </summary>
    public static int AccountId {
        get { return ES2.Exists(FileName + "?tag=accountId") ? ES2.Load<int>(FileName + "?tag=accountId") : -1; }
        set { ES2.Save(value, FileName + "?tag=accountId"); }
    }

    public static string Username {
        get { return ES2.Exists(FileName + "?tag=username") ? ES2.Load<string>(FileName + "?tag=username") : "Player"; }
        set { ES2.Save(value, FileName + "?tag=username"); }
    }

    public static MSAccountType AccountType {
        get { return ES2.Exists(FileName + "?tag=accountType") ? ES2.Load<MSAccountType>(FileName + "?tag=accountType") : MSAccountType.Unregistered; }
        set { ES2.Save(value, FileName + "?tag=accountType"); }
    }

    public static MSAvatar CurrentAvatar {
        get { return ES2.Exists(FileName + "?tag=currentAvatar") ? ES2.Load<MSAvatar>(FileName + "?tag=currentAvatar") : MSAvatar.AllRounder; }
        set { ES2.Save(value, FileName + "?tag=currentAvatar"); }
    }

    public static int Energy {
        get { return ES2.Exists(FileName + "?tag=energy") ? ES2.Load<int>(FileName + "?tag=energy") : 5; }
        set { ES2.Save(value, FileName + "?tag=energy"); }
    }

    //Currency
    public static int Coins {
        // Each read goes to the save file, so "Coins += n" is a load followed by a save.
        get { return ES2.Exists(FileName + "?tag=coins") ? ES2.Load<int>(FileName + "?tag=coins") : 6500; }
        set { ES2.Save(value, FileName + "?tag=coins"); }
    }

    //Currency
    public static int Gems {
        get { return ES2.Exists(FileName + "?tag=gems") ? ES2.Load<int>(FileName + "?tag=gems") : 10; }
        set { ES2.Save(value, FileName + "?tag=gems"); }
    }

    public static DateTime LastBotRefresh {
        get {
            // Stored as the DateTime's ToString text and read back with DateTime.Parse, so both
            // depend on the current culture's date format.
            return ES2.Exists(FileName + "?tag=lastBotRefresh") ? DateTime.Parse(ES2.Load<string>(FileName + "?tag=lastBotRefresh")) : new DateTime(2015, 10, 10);
        }
        set {
            ES2.Save(value.ToString(), FileName + "?tag=lastBotRefresh");
        }
    }

    public static DateTime LastDailyRewardRefresh {
        get {
            return ES2.Exists(FileName + "?tag=lastDailyRewardRefresh") ? DateTime.Parse(ES2.Load<string>(FileName + "?tag=lastDailyRewardRefresh")) : new DateTime(2015, 10, 10);
        }
        set {
            ES2.Save(value.ToString(), FileName + "?tag=lastDailyRewardRefresh");
        }
    }

    public static int DailyRewardIndex {
        get { return ES2.Exists(FileName + "?tag=dailyRewardIndex") ? ES2.Load<int>(FileName + "?tag=dailyRewardIndex") : 0; }
        set { ES2.Save(value, FileName + "?tag=dailyRewardIndex"); }
    }

    /// <summary>
    /// Unlike the item lists, this returns null when nothing is stored, so callers must check for
    /// null.
    /// </summary>
    public static List<BotEntity> BotList {
        get {
            if(ES2.Exists(FileName + "?tag=botList")) {
                return ES2.LoadList<BotEntity>(FileName + "?tag=botList");
            }

            return null;
        }
        set {
            ES2.Save(value, FileName + "?tag=botList");
        }
    }

    public static string FBName
    {
        get
        {
            return ES2.Exists(FileName + "?tag=fbName") ? ES2.Load<string>(FileName + "?tag=fbName") : string.Empty;
        }
        set
        {
            ES2.Save(value, FileName + "?tag=fbName");
        }
    }

    public static List<MSItem> StoredItems {
        get { return ES2.Exists(FileName + "?tag=items") ? ES2.LoadList<MSItem>(FileName + "?tag=items") : new List<MSItem>(); }
        set { ES2.Save(value, FileName + "?tag=items"); }
    }

    public static List<MSItem> StoredNykeGear {
        // A missing entry becomes four null slots, so the list can be indexed per slot before any
        // gear is equipped; the same holds for the other three gear lists.
        get { return ES2.Exists(FileName + "?tag=nykeGear") ? ES2.LoadList<MSItem>(FileName + "?tag=nykeGear") : new List<MSItem>() { null, null, null, null }; }
        set { ES2.Save(value, FileName + "?tag=nykeGear"); }
    }

    public static List<MSItem> StoredPiperGear {
        get { return ES2.Exists(FileName + "?tag=piperGear") ? ES2.LoadList<MSItem>(FileName + "?tag=piperGear") : new List<MSItem>() { null, null, null, null }; }
        set { ES2.Save(value, FileName + "?tag=piperGear"); }
    }

    public static List<MSItem> StoredWreckGear {
        get { return ES2.Exists(FileName + "?tag=wreckGear") ? ES2.LoadList<MSItem>(FileName + "?tag=wreckGear") : new List<MSItem>() { null, null, null, null }; }
        set { ES2.Save(value, FileName + "?tag=wreckGear"); }
    }

    public static List<MSItem> StoredObelGear {
        get { return ES2.Exists(FileName + "?tag=obelGear") ? ES2.LoadList<MSItem>(FileName + "?tag=obelGear") : new List<MSItem>() { null, null, null, null }; }
        set { ES2.Save(value, FileName + "?tag=obelGear"); }
    }

    public static int NumWinsNyke {
        get { return ES2.Exists(FileName + "?tag=rec_numWinsNyke") ? ES2.Load<int>(FileName + "?tag=rec_numWinsNyke") : 0; }
        set { ES2.Save(value, FileName + "?tag=rec_numWinsNyke"); }
    }

    public static int NumWinsPiper {
        get { return ES2.Exists(FileName + "?tag=rec_numWinsPiper") ? ES2.Load<int>(FileName + "?tag=rec_numWinsPiper") : 0; }
        set { ES2.Save(value, FileName + "?tag=rec_numWinsPiper"); }
    }

    public static int NumWinsWreck {
        get { return ES2.Exists(FileName + "?tag=rec_numWinsWreck") ? ES2.Load<int>(FileName + "?tag=rec_numWinsWreck") : 0; }
        set { ES2.Save(value, FileName + "?tag=rec_numWinsWreck"); }
    }

    public static int NumWinsObel {
        get { return ES2.Exists(FileName + "?tag=rec_numWinsObel") ? ES2.Load<int>(FileName + "?tag=rec_numWinsObel") : 0; }
        set { ES2.Save(value, FileName + "?tag=rec_numWinsObel"); }
    }

    public static int NumBotMatchesPlayed {
        get { return ES2.Exists(FileName + "?tag=rec_numBotMatchesPlayed") ? ES2.Load<int>(FileName + "?tag=rec_numBotMatchesPlayed") : 0; }
        set { ES2.Save(value, FileName + "?tag=rec_numBotMatchesPlayed"); }
    }

    public static int NumRandomMatchesPlayed {
        get { return ES2.Exists(FileName + "?tag=rec_numRandomMatchesPlayed") ? ES2.Load<int>(FileName + "?tag=rec_numRandomMatchesPlayed") : 0; }
        set { ES2.Save(value, FileName + "?tag=rec_numRandomMatchesPlayed"); }
    }

    public static int NumBuddyMatchesPlayed {
        get { return ES2.Exists(FileName + "?tag=rec_numBuddyMatchesPlayed") ? ES2.Load<int>(FileName + "?tag=rec_numBuddyMatchesPlayed") : 0; }
        set { ES2.Save(value, FileName + "?tag=rec_numBuddyMatchesPlayed"); }
    }

    public static int NumWins {
        get { return ES2.Exists(FileName + "?tag=rec_numWins") ? ES2.Load<int>(FileName + "?tag=rec_numWins") : 0; }
        set { ES2.Save(value, FileName + "?tag=rec_numWins"); }
    }

    public static int NumEquipStolen {
        get { return ES2.Exists(FileName + "?tag=rec_numEquipStolen") ? ES2.Load<int>(FileName + "?tag=rec_numEquipStolen") : 0; }
        set { ES2.Save(value, FileName + "?tag=rec_numEquipStolen"); }
    }

    public static int HighestDPS {
        get { return ES2.Exists(FileName + "?tag=rec_highestDPS") ? ES2.Load<int>(FileName + "?tag=rec_highestDPS") : 0; }
        set { ES2.Save(value, FileName + "?tag=rec_highestDPS"); }
    }

    public static int QuestsUnlocked {
        get { return ES2.Exists(FileName + "?tag=questsUnlocked") ? ES2.Load<int>(FileName + "?tag=questsUnlocked") : 0; }
        set { ES2.Save(value, FileName + "?tag=questsUnlocked"); }
    }

    public static int CreditsSpent {
        get { return ES2.Exists(FileName + "?tag=creditsSpent") ? ES2.Load<int>(FileName + "?tag=creditsSpent") : 0; }
        set { ES2.Save(value, FileName + "?tag=creditsSpent"); }
    }

    public static int GemsSpent {
        get { return ES2.Exists(FileName + "?tag=gemsSpent") ? ES2.Load<int>(FileName + "?tag=gemsSpent") : 0; }
        set { ES2.Save(value, FileName + "?tag=gemsSpent"); }
    }

    public static float SoundVolume {
        get { return ES2.Exists(FileName + "?tag=soundVolume") ? ES2.Load<float>(FileName + "?tag=soundVolume") : 1f; }
        set { ES2.Save(value, FileName + "?tag=soundVolume"); }
    }

    public static float MusicVolume {
        get { return ES2.Exists(FileName + "?tag=musicVolume") ? ES2.Load<float>(FileName + "?tag=musicVolume") : 1f; }
        set { ES2.Save(value, FileName + "?tag=musicVolume"); }
    }

    // this is "cached" data for easy access as opposed to retrieving every time.
    public static List<MSItem> Items;
    /// <summary>
    /// Per-avatar gear lists, chosen by GetGearForAvatar and written to their Stored* entries by
    /// SaveInventory.
    /// </summary>
    public static List<MSItem> NykeGear;
    public static List<MSItem> PiperGear;
    public static List<MSItem> WreckGear;
    public static List<MSItem> ObelGear;

    //Battle Data
    public static MSAction[] Actions;

    //Mulitplayer room creation data
    public static string RoomName;
    public static MSRoomType RoomType;
    public static MSRoomVisibility RoomVisibility;
    public static MSMap NextMap;

    /// <summary>
    /// Empty until a duel room is set.
    /// </summary>
    public static string DuelRoomId = string.Empty;
    public static AvatarEntity OpponentEntity;
    public static BotEntity OpponentBotEntity;
    public static List<ContendedItem> ContendedItems;

    public static List<string> itemsWithUsedUpSecurityBoosters;

    public static void Init() {
        // Reset on each Init, so this list does not survive a restart.
        itemsWithUsedUpSecurityBoosters = new List<string>();
        // Loads the saved inventory first; for unregistered accounts the Items list is then
        // replaced below.
        LoadInventory();

        // these are default items for unregistered users
        if (AccountType == MSAccountType.Unregistered) {
            // Builds a new list of 20 items: 4 for each of the four avatar types and 4 boosters.
            // Items get a level of 1 to 5 and boosters 1 to 4, since Random.Range with ints
            // excludes its upper bound. None of this is written to the file until SaveInventory.
            Items = new List<MSItem>();

            for (int i = 0; i < 4; i++) {
                MSItem item = LootGenerator.CreateItem(UnityEngine.Random.Range(1, 6), MSAvatar.AllRounder, EquipmentType.None, LootQuality.None);
                Items.Add(item);
            }

            for (int i = 0; i < 4; i++) {
                MSItem item = LootGenerator.CreateItem(UnityEngine.Random.Range(1, 6), MSAvatar.Small, EquipmentType.None, LootQuality.None);
                Items.Add(item);
            }

            for (int i = 0; i < 4; i++) {
                MSItem item = LootGenerator.CreateItem(UnityEngine.Random.Range(1, 6), MSAvatar.Muscular, EquipmentType.None, LootQuality.None);
                Items.Add(item);
            }

            for (int i = 0; i < 4; i++) {
                MSItem item = LootGenerator.CreateItem(UnityEngine.Random.Range(1, 6), MSAvatar.Tanker, EquipmentType.None, LootQuality.None);
                Items.Add(item);
            }

            for (int i = 0; i < 4; i++) {
                MSItem item = LootGenerator.CreateBooster(UnityEngine.Random.Range(1, 5), LootQuality.None);
                Items.Add(item);
            }
        }

        // Applies the saved volumes, which default to 1, to the SFX and Music categories.
        AudioController.SetCategoryVolume("SFX", SoundVolume);
        AudioController.SetCategoryVolume("Music", MusicVolume);
    }

    /// <summary>
    /// Returns the cached list itself, not a copy; any other avatar value gives null.
    /// </summary>
    public static List<MSItem> GetGearForAvatar(MSAvatar avatar) {
        switch(avatar) {
            case MSAvatar.AllRounder: return NykeGear;
            case MSAvatar.Small: return PiperGear;
            case MSAvatar.Muscular: return WreckGear;
            case MSAvatar.Tanker: return ObelGear;
        }

        return null;
    }

    /// <summary>
    /// Moves through MSAvatar by delta and wraps at the ends. It assumes the enum values run from 0
    /// to the name count minus 1. With 4 names, index 3 plus 1 gives 4, which wraps to 0. Any
    /// negative result goes to the last index rather than being taken modulo the count, so 0 minus
    /// 5 also gives 3.
    /// </summary>
    public static void ShiftAvatarIndex(int delta) {
        int index = (int)CurrentAvatar;
        int max = Enum.GetNames(typeof(MSAvatar)).Length;

        index = index + delta;

        if(index >= max) {
            index = 0;
        } else if(index < 0) {
            index = max - 1;
        }

        CurrentAvatar = (MSAvatar)index;
    }

    /// <summary>
    /// Adds amount to the matching saved balance; a negative amount subtracts, and other currency
    /// values are ignored.
    /// </summary>
    public static void AddCurrency(MSCurrency currency, int amount) {
        switch(currency) {
            case MSCurrency.Gems:
                Gems += amount;
                break;

            case MSCurrency.Credits:
                Coins += amount;
                break;
        }
    }

    /// <summary>
    /// Adds to the spent total, then removes the amount with a negative AddCurrency, without
    /// checking the balance: spending 15 gems with 10 leaves -5 and raises GemsSpent by 15.
    /// </summary>
    public static void SpendCurrency(MSCurrency currency, int amount) {
        switch(currency) {
            case MSCurrency.Gems:
                GemsSpent += amount;
                break;

            case MSCurrency.Credits:
                CreditsSpent += amount;
                break;
        }
        AddCurrency(currency, -amount);
    }

    /// <summary>
    /// An item takes priority; currency and amount are only used when the entity has no item.
    /// </summary>
    public static void AddLootEntity(MSLootEntity entity) {
        if(entity.item != null) {
            AddItem(entity.item);
        } else {
            AddCurrency(entity.currency, entity.amount);
        }
    }

    /// <summary>
    /// Skips items whose uid is already in Items. Otherwise it appends to the cached list in place,
    /// because newList refers to the same list. The change is not written to the file here.
    /// </summary>
    public static void AddItem(MSItem item) {
        foreach(var itm in Items) {
            if(itm.uid == item.uid) {
                return;
            }
        }

        var newList = Items;
        newList.Add(item);
        Items = newList;
    }

    /// <summary>
    /// Scans from the end and removes only the last entry with a matching uid; if none matches,
    /// nothing changes.
    /// </summary>
    public static void RemoveItem(MSItem itemToBeRemoved) {
        var newList = Items;

        int i = newList.Count;
        while(i-- > 0) {
            if(newList[i].uid == itemToBeRemoved.uid) {
                newList.RemoveAt(i);
                break;
            }
        }

        Items = newList;
    }

    /// <summary>
    /// Writes each in-memory list to its tagged entry, so it must run after changes that should
    /// persist.
    /// </summary>
    public static void SaveInventory() {
        StoredItems = Items;
        StoredNykeGear = NykeGear;
        StoredPiperGear = PiperGear;
        StoredWreckGear = WreckGear;
        StoredObelGear = ObelGear;
    }

    /// <summary>
    /// Replaces the in-memory lists with fresh copies from the file, dropping unsaved changes.
    /// </summary>
    public static void LoadInventory() {
        Items = StoredItems;
        NykeGear = StoredNykeGear;
        PiperGear = StoredPiperGear;
        WreckGear = StoredWreckGear;
        ObelGear = StoredObelGear;
    }

    public static void InitContendedItems(Newtonsoft.Json.Linq.JObject data) {
        // init a new list
        ContendedItems = new List<ContendedItem>();

        // if the param is null the list stays empty
        if (data == null) return;

        // get items array
        Newtonsoft.Json.Linq.JArray itemsArray = (Newtonsoft.Json.Linq.JArray)data["items"];

        UnityEngine.Debug.Log("Contended items count : " + itemsArray.Count);

        // foreach item create a contended item from its data
        foreach (Newtonsoft.Json.Linq.JToken itemToken in itemsArray) {

            ContendedItem item = new ContendedItem((Newtonsoft.Json.Linq.JObject)itemToken);

            // add item for list
            ContendedItems.Add(item);

            // Stolen items go to AvatarSpawner as they are added, so the list holds only the items
            // before and including this one when the call is made.
            if (item.IsStolen()) {
                AvatarSpawner.HandleContendedItem(item);
            }
        }
    }
}
