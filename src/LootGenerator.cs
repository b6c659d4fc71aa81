/*
 * Builds randomized rewards: credit and gem amounts scaled by a power rating, equipment and
 * booster items, and fixed crate contents keyed by a crate id. The battle and crate routines roll
 * qualities and tiers with UnityEngine.Random, then call CreateItem, CreateBooster or
 * CreateCurrencyAsLoot, and wrap each result in an MSLootEntity. CreateItem rolls a slot, rarity
 * and stat values from stat records read through GameResources, then calls SortStats and RollName
 * in that order. The name depends on the sorted stat order, and RollName also assigns the uid. The
 * remaining static helpers turn stat keys, boost values and qualities into display text and
 * bracketed color tags for MSItem.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LootGenerator
{
    static Dictionary<string, int> tier1;

    static Dictionary<string, int> tier2;

    static Dictionary<string, int> tier3;

    static Dictionary<string, int> tier4;

    static Dictionary<string, int> tier5;

    /// <summary>
    /// Returns a credit amount that grows linearly with the power rating and is rounded down to a
    /// multiple of 50.
    /// </summary>
    public static int RollBattleCredit(int powerRating)
    {
        // Shifting by one keeps a rating of 0 from collapsing to Range(0, 0), so the lowest reward
        // becomes 100 to 150 credits.
        powerRating += 1;
        // The integer Range excludes its maximum, so a rating of 2 becomes 3 and draws 300..599;
        // flooring after dividing by 50 gives 300, 350, up to 550.
        int credits = (int)(Math.Floor((double)(UnityEngine.Random.Range(100 * powerRating, 200 * powerRating)) / 50) * 50);

        return credits;
    }

    /// <summary>
    /// Uses the same credit formula as RollBattleCredit but packages the amount as a Credits
    /// currency entity instead of returning a bare int.
    /// </summary>
    public static MSLootEntity CreateBattleCreditReward(int powerRating)
    {
        powerRating += 1;
        int credits = (int)(Math.Floor((double)(UnityEngine.Random.Range(100 * powerRating, 200 * powerRating)) / 50) * 50);

        MSLootEntity entity = new MSLootEntity();
        entity.currency = MSCurrency.Credits;
        entity.amount = credits;

        return entity;
    }

    /// <summary>
    /// With probability chance, grants a gem count between half the rating and the full rating;
    /// otherwise returns 0. Unlike the other battle helpers, it does not add one to the rating.
    /// </summary>
    public static int RollBattleGems(int powerRating, float chance)
    {
        var roll = UnityEngine.Random.value;

        // Random.value falls in 0..1, so a chance of 0 never grants gems.
        if (roll < chance)
        {
            // give gems
            int gems = Mathf.CeilToInt(UnityEngine.Random.Range(.5f * powerRating, powerRating));
            // The float Range includes both ends and the result is rounded up, so a rating of 4
            // gives 2..4 gems. A rating of 0 gives 0, which this clamp raises to 1.
            if (gems < 1)
            {
                gems = 1;
            }

            return gems;
        }

        return 0;
    }

    /// <summary>
    /// Adds one to the rating before the gem roll, so a rating of 0 draws from 0.5..1 and always
    /// yields 1 gem. A rating of 3 becomes 4 and yields 2..4 gems.
    /// </summary>
    public static MSLootEntity CreateBattleGemReward(int powerRating)
    {
        powerRating += 1;
        int amount = Mathf.CeilToInt(UnityEngine.Random.Range(.5f * powerRating, (float)powerRating));
        if (amount < 1)
        {
            amount = 1;
        }
        MSLootEntity entity = new MSLootEntity()
        {
            currency = MSCurrency.Gems,
            amount = amount
        };

        return entity;
    }

    /// <summary>
    /// Rolls one or two loot entries from odds set by the power rating, then returns the first
    /// entry generated.
    /// </summary>
    public static MSLootEntity CreateBattleLoot(int powerRating)
    {
        List<MSLootEntity> loots = new List<MSLootEntity>();
        // The integer Range excludes its maximum, so count is 1 or 2.
        var count = UnityEngine.Random.Range(1, 3);
        float roll;

        powerRating += 1;
        // After the shift, raw ratings 0-3, 4-8, 9-13 and 14 or more select the four bands below.
        if (powerRating < 5)
        {
            // Lowest band: 5% rare, 25% uncommon, 65% common, all tier 1 (Range(1, 1) returns 1),
            // and the remaining 5% a tier-1 booster.
            for (; count > 0; count--)
            {
                roll = UnityEngine.Random.value;
                if (roll < .05f)
                {
                    // rare
                    loots.Add(
                        LootGenerator.CreateItemAsLoot(
                            tier: UnityEngine.Random.Range(1, 1),
                            quality: LootQuality.Rare
                            )
                    );
                }
                else if (roll < .3f)
                {
                    // uncommon
                    loots.Add(
                        LootGenerator.CreateItemAsLoot(
                            tier: UnityEngine.Random.Range(1, 1),
                            quality: LootQuality.Uncommon
                            )
                        );
                }
                else if (roll < .95f)
                {
                    // common
                    loots.Add(
                        LootGenerator.CreateItemAsLoot(
                            tier: UnityEngine.Random.Range(1, 1),
                            quality: LootQuality.Common
                            )
                        );
                }
                else
                {
                    loots.Add(LootGenerator.CreateBoosterAsLoot(1));
                }
            }
        }
        else if (powerRating < 10)
        {
            // Second band: 5% legendary, 10% rare, 25% uncommon, 40% common on tier 1 or 2, and
            // 20% a tier 1-2 booster.
            for (; count > 0; count--)
            {
                roll = UnityEngine.Random.value;
                if (roll < .05f)
                {
                    // legendary
                    loots.Add(
                        LootGenerator.CreateItemAsLoot(
                            tier: UnityEngine.Random.Range(1, 3),
                            quality: LootQuality.Legendary
                            )
                    );
                }
                else if (roll < .15f)
                {
                    // rare
                    loots.Add(
                        LootGenerator.CreateItemAsLoot(
                            tier: UnityEngine.Random.Range(1, 3),
                            quality: LootQuality.Rare
                            )
                        );
                }
                else if (roll < .4f)
                {
                    // uncommon
                    loots.Add(
                        LootGenerator.CreateItemAsLoot(
                            tier: UnityEngine.Random.Range(1, 3),
                            quality: LootQuality.Uncommon
                            )
                        );
                }
                else if (roll < .8f)
                {
                    // common
                    loots.Add(
                        LootGenerator.CreateItemAsLoot(
                            tier: UnityEngine.Random.Range(1, 3),
                            quality: LootQuality.Common
                            )
                        );
                }
                else
                {
                    loots.Add(LootGenerator.CreateBoosterAsLoot(UnityEngine.Random.Range(1, 3)));
                }
            }
        }
        else if (powerRating < 15)
        {
            // Same odds as the previous band, but items are tier 2 or 3.
            for (; count > 0; count--)
            {
                roll = UnityEngine.Random.value;
                if (roll < .05f)
                {
                    // legendary
                    loots.Add(
                        LootGenerator.CreateItemAsLoot(
                            tier: UnityEngine.Random.Range(2, 4),
                            quality: LootQuality.Legendary
                            )
                    );
                }
                else if (roll < .15f)
                {
                    // rare
                    loots.Add(
                        LootGenerator.CreateItemAsLoot(
                            tier: UnityEngine.Random.Range(2, 4),
                            quality: LootQuality.Rare
                            )
                        );
                }
                else if (roll < .4f)
                {
                    // uncommon
                    loots.Add(
                        LootGenerator.CreateItemAsLoot(
                            tier: UnityEngine.Random.Range(2, 4),
                            quality: LootQuality.Uncommon
                            )
                        );
                }
                else if (roll < .8f)
                {
                    // common
                    loots.Add(
                        LootGenerator.CreateItemAsLoot(
                            tier: UnityEngine.Random.Range(2, 4),
                            quality: LootQuality.Common
                            )
                        );
                }
                else
                {
                    loots.Add(LootGenerator.CreateBoosterAsLoot(UnityEngine.Random.Range(1, 3)));
                }
            }
        }
        else
        {
            // Top band: 5% legendary, 65% rare on tiers 2-4, and 30% a tier 1-2 booster; no common
            // or uncommon items drop here.
            for (; count > 0; count--)
            {
                roll = UnityEngine.Random.value;
                if (roll < .05f)
                {
                    // legendary
                    loots.Add(
                        LootGenerator.CreateItemAsLoot(
                            tier: UnityEngine.Random.Range(2, 5),
                            quality: LootQuality.Legendary
                            )
                    );
                }
                else if (roll < .7f)
                {
                    // rare
                    loots.Add(
                        LootGenerator.CreateItemAsLoot(
                            tier: UnityEngine.Random.Range(2, 5),
                            quality: LootQuality.Rare
                            )
                        );
                }
                else
                {
                    loots.Add(LootGenerator.CreateBoosterAsLoot(UnityEngine.Random.Range(1, 3)));
                }
            }
        }

        // Every loop pass adds exactly one entry and count is at least 1, so the list is never
        // empty at this point.
        return loots[0];
    }

    /// <summary>
    /// Returns the full contents of a crate by id. An id that matches no case returns an empty
    /// list. Each case adds fixed or rolled items first, then optional currency.
    /// </summary>
    public static List<MSLootEntity> CreateCrateLoot(string crateId)
    {
        List<MSLootEntity> loot = new List<MSLootEntity>();
        float roll;

        switch (crateId)
        {
            // Items here use CreateItem's default tier 1.
            case "normal1":
                // no legendary or rare in t1
                // 2 items: 70% chance for 1 uncommon, the rest are commons
                var count = 2;
                // One roll decides whether the first of the two items is uncommon; the loop fills
                // any remaining slots with commons.
                roll = UnityEngine.Random.value;
                if (roll < .7f)
                {
                    // give an uncommon
                    loot.Add(CreateItemAsLoot(quality: LootQuality.Uncommon));
                    count -= 1;
                }

                // for every other roll, pick common
                for (; count > 0; count--)
                {
                    loot.Add(CreateItemAsLoot(quality: LootQuality.Common));
                }
                break;
            case "normal2":
                // count is declared in the normal1 section but its scope is the whole switch
                // block, so each case assigns it before use.
                count = 2;

                // roll again
                for (; count > 0; count--)
                {
                    roll = UnityEngine.Random.value;

                    // Per roll: 20% rare, 30% uncommon, 30% common on tier 1 or 2, and 20% a
                    // tier-1 booster.
                    if (roll < .2f)
                    {
                        // rare
                        loot.Add(CreateItemAsLoot(UnityEngine.Random.Range(1, 3), quality: LootQuality.Rare));
                    }
                    else if (roll < .5f)
                    {
                        // uncommon
                        loot.Add(CreateItemAsLoot(UnityEngine.Random.Range(1, 3), quality: LootQuality.Uncommon));
                    }
                    else if (roll < .8f)
                    {
                        // common
                        loot.Add(CreateItemAsLoot(UnityEngine.Random.Range(1, 3), quality: LootQuality.Common));
                    }
                    else
                    {
                        // booster
                        loot.Add(CreateBoosterAsLoot(1));
                    }
                }

                roll = UnityEngine.Random.value;
                if (roll < .5f)
                {
                    // Range(1000, 5000) gives 1000..4999, which rounds down to 1000..4950 in steps
                    // of 50; for example, 3271 becomes 3250.
                    int credits = (int)(Math.Floor((double)(UnityEngine.Random.Range(1000, 5000)) / 50) * 50);
                    loot.Add(CreateCurrencyAsLoot(MSCurrency.Credits, credits));
                }
                break;
            // Three rolls on tiers 2-3, then independent 50% chances each for credits and gems.
            case "normal3":
                // only tier 2-3 can be legendary
                count = 3;

                // roll again
                for (; count > 0; count--)
                {
                    roll = UnityEngine.Random.value;

                    // Per roll: 5% legendary, 25% rare, 40% uncommon, 20% common, and 10% a tier
                    // 1-2 booster.
                    if (roll < .05f)
                    {
                        // legendary item
                        loot.Add(CreateItemAsLoot(UnityEngine.Random.Range(2, 4), quality: LootQuality.Legendary));
                    }
                    else if (roll < .3f)
                    {
                        // rare
                        loot.Add(CreateItemAsLoot(UnityEngine.Random.Range(2, 4), quality: LootQuality.Rare));
                    }
                    else if (roll < .7f)
                    {
                        // uncommon
                        loot.Add(CreateItemAsLoot(UnityEngine.Random.Range(2, 4), quality: LootQuality.Uncommon));
                    }
                    else if (roll < .9f)
                    {
                        // common
                        loot.Add(CreateItemAsLoot(UnityEngine.Random.Range(2, 4), quality: LootQuality.Common));
                    }
                    else
                    {
                        // booster
                        loot.Add(CreateBoosterAsLoot(UnityEngine.Random.Range(1, 3)));
                    }
                }

                roll = UnityEngine.Random.value;
                if (roll < .5f)
                {
                    // Yields 10000..19950 credits in steps of 50.
                    int credits = (int)(Math.Floor((double)(UnityEngine.Random.Range(10000, 20000)) / 50) * 50);
                    loot.Add(CreateCurrencyAsLoot(MSCurrency.Credits, credits));
                }
                roll = UnityEngine.Random.value;
                if (roll < .5f)
                {
                    // Range(15, 50) gives 15..49, and dividing by 5.0, flooring and multiplying by
                    // 5 rounds down to a multiple of 5. For example, 37 gives 7.4, then 7, then
                    // 35, so the result is 15..45.
                    int gems = (int)(Math.Floor((double)(UnityEngine.Random.Range(15, 50) / 5.0f))) * 5;
                    loot.Add(CreateCurrencyAsLoot(MSCurrency.Gems, gems));
                }
                break;
            // One guaranteed tier 2-3 legendary, two more rolls, then 50% chances for credits and
            // gems.
            case "premium1":
                count = 3;

                loot.Add(CreateItemAsLoot(UnityEngine.Random.Range(2, 4), quality: LootQuality.Legendary));
                count -= 1;

                // roll again
                for (; count > 0; count--)
                {
                    roll = UnityEngine.Random.value;

                    // Per roll: 20% legendary, 30% rare, 25% uncommon on tiers 2-3, and 25% a tier
                    // 1-2 booster; no commons.
                    if (roll < .2f)
                    {
                        // legendary item
                        loot.Add(CreateItemAsLoot(UnityEngine.Random.Range(2, 4), quality: LootQuality.Legendary));
                    }
                    else if (roll < .5f)
                    {
                        // rare
                        loot.Add(CreateItemAsLoot(UnityEngine.Random.Range(2, 4), quality: LootQuality.Rare));
                    }
                    else if (roll < .75f)
                    {
                        // uncommon
                        loot.Add(CreateItemAsLoot(UnityEngine.Random.Range(2, 4), quality: LootQuality.Uncommon));
                    }
                    else
                    {
                        // booster
                        loot.Add(CreateBoosterAsLoot(UnityEngine.Random.Range(1, 3)));
                    }
                }

                roll = UnityEngine.Random.value;
                if (roll < .5f)
                {
                    int credits = (int)(Math.Floor((double)(UnityEngine.Random.Range(5000, 10000)) / 50) * 50);
                    loot.Add(CreateCurrencyAsLoot(MSCurrency.Credits, credits));
                }
                roll = UnityEngine.Random.value;
                if (roll < .5f)
                {
                    // Range(10, 30) gives 10..29, which rounds down to 10..25 in steps of 5.
                    int gems = (int)(Math.Floor((double)(UnityEngine.Random.Range(10, 30) / 5.0f))) * 5;
                    loot.Add(CreateCurrencyAsLoot(MSCurrency.Gems, gems));
                }
                break;
            // One guaranteed tier 2-3 legendary, then three rolls that can reach tiers 4-5, which
            // CreateItem names Shadow and Premium.
            case "premium2":
                count = 4;

                loot.Add(CreateItemAsLoot(UnityEngine.Random.Range(2, 4), quality: LootQuality.Legendary));
                count -= 1;

                // roll again
                for (; count > 0; count--)
                {
                    roll = UnityEngine.Random.value;

                    // Per roll: 25% legendary or 35% rare on tier 4 or 5, 15% a tier-3 uncommon,
                    // and 25% a tier 2-3 booster.
                    if (roll < .25f)
                    {
                        // legendary item
                        loot.Add(CreateItemAsLoot(UnityEngine.Random.Range(4, 6), quality: LootQuality.Legendary));
                    }
                    else if (roll < .6f)
                    {
                        // rare
                        loot.Add(CreateItemAsLoot(UnityEngine.Random.Range(4, 6), quality: LootQuality.Rare));
                    }
                    else if (roll < .75f)
                    {
                        // uncommon
                        loot.Add(CreateItemAsLoot(3, quality: LootQuality.Uncommon));
                    }
                    else
                    {
                        // booster
                        loot.Add(CreateBoosterAsLoot(UnityEngine.Random.Range(2, 4)));
                    }
                }

                roll = UnityEngine.Random.value;
                if (roll < .5f)
                {
                    int credits = (int)(Math.Floor((double)(UnityEngine.Random.Range(10000, 20000)) / 50)) * 50;
                    loot.Add(CreateCurrencyAsLoot(MSCurrency.Credits, credits));
                }
                roll = UnityEngine.Random.value;
                if (roll < .5f)
                {
                    // Yields 10..45 gems in steps of 5.
                    int gems = (int)(Math.Floor((double)(UnityEngine.Random.Range(10, 50) / 5.0f))) * 5;
                    loot.Add(CreateCurrencyAsLoot(MSCurrency.Gems, gems));
                }
                break;
            // Contains only boosters: one guaranteed tier-4 booster plus three rolled ones.
            // Credits are always added here, unlike the other crates.
            case "premium3":
                count = 4;

                loot.Add(CreateBoosterAsLoot(4));
                count -= 1;

                // roll again
                for (; count > 0; count--)
                {
                    roll = UnityEngine.Random.value;

                    // Per roll: 10% tier 4, 60% tier 3, 30% tier 2. CreateBooster sets rarity from
                    // tier, so these map to legendary, rare and uncommon.
                    if (roll < .1f)
                    {
                        // t4
                        loot.Add(CreateBoosterAsLoot(4));
                    }
                    else if (roll < .7f)
                    {
                        // t3
                        loot.Add(CreateBoosterAsLoot(3));
                    }
                    else
                    {
                        // t2
                        loot.Add(CreateBoosterAsLoot(2));
                    }
                }

                // Always adds 6000..11950 credits, rounded down to a multiple of 50.
                int cred = (int)(Math.Floor((double)(UnityEngine.Random.Range(6000, 12000)) / 50)) * 50;
                loot.Add(CreateCurrencyAsLoot(MSCurrency.Credits, cred));

                roll = UnityEngine.Random.value;
                if (roll < .5f)
                {
                    // Gems here are 7..21 and are not rounded to a multiple of 5.
                    int gems = UnityEngine.Random.Range(7, 22);
                    loot.Add(CreateCurrencyAsLoot(MSCurrency.Gems, gems));
                }
                break;
        }
        return loot;
    }

    /// <summary>
    /// Wraps CreateItem in an entity whose item field is set; currency and amount keep their
    /// defaults.
    /// </summary>
    public static MSLootEntity CreateItemAsLoot(int tier = 1, MSAvatar? forAvatar = null, EquipmentType type = EquipmentType.None, LootQuality quality = LootQuality.None)
    {
        return new MSLootEntity()
        {
            item = CreateItem(tier, forAvatar, type, quality)
        };
    }

    /// <summary>
    /// Builds one equipment item. Any argument left at its default is rolled: the avatar, the slot,
    /// and the rarity when quality is None. The rarity and tier decide how many distinct stats are
    /// drawn from the slot's list. Each stat value is read from the record keyed by stat name plus
    /// tier, for example "atk2". Stats are then put in fixed order before the name and uid are
    /// assigned.
    /// </summary>
    public static MSItem CreateItem(int tier = 1, MSAvatar? forAvatar = null, EquipmentType type = EquipmentType.None, LootQuality quality = LootQuality.None)
    {
        MSItem newItem = new MSItem();
        newItem.tier = tier;

        if (forAvatar.HasValue)
        {
            newItem.forAvatar = forAvatar.Value;
        }
        else
        {
            // With no avatar given, one is picked through ListExtensions.RandomEnumValue.
            newItem.forAvatar = ListExtensions.RandomEnumValue<MSAvatar>();
        }

        string[] statOptions;

        // determine wild-card item drops
        var roll = UnityEngine.Random.value;
        // A None type is replaced by one of the four slots with equal 25% odds.
        if (type == EquipmentType.None)
        {
            roll = UnityEngine.Random.value;
            if (roll > .75f)
            {
                type = EquipmentType.Helmet;
            }
            else if (roll > .5f)
            {
                type = EquipmentType.Gauntlet;
            }
            else if (roll > .25f)
            {
                type = EquipmentType.Belt;
            }
            else
            {
                type = EquipmentType.Backpack;
            }
        }

        // Any type other than Helmet, Gauntlet or Belt, including Booster, falls through to the
        // backpack branch.
        if (type == EquipmentType.Helmet)
        {
            newItem.equipmentId = "Helmet";
            newItem.equipType = EquipmentType.Helmet;

            // helmets = no cdmg
            statOptions = new string[] { "atk", "cc", "hp", "def", "hpregen" };
        }
        else if (type == EquipmentType.Gauntlet)
        {
            newItem.equipmentId = "Gauntlet";
            newItem.equipType = EquipmentType.Gauntlet;

            // gauntlets = no hp
            statOptions = new string[] { "atk", "cc", "cdmg", "def", "hpregen" };
        }
        else if (type == EquipmentType.Belt)
        {
            newItem.equipmentId = "Belt";
            newItem.equipType = EquipmentType.Belt;

            statOptions = new string[] { "atk", "cc", "cdmg", "hp", "def", "hpregen" };
        }
        else
        {
            newItem.equipmentId = "Backpack";
            newItem.equipType = EquipmentType.Backpack;

            // backpacks = no cc
            statOptions = new string[] { "atk", "cdmg", "hp", "def", "hpregen" };
        }

        // Builds the equipment id used to look up icons, for example Helmet plus tier 2 gives
        // "Helmet2", and tier 4 gives "HelmetShadow".
        if (tier == 4)
        {
            newItem.equipmentId += "Shadow";
        }
        else if (tier == 5)
        {
            newItem.equipmentId += "Premium";
        }
        else
        {
            newItem.equipmentId += tier;
        }

        // exceptions
        if (quality == LootQuality.None)
        {
            // Rarity is rolled only when no quality was passed. Tier 5 is always legendary and
            // tier 4 is 4% legendary, otherwise rare.
            if (tier == 5)
            {
                newItem.rarity = LootQuality.Legendary;
            }
            else
            {
                if (tier == 4)
                {
                    roll = UnityEngine.Random.value;
                    if (roll < .04f)
                    {
                        newItem.rarity = LootQuality.Legendary;
                    }
                    else
                    {
                        newItem.rarity = LootQuality.Rare;
                    }
                }
                else
                {
                    // Tiers 1-3 roll 2% legendary, 8% rare, 72.5% uncommon and 17.5% common.
                    roll = UnityEngine.Random.value;
                    if (roll < .02f)
                    {
                        newItem.rarity = LootQuality.Legendary;
                    }
                    else if (roll < .1f)
                    {
                        // rare
                        newItem.rarity = LootQuality.Rare;
                    }
                    else if (roll < .825f)
                    {
                        // uncommon
                        newItem.rarity = LootQuality.Uncommon;
                    }
                    else
                    {
                        // common
                        newItem.rarity = LootQuality.Common;
                    }
                }
            }
        }
        else
        {
            newItem.rarity = quality;
        }

        // Stat count depends on rarity and tier. Tier 1 gets one fewer stat than higher tiers for
        // rare, uncommon and common. Legendary gets 4 stats below tier 4 and 5 at tier 4 or 5. Any
        // other rarity value keeps this default of 1.
        int stat_count = 1;
        switch (newItem.rarity)
        {
            case LootQuality.Legendary:
                if (tier < 4)
                {
                    stat_count = 4;
                }
                else
                {
                    // shadow/premium
                    stat_count = 5;
                }
                break;
            case LootQuality.Rare:
                if (tier == 1)
                {
                    stat_count = 3;
                }
                else
                {
                    stat_count = 4;
                }
                break;
            case LootQuality.Uncommon:
                if (tier == 1)
                {
                    stat_count = 2;
                }
                else
                {
                    stat_count = 3;
                }
                break;
            case LootQuality.Common:
                if (tier == 1)
                {
                    stat_count = 1;
                }
                else
                {
                    stat_count = 2;
                }
                break;
        }

        // Shuffling and taking the first stat_count entries yields distinct stats. The largest
        // count, 5, never exceeds the smallest option list, which also has 5 entries.
        statOptions.Shuffle();

        for (int i = 0; i < stat_count; i++)
        {
            var stat = statOptions[i];
            string statName = stat + tier;

            // The record must provide minRoll and maxRoll for this stat and tier combination.
            var obj = GameResources.GetItemStat(statName);
            int minRoll = (int)obj["minRoll"];
            int maxRoll = (int)obj["maxRoll"];

            float rolled;

            // These stats use a float roll across the inclusive min..max range, snapped to the
            // nearest 0.5. For example, 3.3 doubles to 6.6, rounds to 7 and halves to 3.5.
            if (stat == "cc" || stat == "cdmg" || stat == "def")
            {
                rolled = UnityEngine.Random.Range((float)minRoll, (float)maxRoll);
                rolled = (float)Math.Round(rolled * 2, MidpointRounding.AwayFromZero) / 2;
            }
            else
            {
                // The integer Range excludes its maximum, so adding 1 makes maxRoll reachable.
                rolled = UnityEngine.Random.Range(minRoll, maxRoll + 1);
            }

            var statKeyValuePair = new KeyValuePair<string, float>(stat, rolled);
            newItem.stats.Add(statKeyValuePair);
        }
        // RollName reads stats[0] and stats[1] for its prefix and suffix, so sorting must come
        // first.
        SortStats(ref newItem);
        RollName(ref newItem);
        return newItem;
    }

    public static MSLootEntity CreateBoosterAsLoot(int tier = 1, LootQuality quality = LootQuality.None)
    {
        return new MSLootEntity()
        {
            item = CreateBooster(tier, quality)
        };
    }

    /// <summary>
    /// Builds a booster item carrying one boost picked at random from six kinds. When no quality is
    /// given, its rarity follows tier: 1 common, 2 uncommon, 3 rare, 4 legendary.
    /// </summary>
    public static MSItem CreateBooster(int tier = 1, LootQuality quality = LootQuality.None)
    {
        MSItem newItem = new MSItem();
        newItem.equipType = EquipmentType.Booster;

        if (quality == LootQuality.None)
        {
            // A tier above 4 is clamped only on this path, and the clamped tier is also used for
            // the stat lookup below.
            if (tier > 4)
            {
                tier = 4;
            }

            if (tier == 4)
            {
                newItem.rarity = LootQuality.Legendary;
            }
            else if (tier == 3)
            {
                newItem.rarity = LootQuality.Rare;
            }
            else if (tier == 2)
            {
                newItem.rarity = LootQuality.Uncommon;
            }
            else if (tier == 1)
            {
                newItem.rarity = LootQuality.Common;
            }
        }
        newItem.tier = tier;

        string[] stats = new string[] {
            "security", "guardian", "flurry", "bash", "battery", "clarity" };
        // After shuffling, the first entry is the randomly chosen boost kind.
        stats.Shuffle();

        string stat = stats[0];
        string statName = stat + tier;

        var obj = GameResources.GetItemStat(statName);
        float minRoll = (float)obj["minRoll"];
        float maxRoll = (float)obj["maxRoll"];

        float rolled;
        // The float Range includes both ends. The result is rounded to one decimal, so 2.46
        // becomes 2.5.
        rolled = UnityEngine.Random.Range(minRoll, maxRoll);
        rolled = (float)(Math.Round(rolled, 1));

        var statKeyValuePair = new KeyValuePair<string, float>(stat, rolled);
        newItem.boosts.Add(statKeyValuePair);

        // The id becomes, for example, "Booster_flurry"; MSItem.GetIcon looks boosters up by this
        // id alone.
        newItem.equipmentId = "Booster_" + stat;
        ApplyBoosterName(ref newItem);

        return newItem;
    }

    /// <summary>
    /// Builds a currency-only entity; its item field stays unset.
    /// </summary>
    public static MSLootEntity CreateCurrencyAsLoot(MSCurrency currency, int amount)
    {
        return new MSLootEntity()
        {
            currency = currency,
            amount = amount
        };
    }

    /// <summary>
    /// Rebuilds the stat list in the fixed display order atk, cc, cdmg, hp, def, hpregen, with one
    /// pass per key.
    /// </summary>
    static void SortStats(ref MSItem item)
    {
        List<KeyValuePair<string, float>> sortedStats = new List<KeyValuePair<string, float>>();

        foreach (KeyValuePair<string, float> stat in item.stats)
        {
            if (stat.Key == "atk")
            {
                sortedStats.Add(stat);
            }
        }

        foreach (KeyValuePair<string, float> stat in item.stats)
        {
            if (stat.Key == "cc")
            {
                sortedStats.Add(stat);
            }
        }

        foreach (KeyValuePair<string, float> stat in item.stats)
        {
            if (stat.Key == "cdmg")
            {
                sortedStats.Add(stat);
            }
        }

        foreach (KeyValuePair<string, float> stat in item.stats)
        {
            if (stat.Key == "hp")
            {
                sortedStats.Add(stat);
            }
        }

        foreach (KeyValuePair<string, float> stat in item.stats)
        {
            if (stat.Key == "def")
            {
                sortedStats.Add(stat);
            }
        }

        foreach (KeyValuePair<string, float> stat in item.stats)
        {
            if (stat.Key == "hpregen")
            {
                sortedStats.Add(stat);
            }
        }

        // Any entry whose key is not one of the six is left out of the new list.
        item.stats = sortedStats;
    }

    /// <summary>
    /// Sets the item's display name and a fresh uid. Rare and legendary items get a random prefix
    /// plus a suffix chosen from the list named after the equipment type. Lower rarities are named
    /// from their first stat's prefix, the slot, and the second stat's suffix when one exists.
    /// </summary>
    static void RollName(ref MSItem item)
    {
        if (item.rarity == LootQuality.Rare || item.rarity == LootQuality.Legendary)
        {
            var prefixes = (JArray)GameResources.ItemNames["prefix"];
            // The integer Range excludes Count, so the index is always valid for a non-empty
            // array.
            var rolledPrefix = (string)prefixes[UnityEngine.Random.Range(0, prefixes.Count)];
            var suffixes = (JArray)GameResources.ItemNames[item.equipType.ToString()];
            var rolledSuffix = (string)suffixes[UnityEngine.Random.Range(0, suffixes.Count)];

            item.name = string.Format("{0} {1}", rolledPrefix, rolledSuffix);
        }
        else
        {
            int stats_count = item.stats.Count;
            if (stats_count == 1)
            {
                // One stat gives a name such as "<prefix> Helmet"; two or more add " of <suffix>"
                // from the second sorted stat.
                item.name = string.Format("{0} {1}", GetPrefixFor(item.stats[0].Key + item.tier), item.equipType.ToString());
            }
            else
            {
                item.name = string.Format("{0} {1} of {2}", GetPrefixFor(item.stats[0].Key + item.tier), item.equipType.ToString(), GetSuffixFor(item.stats[1].Key + item.tier));
            }
        }
        // The "N" format writes the GUID as 32 hex digits with no hyphens.
        item.uid = System.Guid.NewGuid().ToString("N");
    }

    /// <summary>
    /// A booster's name is the prefix from its first boost's record for that tier, and it gets a
    /// fresh uid.
    /// </summary>
    static void ApplyBoosterName(ref MSItem item)
    {
        item.name = string.Format("{0}", GetPrefixFor(item.boosts[0].Key + item.tier));
        item.uid = System.Guid.NewGuid().ToString("N");
    }

    /// <summary>
    /// Both lookups use the stat-plus-tier key, so each stat record must carry prefix and suffix
    /// text.
    /// </summary>
    static string GetPrefixFor(string stat)
    {
        var obj = GameResources.GetItemStat(stat);
        
        return (string)obj["prefix"];
    }

    static string GetSuffixFor(string stat)
    {
        var obj = GameResources.GetItemStat(stat);
        
        return (string)obj["suffix"];
    }

    /// <summary>
    /// Returns the label appended after a stat value. Percentage stats start with "%" and the rest
    /// with a space. Any unmatched key, not just hp, gets " Life".
    /// </summary>
    public static string GetStatName(string stat)
    {
        switch (stat)
        {
            case "atk":
                return " Attack";
            case "def":
                return "% Defense";
            case "cc":
                return "% Crit Chance";
            case "cdmg":
                return "% Crit Damage";
            case "hpregen":
                return " Life Regen";
            default: // hp
                return " Life";
        }
    }

    /// <summary>
    /// Returns tooltip text for a boost using bracketed hex color tags closed by [-]; an unknown
    /// kind returns an empty string.
    /// </summary>
    public static string GetBoostLongText(string stat, float f)
    {
        switch (stat)
        {
            case "security":
                // Only an exact value of 1 gets the singular "battle".
                if (f == 1)
                {
                    return string.Format("[00FFFF]Protects an item from being stolen. Deactivates after [FFFFFF]{0}[-] battle.", f);
                }
                else
                {
                    return string.Format("[00FFFF]Protects an item from being stolen. Deactivates after [FFFFFF]{0}[-] more battles.", f);
                }
            case "guardian":
                return string.Format("[00FFFF]Fortifies a helmet or belt, reducing stamina cost of [FFFFFF]Defend[-] by [FFFFFF]{0}[-].", f);
            case "flurry":
                return string.Format("[00FFFF]Lightens a gauntlet, reducing stamina cost of [FFFFFF]Fast Attack[-] by [FFFFFF]{0}[-].", f);
            case "bash":
                return string.Format("[00FFFF]Augments a gauntlet, allowing [FFFFFF]Strong Attack[-] to sap [FFFFFF]{0}[-] stamina from the target.", f);
            case "battery":
                return string.Format("[00FFFF]Contains a power reserve that increases [FFFFFF]stamina[-] by [FFFFFF]{0}[-].", f);
            case "clarity":
                return string.Format("[00FFFF]Mental stims increases stamina restored during [FFFFFF]Recover[-] by [FFFFFF]{0}[-].", f);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Short one-line form of the boost text in the same tag format, with the same singular rule
    /// for security.
    /// </summary>
    public static string GetBoostText(string stat, float f)
    {
        switch (stat)
        {
            case "security":
                if (f == 1)
                {
                    return string.Format("[00FFFF]Cannot be stolen for [FFFFFF]{0}[-] more battle", f);
                }
                else
                {
                    return string.Format("[00FFFF]Cannot be stolen for [FFFFFF]{0}[-] more battles", f);
                }
            case "guardian":
                return string.Format("[00FFFF][FFFFFF]Defend[-] cost reduced by [FFFFFF]{0}[-]", f);
            case "flurry":
                return string.Format("[00FFFF][FFFFFF]Fast Attack[-] cost reduced by [FFFFFF]{0}[-]", f);
            case "bash":
                return string.Format("[00FFFF][FFFFFF]Strong Attack[-] saps [FFFFFF]{0}[-] stamina", f);
            case "battery":
                return string.Format("[00FFFF]Max [FFFFFF]Stamina[-] increased by [FFFFFF]{0}[-]", f);
            case "clarity":
                return string.Format("[00FFFF][FFFFFF]Recover[-] restores [FFFFFF]{0}[-] more stamina", f);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns the opening color tag for a quality. The default case covers Common and also None.
    /// </summary>
    public static string GetHexColorForQuality(LootQuality quality)
    {
        switch (quality)
        {
            case LootQuality.Legendary: // Color 9043FF
                {
                    return "[9043FF]";
                }
            case LootQuality.Rare: // Color E9FB48
                {
                    return "[E9FB48]";
                }
            case LootQuality.Uncommon: // Color 00BFFF
                {
                    return "[00BFFF]";
                }
            default:
                { // Common // Color CCCCCC
                    return "[CCCCCC]";
                }
        }
    }

    /// <summary>
    /// Maps the literal tokens "[gems]" and "[credits]" to color tags; anything else returns an
    /// empty string.
    /// </summary>
    public static string GetCurrencyColor(string currency)
    {
        switch (currency)
        {
            case "[gems]":
                return "[FF5656]";
            case "[credits]":
                return "[F9BF20]";
            default:
                return string.Empty;
        }
    }
}
