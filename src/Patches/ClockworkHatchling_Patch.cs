/*
 * Harmony hooks on ClockworkHatchling: before HitLanded runs, the instance is passed to
 * WisdomStat.UpdateCogflyCurrentHP, and after StartAttackCooldown finishes it is passed to
 * WisdomStat.UpdateCogflyAttackCooldown.
 */
using BepInEx.Logging;
using BonfireSilksong;
using BonfireSilksong.Leveling;
using GlobalSettings;
using HarmonyLib;

namespace BonfireSilksong.Patches
{
    internal static class ClockworkHatchling_Patch
    {
        [HarmonyPatch(typeof(ClockworkHatchling), "HitLanded")]
        private class ClockworkHatchling_HitLanded
        {
            /// <summary>
            /// A void prefix cannot skip the original, so HitLanded always runs afterward.
            /// </summary>
            private static void Prefix(ClockworkHatchling __instance)
            {
                BonfireSilksong.Leveling.WisdomStat.UpdateCogflyCurrentHP(__instance);
            }
        }

        [HarmonyPatch(typeof(ClockworkHatchling), "StartAttackCooldown")]
        private class ClockworkHatchling_StartAttackCooldown
        {
            /// <summary>
            /// Runs after the original method, so anything StartAttackCooldown set is already in
            /// place when WisdomStat adjusts it.
            /// </summary>
            private static void Postfix(ClockworkHatchling __instance)
            {
                BonfireSilksong.Leveling.WisdomStat.UpdateCogflyAttackCooldown(__instance);
            }
        }
    }
}
