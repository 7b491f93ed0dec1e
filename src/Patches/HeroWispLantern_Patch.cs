/*
 * When the Wispfire Lantern starts, WisdomStat sets its spawn delay and cooldown before the first
 * wait is drawn from them; after each wisp spawns, WisdomStat may give back a silk.
 */
using BonfireSilksong.Leveling;
using HarmonyLib;

namespace BonfireSilksong.Patches
{
    internal class HeroWispLantern_Patch
    {
        [HarmonyPatch(typeof(HeroWispLantern), "Start")]
        private class HeroWispLantern_Start
        {
            private static void Prefix(HeroWispLantern __instance)
            {
                WisdomStat.ApplyWispLanternSpeedBuff(__instance);
            }
        }

        [HarmonyPatch(typeof(HeroWispLantern), "SpawnWisp")]
        private class HeroWispLantern_SpawnWisp
        {
            private static void Postfix()
            {
                WisdomStat.WispLanternSilkOnSpawn();
            }
        }
    }
}
