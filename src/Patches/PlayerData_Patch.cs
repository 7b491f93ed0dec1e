/*
 * Harmony patches on PlayerData adjust several game rules to the levelling stats and settings. The
 * flea-game champion getters are overridden only when ReduceFleaGamesScoreLimit is on; they then
 * compare the stored high score with fixed thresholds. TakeHealth has its damage amount rewritten
 * before the game applies it. CurrentSilkMaxBasic gains extra silk from the wisdom stat.
 * SilkSkillCost is computed entirely by LevelingPatch, with an intelligence discount applied
 * afterwards.
 */
using BonfireSilksong.Leveling;
using System;
using HarmonyLib;
using HutongGames.PlayMaker.Actions;
using Object = UnityEngine.Object;

namespace BonfireSilksong.Patches
{
    internal class PlayerData_Patch
    {
        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.FleaGamesIsJugglingChampion), MethodType.Getter)]
        private class PlayerData_FleaGamesIsJugglingChampion
        {
            private static void Postfix(PlayerData __instance, ref bool __result)
            {
                // With the setting off, the game's own result is kept. With it on, the game's
                // result is discarded and replaced by the comparison, even when it was already
                // true.
                if (!Bonfire.Instance.Status.ReduceFleaGamesScoreLimit) return;
                
                // The comparison is strictly greater than: a high score of 15 does not count, 16
                // does. The other five getters follow the same pattern with their own thresholds.
                __result = __instance.fleaGames_juggling_highscore > 15;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.FleaGamesIsJugglingSethChampion), MethodType.Getter)]
        private class PlayerData_FleaGamesIsJugglingSethChampion
        {
            private static void Postfix(PlayerData __instance, ref bool __result)
            {
                if (!Bonfire.Instance.Status.ReduceFleaGamesScoreLimit) return;
                
                __result = __instance.fleaGames_juggling_highscore > 27;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.FleaGamesIsBouncingChampion), MethodType.Getter)]
        private class PlayerData_FleaGamesIsBouncingChampion
        {
            private static void Postfix(PlayerData __instance, ref bool __result)
            {
                if (!Bonfire.Instance.Status.ReduceFleaGamesScoreLimit) return;
                
                __result = __instance.fleaGames_bouncing_highscore > 21;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.FleaGamesIsBouncingSethChampion), MethodType.Getter)]
        private class PlayerData_FleaGamesIsBouncingSethChampion
        {
            private static void Postfix(PlayerData __instance, ref bool __result)
            {
                if (!Bonfire.Instance.Status.ReduceFleaGamesScoreLimit) return;
                
                __result = __instance.fleaGames_bouncing_highscore > 34;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.FleaGamesIsDodgingChampion), MethodType.Getter)]
        private class PlayerData_FleaGamesIsDodgingChampion
        {
            private static void Postfix(PlayerData __instance, ref bool __result)
            {
                if (!Bonfire.Instance.Status.ReduceFleaGamesScoreLimit) return;
                
                __result = __instance.fleaGames_dodging_highscore > 32;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.FleaGamesIsDodgingSethChampion), MethodType.Getter)]
        private class PlayerData_FleaGamesIsDodgingSethChampion
        {
            private static void Postfix(PlayerData __instance, ref bool __result)
            {
                if (!Bonfire.Instance.Status.ReduceFleaGamesScoreLimit) return;
                
                __result = __instance.fleaGames_dodging_highscore > 45;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.TakeHealth))]
        private class PlayerData_TakeHealth
        {
            private static void Prefix(ref int amount)
            {
                // Block prevention runs first. When it leaves zero or less, the blue-state and
                // weak-bind adjustments are skipped, so a prevented hit cannot be turned back into
                // damage by the +1.
                amount = ResilienceStat.PreventHPLossOnBlock(amount);

                if (amount > 0)
                {
                    // Example: if the blue-state step returns 2 and the weak-bind requirement is
                    // met, TakeHealth goes on with 3.
                    amount = ResilienceStat.UpdateBlueStateDamageTaken(amount);
                    if (IntelligenceStat.CheckWeakBindRequirement()) amount += 1;
                }
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.CurrentSilkMaxBasic), MethodType.Getter)]
        private class PlayerData_CurrentSilMax
        {
            private static void Postfix(ref int __result)
            {
                // While cursed or with a broken spool, the game's maximum is returned without the
                // wisdom bonus.
                if (PlayerData.instance.IsAnyCursed || PlayerData.instance.IsSilkSpoolBroken) return;

                __result += WisdomStat.SpoolExtraSilk(Bonfire.Instance.Status.WisdomStat);
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.SilkSkillCost), MethodType.Getter)]
        private class PlayerData_SilkSkillCost
        {
            /// <summary>
            /// Returning false skips the game's getter entirely; Harmony still runs the postfix
            /// below on this custom value.
            /// </summary>
            private static bool Prefix(ref int __result)
            {
                __result = LevelingPatch.CustomSilkSkillCostGetter();
                return false;
            }
            
            private static void Postfix(ref int __result)
            {
                // The discount stops at zero: a cost of 2 becomes 1, and a cost of 0 stays 0.
                if (IntelligenceStat.CheckIntelligenceMilestone(4)) {
                    if (__result > 0) __result -= 1;
                }
                    
            }
        }
    }
}
