/*
 * Postfix on the SilkSpool.BindCost getter that replaces the game's float result with whatever
 * IntelligenceStat.UpdateBindCostVisual returns for it.
 */
using BonfireSilksong.Leveling;
using HarmonyLib;

namespace BonfireSilksong.Patches
{
    internal class SilkSpool_Patch
    {
        [HarmonyPatch(typeof(SilkSpool), nameof(SilkSpool.BindCost), MethodType.Getter)]
        private class SilkSpool_BindCost
        {
            private static void Postfix(ref float __result)
            {
                __result = IntelligenceStat.UpdateBindCostVisual(__result);
            }
        }
    }
}
