/*
 * Harmony hooks on the enemies' HealthManager: when an enemy starts, its health is tracked by
 * EnemyHealth and its currency drops are rescaled by LevelingPatch.UpdateCurrencyDrops. Every hit
 * passes through LevelingPatch.ApplyHitBonuses before the game applies its damage, and every tick
 * of damage over time through LevelingPatch.ApplyDotDamageBonuses.
 */
using BonfireSilksong.Leveling;
using HarmonyLib;

namespace BonfireSilksong.Patches
{
    internal class HealthManager_Patch
    {
        [HarmonyPatch(typeof(HealthManager), "Start")]
        private class HealthManager_Start
        {
            private static void Postfix(HealthManager __instance)
            {
                EnemyHealth.AddEnemyHpData(__instance);
                LevelingPatch.UpdateCurrencyDrops(__instance);
            }
        }

        [HarmonyPatch(typeof(HealthManager), nameof(HealthManager.TakeDamage))]
        private class HealthManager_TakeDamage
        {
            private static void Prefix(HealthManager __instance, ref HitInstance hit)
            {
                LevelingPatch.ApplyHitBonuses(__instance, ref hit);
            }
        }

        [HarmonyPatch(typeof(HealthManager), nameof(HealthManager.TakeDamageOverTime))]
        private class HealthManager_TakeDamageOverTime
        {
            private static void Prefix(ref HitInstance hit)
            {
                LevelingPatch.ApplyDotDamageBonuses(ref hit);
            }
        }
    }
}
