/*
 * Harmony hooks on HeroController: each frame the enemy health tables, silk regeneration, the
 * Needolin timer and the summons (Silk Nails, Cogfly Warriors, Weaver Aura) advance; a hit on the
 * hero first rolls a block and afterwards runs the reflect logic; a finished scene entry completes a
 * pending bench teleport.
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
            private static void Postfix()
            {
                EnemyHealth.UpdateHealthValues(Time.deltaTime);
                GlobalStat.CheckSilkRegen(Time.deltaTime);
                LevelingPatch.CheckNeedolinState(Time.deltaTime);
                WisdomStat.CheckSilkNails(Time.deltaTime);
                WisdomStat.CheckCogflyWarriorState();
                IntelligenceStat.CheckWeaverAura(Time.deltaTime);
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
