/*
 * Postfix on the game's question whether the rosary magnet is on: an unlocked Magnetite Brooch
 * turns it on from the tool comforts level, equipped or not. It only ever turns false into true.
 */
using BonfireSilksong.Leveling;
using HarmonyLib;

namespace BonfireSilksong.Patches
{
    internal class CurrencyObjectBase_Patch
    {
        [HarmonyPatch(typeof(CurrencyObjectBase), nameof(CurrencyObjectBase.IsMagnetActive), MethodType.Getter)]
        private class CurrencyObjectBase_IsMagnetActive
        {
            private static void Postfix(ref bool __result)
            {
                if (GlobalStat.GetMagnetiteBroochToolEffect()) __result = true;
            }
        }
    }
}
