/*
 * Gates the mod's global perks behind milestone checks. These combine the overall level from
 * LevelingSystem with boss and progress flags read from PlayerData.instance, and every other
 * helper here goes through CheckGlobalMilestone before acting. The currency helpers add a flat
 * luck-based extra drop and a level-based percentage multiplier. The shard refill overwrites the
 * shard count with the configured cap while resting, and the tool helpers say whether compass,
 * wreath or brooch effects apply. CheckSilkRegen keeps a private countdown across calls and must
 * be fed a frame delta on every tick for regeneration to advance.
 */
using BepInEx;
using BonfireSilksong.GUIComponents;
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    /// <summary>
    /// Utility class for centralized milestone checks and helper logic
    /// for "Global" stat.
    /// </summary>
    public static class GlobalStat
    {
        public const int QoLToolsLevelRequirement = 5;
        public const int ShardRefillLevelRequirement = 15;
        public const int CurrencyBuffLevelRequirement = 30;
        public const int ExtraRosaryThreshold = 3;
        public const int DotDamageMultiplier = 2;
        public const float RosaryPercentageIncrease = 0.05f;
        /// <summary>
        /// Expression-bodied, so the flags are read again on every access rather than cached.
        /// </summary>
        public static bool CheckFastTravelCondition => CheckGlobalMilestone(GlobalMilestone.BENCHTELEPORT);
        public const int SilkRegenInterval = 10;
        public const int MapCountRequirement = 26;

        /// <summary>
        /// Seconds left until the next silk; starting at zero means the first tick after the
        /// milestone is met grants silk at once.
        /// </summary>
        private static float _silkRegenTime = 0;

        /// <summary>
        /// Milestones listed in the switch return their own condition; any other enum value falls
        /// through to false. The level is fetched even for flag-only milestones.
        /// </summary>
        public static bool CheckGlobalMilestone(GlobalMilestone m)
        {
            int level = LevelingSystem.GetCurrentLevel();
            PlayerData playerData = PlayerData.instance;
            switch (m)
            {
                case GlobalMilestone.CURRENCYBASE:
                    return playerData.defeatedMossMother;
                case GlobalMilestone.BENCHTELEPORT:
                    return playerData.defeatedBellBeast && playerData.HasAnyMap && playerData.hasPinBench;
                case GlobalMilestone.QOLTOOLS:
                    return level >= QoLToolsLevelRequirement;
                case GlobalMilestone.SHARDREFILL:
                    return level >= ShardRefillLevelRequirement && playerData.defeatedCogworkDancers;
                case GlobalMilestone.MAGGOTREPEL:
                    // Either condition alone unlocks it: defeating the boss, or holding 26 or more
                    // maps.
                    return playerData.DefeatedSwampShaman || playerData.MapCount >= MapCountRequirement;
                case GlobalMilestone.EXTRADOTDAMAGE:
                    return playerData.defeatedZapCoreEnemy && playerData.defeatedDockForemen && playerData.defeatedRoachkeeperChef;
                case GlobalMilestone.CURRENCYMULTIPLIER:
                    return playerData.blackThreadWorld && playerData.UnlockedFastTravelTeleport;
                case GlobalMilestone.SILKREGEN:
                    return playerData.blackThreadWorld && playerData.completedAbyssAscent;
                case GlobalMilestone.RESPECFREE:
                    return playerData.blackThreadWorld && (playerData.CollectedHeartClover || playerData.CollectedHeartCoral || playerData.CollectedHeartFlower || playerData.CollectedHeartHunter);
            }

            return false;
        }

        /// <summary>
        /// Calculates the amount of rosaries dropped from currency bundles and returns
        /// the sum of the vanilla amount and modded amount.
        /// </summary>
        ///
        /// <param name="totalLck">The total number of luck points.</param>
        /// <param name="isGUI">A boolean indicating whether the call is from the GUI.</param>
        /// <returns>Returns zero/vanilla amount when if globalmilestone is not passed/from GUI
        /// (performance-wise), otherwise the sum of vanilla amount and modded amount.</returns>
        public static int IncreaseCurrencyBaseDrops(int totalLck, bool isGUI = false)
        {
            // The milestone is skipped when isGUI is true, so the menu can preview the bonus
            // before it is unlocked; in play it yields 0 until then.
            if (!CheckGlobalMilestone(GlobalMilestone.CURRENCYBASE) && !isGUI)
                return 0;

            // One rosary plus one per three luck, floored: luck 7 gives 1 + floor(2.33) = 3, and
            // luck 0 gives 1.
            return 1 + (int)System.Math.Floor(totalLck / (float) ExtraRosaryThreshold);
        }

        /// <summary>
        /// Increases the amount of rosaries dropped based on the overall player's level.
        /// </summary>
        /// 
        /// <param name="droppedRosaries">The amount of rosaries dropped.</param>
        /// <param name="currentLvl">The player's overall level.</param>
        /// 
        /// <returns>The final value of rosaries dropped with the increase (rounded).</returns>
        public static int ApplyCurrencyMultiplier(int droppedRosaries, int currentLvl)
        {
            // Math.Round defaults to banker's rounding: 5 rosaries at level 10 is 5 × 1.5 = 7.5,
            // which becomes 8, while 3 rosaries give 4.5, which becomes 4.
            return (int) System.Math.Round(droppedRosaries * (1 + GetCurrencyMultiplier(currentLvl)));
        }
        
        /// <summary>
        /// Linear and uncapped: level 10 gives +50%, and level 20 doubles the drop.
        /// </summary>
        public static float GetCurrencyMultiplier(int currentLvl)
        {
            return currentLvl * RosaryPercentageIncrease;
        }
        
        /// <summary>
        /// Refills shell shards to maximum at bench rest.
        /// </summary>
        public static void RefillShellShardsAtBench(CurrencyType type)
        {
            if (!CheckGlobalMilestone(GlobalMilestone.SHARDREFILL))
                return;

            if (!PlayerData.instance.atBench)
                return;

            if (type != CurrencyType.Shard)
                return;

            // Sets the count to the cap rather than adding, so repeated calls while at a bench are
            // idempotent.
            PlayerData.instance.ShellShards = GlobalSettings.Gameplay.GetCurrencyCap(CurrencyType.Shard);
        }

        /// <summary>
        /// Checks if the tool inputted matches with compass and is unlocked.
        /// </summary>
        /// 
        /// <param name="tool">The tool to be checked.</param>
        /// 
        /// <returns>Returns true if the tool inputted is the compass and is unlocked.</returns>
        public static bool GetCompassToolEffect(ToolItem tool)
        {
            ToolItem compass = GlobalSettings.Gameplay.CompassTool;

            // Tools are matched by name, not by reference, and the unlock state is read from the
            // configured compass's saved data rather than from the passed tool.
            if (tool != null && compass != null && tool.name == compass.name && compass.SavedData.IsUnlocked && CheckGlobalMilestone(GlobalMilestone.QOLTOOLS))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if the tool inputted matches with the wreath of purity and is unlocked.
        /// </summary>
        /// 
        /// <param name="tool">The tool to be checked.</param>
        /// 
        /// <returns>Returns true if the tool inputted is the wreath of purity and is unlocked.</returns>
        public static bool GetWreathOfPurityToolEffect(ToolItem tool)
        {
            ToolItem maggotCharm = GlobalSettings.Gameplay.MaggotCharm;

            if (tool != null && maggotCharm != null && tool.name == maggotCharm.name && maggotCharm.SavedData.IsUnlocked && CheckGlobalMilestone(GlobalMilestone.MAGGOTREPEL))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if the magnetite brooch is unlocked.
        /// </summary>
        /// 
        /// <returns>Returns true if the magnetite brooch is unlocked.</returns>
        public static bool GetMagnetiteBroochToolEffect()
        {
            // Looks the brooch up by its internal name on each call, so this returns false if no
            // tool has that name.
            ToolItem magnetiteBrooch = ToolItemManager.GetToolByName("Rosary Magnet");

            if (magnetiteBrooch != null && magnetiteBrooch.SavedData.IsUnlocked && CheckGlobalMilestone(GlobalMilestone.QOLTOOLS))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Subtracts dt until the countdown is at or below zero, then grants 1 silk and resets it
        /// to 10, so any overshoot is discarded. While the milestone is unmet the countdown is
        /// frozen, not reset.
        /// </summary>
        public static void CheckSilkRegen(float dt)
        {
            if (!CheckGlobalMilestone(GlobalMilestone.SILKREGEN))
                return;

            if (_silkRegenTime > 0)
            {
                _silkRegenTime -= dt;
            }
            else
            {
                HeroController.instance.AddSilk(1, false);
                _silkRegenTime = SilkRegenInterval;
                Bonfire.Log.LogDebug("[GlobaStat] Regenerated 1 silk");
            }
        }
    }
}
