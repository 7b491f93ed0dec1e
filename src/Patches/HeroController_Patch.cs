/*
 * Harmony hooks on HeroController: each frame the flea brew is kept up, then the enemy health
 * tables, silk regeneration, tool regeneration, the Needolin timer and the summons (Silk Nails,
 * Cogfly Warriors, Weaver Aura) advance; a hit on the hero first rolls a block and afterwards runs
 * the reflect logic; a finished scene entry completes a pending bench teleport. A slash takes the
 * Dexterity attack speed, the needle charge times take the Strength cuts, and the hero's input is
 * ignored while the fast travel screen shows. Starting the Needolin toggles the summons and its
 * play time counts toward their block. A finished bind heals blue masks in the Reflect state, and
 * the game's blue health update refreshes the mod's blue masks. Silk taken after a taunt, a harpoon
 * dash, a Silkshot or by the wisp lantern can be refunded, and a refunded taunt starts the Weaver
 * Aura. Tool throws pass the Artifice checks, refunds and copies and the Straight Pin refill.
 */
using BonfireSilksong.Leveling;
using BonfireSilksong.Teleport;
using HarmonyLib;
using UnityEngine;

namespace BonfireSilksong.Patches
{
    internal class HeroController_Patch
    {
        [HarmonyPatch(typeof(HeroController), "Update")]
        private class HeroController_Update
        {
            private static void Prefix(HeroController __instance)
            {
                StrengthStat.RefreshFleaBrewBuffDuration(__instance);
            }

            private static void Postfix()
            {
                EnemyHealth.UpdateHealthValues(Time.deltaTime);
                GlobalStat.CheckSilkRegen(Time.deltaTime);
                ArtificeStat.CheckToolRegen(Time.deltaTime);
                LevelingPatch.CheckNeedolinState(Time.deltaTime);
                WisdomStat.CheckSilkNails(Time.deltaTime);
                WisdomStat.CheckCogflyWarriorState();
                IntelligenceStat.CheckWeaverAura(Time.deltaTime);
            }
        }

        [HarmonyPatch(typeof(HeroController), "LookForInput")]
        private class HeroController_LookForInput
        {
            private static bool Prefix()
            {
                return !TeleportPatch.BlockedInputInFastTravelScreen();
            }
        }

        [HarmonyPatch(typeof(HeroController), nameof(HeroController.Attack))]
        private class HeroController_Attack
        {
            private static void Postfix(HeroController __instance)
            {
                DexterityStat.UpdateNeedleAttackCooldown(__instance);
                DexterityStat.UpdateNeedleAttackDuration(__instance);
            }
        }

        [HarmonyPatch(typeof(HeroController), nameof(HeroController.NailChargeBeginTime), MethodType.Getter)]
        private class HeroController_NailChargeBeginTime
        {
            private static void Postfix(ref float __result)
            {
                __result = StrengthStat.UpdateNeedleChargeBeginTime(__result);
            }
        }

        [HarmonyPatch(typeof(HeroController), nameof(HeroController.NailChargeTime), MethodType.Getter)]
        private class HeroController_NailChargeTime
        {
            private static void Postfix(ref float __result)
            {
                __result = StrengthStat.UpdateNeedleChargeTime(__result);
            }
        }

        [HarmonyPatch(typeof(HeroController), nameof(HeroController.StartNeedolin))]
        private class HeroController_StartNeedolin
        {
            private static void Postfix()
            {
                LevelingPatch.PlayingNeedolin = true;
                WisdomStat.ToggleSummonsActivity();
            }
        }

        [HarmonyPatch(typeof(HeroController), nameof(HeroController.StopNeedolin))]
        private class HeroController_StopNeedolin
        {
            private static void Postfix()
            {
                LevelingPatch.PlayingNeedolin = false;
            }
        }

        [HarmonyPatch(typeof(HeroController), nameof(HeroController.BindCompleted))]
        private class HeroController_BindCompleted
        {
            /// <summary>
            /// In the Reflect state the bind heals blue masks instead, and the game's heal is skipped.
            /// </summary>
            private static bool Prefix()
            {
                return !ResilienceStat.ReflectStateHealedBlueMasks();
            }
        }

