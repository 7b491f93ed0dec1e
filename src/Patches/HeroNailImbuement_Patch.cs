/*
 * Before the needle imbuement's timer runs down each frame, StrengthStat keeps a fire imbuement
 * (Flintslate) going at milestone 3.
 */
using BonfireSilksong.Leveling;
using HarmonyLib;

namespace BonfireSilksong.Patches
{
    internal class HeroNailImbuement_Patch
    {
        [HarmonyPatch(typeof(HeroNailImbuement), "Update")]
        private class HeroNailImbuement_Update
        {
            private static void Prefix(HeroNailImbuement __instance)
            {
                StrengthStat.RefreshFlintslateBuffDuration(__instance);
            }
        }
    }
}
