/*
 * Postfix that makes ToolItem.IsEquipped report true for any tool passing the GlobalStat compass
 * or wreath-of-purity check. It only ever turns false into true, never an equipped tool into an
 * unequipped one.
 */
using BonfireSilksong.Leveling;
using HarmonyLib;

namespace BonfireSilksong.Patches
{
    internal class ToolItem_Patch
    {
        [HarmonyPatch(typeof(ToolItem), nameof(ToolItem.IsEquipped), MethodType.Getter)]
        private class ToolItem_IsEquipped
        {
            private static void Postfix(ToolItem __instance, ref bool __result)
            {
                if (GlobalStat.GetCompassToolEffect(__instance) || GlobalStat.GetWreathOfPurityToolEffect(__instance))
                {
                    __result = true;
                }
            }
        }
    }
}
