/*
 * Postfix that doubles the storage amount of the tool named "Pimpilo" once artifice milestone 1 is
 * reached; for example, 5 becomes 10.
 */
using BonfireSilksong.Leveling;
using HarmonyLib;

namespace BonfireSilksong.Patches
{
    internal class ToolItemManager_Patch
    {
        [HarmonyPatch(typeof(ToolItemManager), nameof(ToolItemManager.GetToolStorageAmount))]
        private class ToolItemManager_GetToolStorageAmount
        {
            private static void Postfix(ToolItem tool, ref int __result)
            {
                // The null-conditional leaves the result unchanged when tool is null.
                if (ArtificeStat.CheckArtificeMilestone(1) && tool?.name == "Pimpilo") __result *= 2;
            }
        }
    }
}
