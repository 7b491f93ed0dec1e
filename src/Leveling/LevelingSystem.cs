/*
 * Tracks stat points chosen at a bench, prices them in rosaries or relic levels, and then applies
 * them to the shared PlayerStatus or drops them. IncreaseStat adds one point to a pending counter
 * and clamps it through CheckStatLevels. It then books the point against available relic levels or
 * against rosaries. ApplyLevel moves all pending values into the stored stats and takes the geo,
 * while ResetPendingLevelUp discards them. Respec refunds spent rosaries, zeroes the stats and
 * reopens relic levels for reuse. The static helpers reach the component through Instance, which
 * Awake sets.
 */
using System;
using System.Linq;
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    public class LevelingSystem : MonoBehaviour
    {
        // ================= Leveling codes =================

        public const int MaxStatLevel = 99;

        /// <summary>
        /// Extra points added to a stat when it is tested against milestone thresholds. ApplyLevel
        /// and ResetMilestoneFlags recompute it from Resilience, and the stat classes read it.
        /// </summary>
        public static int MilestoneBonus = 0;

        /// <summary>
        /// Pending points per stat, queued during this bench visit. ApplyLevel adds them to the
        /// stored stats and zeroes them, and Respec and ResetPendingLevelUp also zero them.
        /// </summary>
        public int StrengthIncrease = 0;
        public int DexterityIncrease = 0;
        public int IntelligenceIncrease = 0;
        public int ArtificeIncrease = 0;
        public int ResilienceIncrease = 0;
        public int WisdomIncrease = 0;
        public int LuckIncrease = 0;
        
        /// <summary>
        /// Starts at 0 and becomes -1 when RelicsDeposited cannot find its relic types.
        /// IncreaseStat and Respec stop when they see a negative value.
        /// </summary>
        private int _cachedRelicsDeposited = 0; // The last converted value from 'RelicsDeposited'

        public int CachedRelicsObtained => _cachedRelicsDeposited;

        // Singleton instance
        private static LevelingSystem _instance;
        public static LevelingSystem Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        /// <summary>
        /// Highlights a milestone if requirement is met
        /// </summary>
        /// <param name="statName">Lowercase name of stat in parameter</param>
        /// <param name="m">Milestone number, between 1-3</param>
        /// <returns></returns>
        public static bool HighLightStatMilestone(string statName, int m)
        {
            // Remove highlight if the stat is 0
            // Current stat + increase + milestone bonus >= milestone requirement
            switch (statName.ToLower())
            {
                // Each case adds stored stat, pending points and MilestoneBonus, so a milestone
                // lights up as soon as points are queued. The second clause leaves out the bonus,
                // so a stat with no stored or pending points never highlights. Example: Dexterity
                // 3 with 2 pending and bonus 0 gives 5, which meets DexterityMilestone(1) = 5.
                case "strength":
                    return Bonfire.Instance.Status.StrengthStat + Instance.StrengthIncrease + MilestoneBonus >= StrengthStat.StrengthMilestone(m) && !(Bonfire.Instance.Status.StrengthStat + Instance.StrengthIncrease < 1);
                case "dexterity":
                    return Bonfire.Instance.Status.DexterityStat + Instance.DexterityIncrease + MilestoneBonus >= DexterityStat.DexterityMilestone(m) && !(Bonfire.Instance.Status.DexterityStat + Instance.DexterityIncrease < 1);
                case "intelligence":
                    return Bonfire.Instance.Status.IntelligenceStat + Instance.IntelligenceIncrease + MilestoneBonus >= IntelligenceStat.IntelligenceMilestone(m) && !(Bonfire.Instance.Status.IntelligenceStat + Instance.IntelligenceIncrease < 1);
                case "artifice":
                    return Bonfire.Instance.Status.ArtificeStat + Instance.ArtificeIncrease + MilestoneBonus >= ArtificeStat.ArtificeMilestone(m) && !(Bonfire.Instance.Status.ArtificeStat + Instance.ArtificeIncrease < 1);
                case "resilience":
                    return Bonfire.Instance.Status.ResilienceStat + Instance.ResilienceIncrease + MilestoneBonus >= ResilienceStat.ResilienceMilestone(m) && !(Bonfire.Instance.Status.ResilienceStat + Instance.ResilienceIncrease < 1);
                case "wisdom":
                    return Bonfire.Instance.Status.WisdomStat + Instance.WisdomIncrease + MilestoneBonus >= WisdomStat.WisdomMilestone(m) && !(Bonfire.Instance.Status.WisdomStat + Instance.WisdomIncrease < 1);
                case "luck":
                    return Bonfire.Instance.Status.LuckStat + Instance.LuckIncrease + MilestoneBonus >= LuckStat.LuckMilestone(m) && !(Bonfire.Instance.Status.LuckStat + Instance.LuckIncrease < 1);
                // For global milestones, m is passed on as a GlobalMilestone value instead of a
                // 1-3 index.
                case "global":
                    return GlobalStat.CheckGlobalMilestone((GlobalMilestone)m);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks certain conditions on if the player can level up or not
        /// </summary>
        /// <param name="gotFreeLevel">If player has pending free level name</param>
        /// <param name="rosariesToLvlUp">Rosaries to spend for the level</param>
        /// <returns>If the player has enough geo/rosaries to level up</returns>
        public static bool CanLevelUp(bool gotFreeLevel, int rosariesToLvlUp)
        {
            PlayerStatus s = Bonfire.Instance.Status;
            // A free level skips the cost test. Otherwise the next cost plus the rosaries already
            // booked this visit must not exceed current geo. Example: 100 geo, 61 booked and a
            // next cost of 72 gives 133 > 100, so no level up.
            return PlayerData.instance.atBench && (gotFreeLevel || !(rosariesToLvlUp + s.PendingRosaries > PlayerData.instance.geo)); // 'atBench' being true means player is healing at a bonfire
        }

        public static int GetCurrentLevel()
        {
            PlayerStatus s = Bonfire.Instance.Status;
            // Starts from 1. Queued points count through the pending relic and rosary levels
            // booked for them, not through the Increase fields, so each point counts once.
            return s.StrengthStat + s.DexterityStat + s.IntelligenceStat + s.ArtificeStat + s.ResilienceStat + s.WisdomStat + s.LuckStat + s.PendingRelicLevels + s.PendingRosaryLevels + 1;
        }

        /// <summary>
        /// The rosary level to display: total rosary levels plus pending rosary levels.
        /// </summary>
        /// <returns>The level to display</returns>
        public static int DisplayPendingRosaryLevel()
        {
            PlayerStatus s = Bonfire.Instance.Status;
            return s.TotalRosaryLevels + s.PendingRosaryLevels;
        }

        /// <summary>
        /// Gets the number of rosaries required for the next level. The return will be displayed in the Main Menu and Global Manager
        /// </summary>
        /// <returns>The next level requirement in the form of vanilla rosaries</returns>
        public static int GetLevelUpRosaryRequirement(int rosaryLevels) => (int)(Math.Pow(rosaryLevels, 2) + 10 * rosaryLevels + 50);

        /// <summary>
        /// Increases the Marrow Bulb stat chosen to 'stat'
        /// </summary>
        /// <param name="stat">The string of the stat</param>
        /// <param name="s">The current player status</param>
        /// <param name="rosariesToLvlUp">Rosary cost</param>
        public void IncreaseStat(string stat, PlayerStatus s, int rosariesToLvlUp)
        {
            // Check if relics are already cached
            int relics = _cachedRelicsDeposited;

            // -1 comes from a failed RelicsDeposited lookup, and the method stops before adding the
            // point.
            if (relics < 0)
            {
                Bonfire.Log.LogError("Failed to fetch relic data");
                return;
            }

            // Increase according to the selected stat
            if (stat == "Strength") StrengthIncrease++;
            else if (stat == "Dexterity") DexterityIncrease++;
            else if (stat == "Intelligence") IntelligenceIncrease++;
            else if (stat == "Artifice") ArtificeIncrease++;
            else if (stat == "Resilience") ResilienceIncrease++;
            else if (stat == "Wisdom") WisdomIncrease++;
            else LuckIncrease++;

            // Check if 'stat' is outside of accepted range
            // Meaning, the player has enough resources for another level up
            if (!CheckStatLevels())
                return;

            // Determine if the next level is an extra level or not
            int availableRelicLevels = GetAvailableRelicLevels();

            // Relic levels are used before rosaries. While GetAvailableRelicLevels is positive,
            // the point becomes a pending relic level at no rosary cost. That helper subtracts
            // pending relic levels, so each booking lowers the next result by one. Example: with 2
            // available, two points are free and the third adds rosariesToLvlUp.
            if (availableRelicLevels > 0)
            {
                // Extra level
                s.PendingRelicLevels++;
            }
            else
            {
                // Regular level
                s.PendingRosaries += rosariesToLvlUp;
                s.PendingRosaryLevels++;
            }
        }

        /// <summary>
        /// Applies the current leveling values to the character data
        /// </summary>
        public void ApplyLevel()
        {
            PlayerStatus s = Bonfire.Instance.Status;
            // Respec levels are used first, and ConsumedRelicLevels grows only by the remainder.
            // Example: 3 pending and 2 respec levels give 2 drawn from respec and 1 consumed.
            int relicToRespec = Math.Min(s.PendingRelicLevels, s.RespecRelicLevels); // Use up to the total respec levels
            int relicToConsume = s.PendingRelicLevels - relicToRespec; // Then consume relics if there are any more

            // With no rosaries or relic levels booked, the method returns before changing stats or
            // pending counters.
            if (s.PendingRosaries == 0 && relicToRespec == 0 && relicToConsume == 0)
                return;

            // Relics
            s.RespecRelicLevels -= relicToRespec;
            s.ConsumedRelicLevels += relicToConsume;
            s.PendingRelicLevels = 0;

            // Rosaries
            HeroController.instance.TakeGeo(s.PendingRosaries);
            // The total is kept so that Respec can hand back exactly this amount.
            s.TotalSpentRosaries += s.PendingRosaries;
            s.PendingRosaries = 0;

            // Rosary levels
            s.TotalRosaryLevels += s.PendingRosaryLevels;
            s.PendingRosaryLevels = 0;

            // Stats
            s.StrengthStat += StrengthIncrease;
            s.DexterityStat += DexterityIncrease;
            s.IntelligenceStat += IntelligenceIncrease;
            s.ArtificeStat += ArtificeIncrease;
            s.ResilienceStat += ResilienceIncrease;
            s.WisdomStat += WisdomIncrease;
            s.LuckStat += LuckIncrease;

            Bonfire.Log.LogDebug($"[LevelingSystem] Level up applied, stats increased: " +
                $"Str: {StrengthIncrease}, Dex: {DexterityIncrease}, Int: {IntelligenceIncrease}, " +
                $"Art: {ArtificeIncrease}, Res: {ResilienceIncrease}, Wsdm: {WisdomIncrease}, Luck: {LuckIncrease}"
            );

            // Pending points are cleared only after being added and logged, so the log shows what
            // was applied.
            StrengthIncrease = DexterityIncrease = IntelligenceIncrease = ArtificeIncrease = ResilienceIncrease = WisdomIncrease = LuckIncrease = 0;

            // Misc
            MilestoneBonus = ResilienceStat.GetGlassCannonMilestoneBonus(s.ResilienceStat, false, false); // Update milestone bonus
            // Refreshes game effects that depend on the new stats. Blue health has any running
            // update cancelled before a new one is requested.
            WisdomStat.UpdateCogflyWarriorSpawnLimit();
            HeroController.instance.CharmUpdate();
            BlueHealthUpdate.CancelBlueHPUpdate();
            BlueHealthUpdate.CallUpdateBlueHP(-1);
            WisdomStat.HandleSilkSpoolUpdate(false);
        }

        /// <summary>
        /// Activates on respec. Handles respec requirement, refund, etc.
        /// </summary>
        /// <param name="ignoreCost"></param>
        public void Respec(bool ignoreCost = false)
        {
            PlayerStatus s = Bonfire.Instance.Status;
            // Counts stat points not paid with rosaries, because each rosary level above the
            // starting 1 bought one point. Example: 8 stat points with TotalRosaryLevels 6 gives 8
            // - 5 = 3.
            int totalLevels = s.StrengthStat + s.DexterityStat + s.IntelligenceStat + s.ArtificeStat + s.ResilienceStat + s.WisdomStat + s.LuckStat - (s.TotalRosaryLevels - 1);
            // At level 1 with no such points there is nothing to reset, so nothing is charged or
            // changed.
            if (s.TotalRosaryLevels == 1 && totalLevels == 0)
                return;

            // The price is paid in Silk Grub items, found by name among all loaded CollectableItem
            // objects. grub is null if none is found.
            CollectableItem grub = Resources.FindObjectsOfTypeAll<CollectableItem>().FirstOrDefault(i => i.name == "Silk Grub");

            // The price applies unless the RESPECFREE milestone is reached or ignoreCost is set.
            // Without a grub holding enough items, the respec does nothing.
            if (!(GlobalStat.CheckGlobalMilestone(GlobalMilestone.RESPECFREE) || ignoreCost))
            {
                if (grub == null || grub.CollectedAmount < s.RespecCost)
                    return;
            }

            // The relic count is refreshed so that the reopened levels match current deposits. A
            // failed lookup stops the respec before any state changes.
            RefreshRelicsDeposited();
            if (CachedRelicsObtained < 0) return;
            // Setting both counts to n makes GetAvailableRelicLevels return n - n + n - 0 = n
            // again. ApplyLevel then draws from RespecRelicLevels first.
            s.RespecRelicLevels = s.ConsumedRelicLevels = CachedRelicsObtained;

            // Return geo
            HeroController.instance.AddGeo(s.TotalSpentRosaries);
            s.TotalSpentRosaries = 0;

            // Return levels
            s.TotalRosaryLevels = 1;
            // Stats return to 0 and the level to 1, which is the state the early-return test above
            // checks for.
            s.StrengthStat = s.DexterityStat = s.IntelligenceStat = s.ArtificeStat = s.ResilienceStat = s.WisdomStat = s.LuckStat = 0;
            StrengthIncrease = DexterityIncrease = IntelligenceIncrease = ArtificeIncrease = ResilienceIncrease = WisdomIncrease = LuckIncrease = 0;

            // Clear pending
            s.PendingRosaries = 0;
            s.PendingRosaryLevels = 0;
            s.PendingRelicLevels = 0;

            // Cost calculation
            if (GlobalStat.CheckGlobalMilestone(GlobalMilestone.RESPECFREE) | ignoreCost || PlayerData.instance.permadeathMode == GlobalEnums.PermadeathModes.On)
            {
                // Free respecs, ignoreCost and permadeath mode reset the cost counter to 0.
                s.RespecCost = 0;
            }
            else
            {
                // The price grows by one per paid respec: the first costs nothing and sets 1, and
                // the next takes 1 grub and sets 2. grub is only used when the cost is above 0,
                // and the check above has then already required it to be non-null.
                if (s.RespecCost > 0)
                    grub.Take(s.RespecCost, true);
                s.RespecCost++;
            }

            // Milestone toggles are cleared because their stats are now 0. HandleSilkSpoolUpdate
            // gets true here, while ApplyLevel passes false.
            ResetMilestoneFlags(); // Reset milestone flags
            HeroController.instance.CharmUpdate();
            BlueHealthUpdate.CancelBlueHPUpdate();
            BlueHealthUpdate.CallUpdateBlueHP(-1);
            WisdomStat.HandleSilkSpoolUpdate(true);
        }

        /// <summary>
        /// Reverts pending level up values
        /// </summary>
        public void ResetPendingLevelUp()
        {
            // Clears the counters of the singleton Instance, not of this. Dropping pending
            // rosaries never touches geo, since geo is taken only in ApplyLevel.
            PlayerStatus s = Bonfire.Instance.Status;
            LevelingSystem l = LevelingSystem.Instance;

            l.StrengthIncrease = 0;
            l.DexterityIncrease = 0;
            l.IntelligenceIncrease = 0;
            l.ArtificeIncrease = 0;
            l.WisdomIncrease = 0;
            l.ResilienceIncrease = 0;
            l.LuckIncrease = 0;

            s.PendingRosaries = 0;
            s.PendingRosaryLevels = 0;
            s.PendingRelicLevels = 0;
        }

        /// <summary>
        /// Caps all stats at 99 and checks for outside of range
        /// </summary>
        /// <returns>True, if they are within range. False, if outside of reached bounds</returns>
        public bool CheckStatLevels()
        {
            PlayerStatus s = Bonfire.Instance.Status;
            // Every stat gets the same check: below 0 is raised to 0, above MaxStatLevel is
            // lowered to it, and only an in-range stat has its pending points tested. The branches
            // are else-if, so a stat that is clamped skips its pending test in that call.
            bool returnValue = true;

            // Strength
            if (s.StrengthStat < 0)
            {
                s.StrengthStat = 0;
            } else if (s.StrengthStat > MaxStatLevel)
            {
                s.StrengthStat = MaxStatLevel;
            } else if (s.StrengthStat + StrengthIncrease > MaxStatLevel)
            {
                // Undoes the point just added. Example: Strength 99 with 1 pending gives 100 > 99,
                // so pending drops back to 0 and the method returns false.
                StrengthIncrease--;
                returnValue = false;
            }

            // Dexterity
            if (s.DexterityStat < 0)
            {
                s.DexterityStat = 0;
            }
            else if (s.DexterityStat > MaxStatLevel)
            {
                s.DexterityStat = MaxStatLevel;
            }
            else if (s.DexterityStat + DexterityIncrease > MaxStatLevel)
            {
                DexterityIncrease--;
                returnValue = false;
            }

            // Intelligence
            if (s.IntelligenceStat < 0)
            {
                s.IntelligenceStat = 0;
            }
            else if (s.IntelligenceStat > MaxStatLevel)
            {
                s.IntelligenceStat = MaxStatLevel;
            }
            else if (s.IntelligenceStat + IntelligenceIncrease > MaxStatLevel)
            {
                IntelligenceIncrease--;
                returnValue = false;
            }

            // Artifice
            if (s.ArtificeStat < 0)
            {
                s.ArtificeStat = 0;
            }
            else if (s.ArtificeStat > MaxStatLevel)
            {
                s.ArtificeStat = MaxStatLevel;
            }
            else if (s.ArtificeStat + ArtificeIncrease > MaxStatLevel)
            {
                ArtificeIncrease--;
                returnValue = false;
            }

            // Resilience
            if (s.ResilienceStat < 0)
            {
                s.ResilienceStat = 0;
            }
            else if (s.ResilienceStat > MaxStatLevel)
            {
                s.ResilienceStat = MaxStatLevel;
            }
            else if (s.ResilienceStat + ResilienceIncrease > MaxStatLevel) 
            {
                ResilienceIncrease--;
                returnValue = false;
            }

            // Wisdom
            if (s.WisdomStat < 0)
            {
                s.WisdomStat = 0;
            }
            else if (s.WisdomStat > MaxStatLevel)
            {
                s.WisdomStat = MaxStatLevel;
            }
            else if (s.WisdomStat + WisdomIncrease > MaxStatLevel)
            {
                WisdomIncrease--;
                returnValue = false;
            }

            // Luck
            if (s.LuckStat < 0)
            {
                s.LuckStat = 0;
            }
            else if (s.LuckStat > MaxStatLevel)
            {
                s.LuckStat = MaxStatLevel;
            }
            else if (s.LuckStat + LuckIncrease > MaxStatLevel)
            {
                LuckIncrease--;
                returnValue = false;
            }

            // False makes IncreaseStat stop before booking a level for the rejected point.
            return returnValue;
        }

        /// <summary>
        /// Gets the number of level ups available by subtracting pending level readings from cached count and the rest of it
        /// </summary>
        /// <returns>Available level ups</returns>
        public int GetAvailableRelicLevels()
        {
            PlayerStatus s = Bonfire.Instance.Status;
            // Deposited minus consumed, plus respec levels, minus pending. Example: 5 deposited, 3
            // consumed, 1 respec and 2 pending gives 1. The result reads the cache, so it is only
            // as current as the last RefreshRelicsDeposited call.
            return CachedRelicsObtained - s.ConsumedRelicLevels + s.RespecRelicLevels - s.PendingRelicLevels;
        }

        /// <summary>
        /// Syncs cached relic with real value
        /// </summary>
        public void RefreshRelicsDeposited()
        {
            _cachedRelicsDeposited = RelicsDeposited();
        }

        /// <summary>
        /// Fetches the most recently deposited relics in relic levels
        /// </summary>
        /// <returns>The total number of relic levels deposited at this state</returns>
        private static int RelicsDeposited()
        {
            // Fetch all relic objects
            var chitType = Resources.FindObjectsOfTypeAll<CollectableItemRelicType>().FirstOrDefault(r => r.name == "R Seal Chit");
            var recordType = Resources.FindObjectsOfTypeAll<CollectableItemRelicType>().FirstOrDefault(r => r.name == "R Weaver Record");
            var eggType = Resources.FindObjectsOfTypeAll<CollectableItemRelicType>().FirstOrDefault(r => r.name == "R Ancient Egg");

            // Any missing relic type gives -1, which callers treat as a failed lookup rather than
            // as zero relics.
            if (chitType == null || recordType == null || eggType == null)
            {
                Bonfire.Log.LogDebug("One or more null relic field");
                return -1;
            }

            int value = 0;
            var allRelics = chitType.Relics.Concat(recordType.Relics).Concat(eggType.Relics);

            // Iterate over all relics in each relic type
            foreach (var relic in allRelics)
            {
                if (relic.SavedData.IsDeposited)
                    value++;
            }
            Bonfire.Log.LogDebug("[LevelingSystem] Updated relic cache");
            return value;
        }

        /// <summary>
        /// Resets milestone flags that needs to be active by manually leveling up
        /// </summary>
        private static void ResetMilestoneFlags()
        {
            // Called from Respec after the stats are zeroed. MilestoneBonus is recomputed with
            // Resilience 0.
            PlayerStatus s = Bonfire.Instance.Status;
            s.AutoReleaseNeedleStrike = false;
            s.WeaverAuraMode = 0;
            s.WeakBindEnabled = false;
            s.BlueMaskState = 0;
            s.SilkNailsEnabled = false;
            s.CogflyWarriorEnabled = false;
            s.PinwielderEnabled = false;
            MilestoneBonus = ResilienceStat.GetGlassCannonMilestoneBonus(0, false, false); // Reset milestone bonus
            WisdomStat.UpdateCogflyWarriorSpawnLimit();
        }

        private void Awake()
        {
            // The static helpers reach the component only through this assignment. A later
            // instance replaces an earlier one.
            _instance = this;
        }
    }
}