        [HarmonyPatch(typeof(HeroController), nameof(HeroController.UpdateBlueHealth))]
        private class HeroController_UpdateBlueHealth
        {
            private static void Postfix()
            {
                BlueHealthUpdate.CustomUpdateBlueHealth();
            }
        }

        [HarmonyPatch(typeof(HeroController), nameof(HeroController.TakeSilk), new System.Type[] { typeof(int), typeof(SilkSpool.SilkTakeSource) })]
        private class HeroController_TakeSilk
        {
            /// <summary>
            /// Returning false refunds the cost by skipping the game's TakeSilk. The aura's and the
            /// burst's own drains are always paid. A taunt's cost refunded for Weaver's Light or the
            /// void burst starts the aura's pulses, as a ring taunt when the hero taunts in the air.
            /// The harpoon and Silkshot checks both run, so each one-shot flag clears on any other
            /// silk loss.
            /// </summary>
            private static bool Prefix(HeroController __instance, int amount, SilkSpool.SilkTakeSource source)
            {
                if (IntelligenceStat.WeaverAuraTakeSilk) return true;

                if (source == SilkSpool.SilkTakeSource.WISP_LANTERN)
                    return !WisdomStat.CheckWispLanternCostRefund(source);

                if (LevelingPatch.Taunted && LevelingPatch.CheckTauntCostRefund(amount))
                {
                    if (__instance.cState.onGround) IntelligenceStat.WeaverAuraTaunt = true;
                    else IntelligenceStat.WeaverAuraRingTaunt = true;
                    return false;
                }

                return !(DexterityStat.CheckHarpoonCostRefund(amount) | ArtificeStat.CheckSilkshotSilkCostRefund(amount));
            }
        }

        [HarmonyPatch(typeof(HeroController), nameof(HeroController.HarpoonDash))]
        private class HeroController_HarpoonDash
        {
            private static void Prefix()
            {
                DexterityStat.UsedHarpoon();
            }
        }

        [HarmonyPatch(typeof(HeroController), nameof(HeroController.CanThrowTool))]
        private class HeroController_CanThrowTool
        {
            /// <summary>
            /// CanUseTool always runs, so a Silkshot use is flagged for its silk refund even when the
            /// game's own check passes.
            /// </summary>
            private static void Postfix(ToolItem tool, ref bool __result)
            {
                __result |= ArtificeStat.CanUseTool(tool);
            }
        }

        [HarmonyPatch(typeof(HeroController), nameof(HeroController.ThrowTool))]
        private class HeroController_ThrowTool
        {
            private static bool _copyQueued;

            /// <summary>
            /// After a throw, a rolled copy (not the Quick Sling projectile the count always holds)
            /// queues another throw of the same tool, and that queued throw rolls for no copy of its
            /// own; the copy count is taken first because it sets the charges that
            /// CheckToolChargeRefund pays back.
            /// </summary>
            private static void Postfix()
            {
                bool isCopy = _copyQueued;
                _copyQueued = false;
                ToolItem tool = ArtificeStat.GetThrownToolItem();
                if (tool == null) return;

                if (!isCopy && ArtificeStat.GetToolCopyCount(tool) > (GlobalSettings.Gameplay.QuickSlingTool.IsEquipped ? 1 : 0))
                {
                    ArtificeStat.SetThrowFieldValues(tool, true, true);
                    _copyQueued = true;
                }
                ArtificeStat.CheckToolChargeRefund(tool);
                LuckStat.CheckStraightPinRefund(tool);
            }
        }

        [HarmonyPatch(typeof(HeroController), nameof(HeroController.TakeDamage))]
        private class HeroController_TakeDamage
        {
            private static void Prefix(HeroController __instance, GlobalEnums.HazardType hazardType)
            {
                ResilienceStat.HandleBlockCheck(__instance, hazardType);
            }

            private static void Postfix(GlobalEnums.HazardType hazardType)
            {
                ResilienceStat.HandleReflectDamageHitLogic(hazardType);
            }
        }

        [HarmonyPatch(typeof(HeroController), nameof(HeroController.FinishedEnteringScene))]
        private class HeroController_FinishedEnteringScene
        {
            private static void Postfix(HeroController __instance)
            {
                TeleportPatch.HandleArrival(__instance);
            }
        }
    }
}
