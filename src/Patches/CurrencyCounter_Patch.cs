/*
 * Before a currency counter reads its amount, GlobalStat refills the shell shards to their cap
 * while the hero rests at a bench past the shard refill milestone.
 */
using BonfireSilksong.Leveling;
using HarmonyLib;

namespace BonfireSilksong.Patches
{
    internal class CurrencyCounter_Patch
    {
        [HarmonyPatch(typeof(CurrencyCounter), "Update")]
        private class CurrencyCounter_Update
        {
            private static void Prefix(CurrencyCounter __instance)
            {
                GlobalStat.RefillShellShardsAtBench(__instance.currencyType);
            }
        }
    }
}
