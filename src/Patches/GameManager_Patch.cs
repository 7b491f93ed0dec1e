/*
 * Before the game places a respawning hero, TeleportPatch.CheckMarkerValidity makes sure the
 * marker of a pending bench teleport exists, or picks a fallback.
 */
using BonfireSilksong.Teleport;
using HarmonyLib;

namespace BonfireSilksong.Patches
{
    internal class GameManager_Patch
    {
        [HarmonyPatch(typeof(GameManager), nameof(GameManager.EnterHero))]
        private class GameManager_EnterHero
        {
            private static void Prefix(GameManager __instance)
            {
                TeleportPatch.CheckMarkerValidity(__instance);
            }
        }
    }
}
