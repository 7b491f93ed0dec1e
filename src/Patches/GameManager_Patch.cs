/*
 * Before the game places a respawning hero, TeleportPatch.CheckMarkerValidity makes sure the
 * marker of a pending bench teleport exists, or picks a fallback. When the tracked enemies go away
 * (a scene transition, a respawn or the return to the main menu), EnemyHealth forgets them. After a
 * respawn, the blue masks are refreshed once the game is playing again.
 */
using BonfireSilksong.Leveling;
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

        [HarmonyPatch(typeof(GameManager), nameof(GameManager.BeginSceneTransition))]
        private class GameManager_BeginSceneTransition
        {
            private static void Prefix()
            {
                EnemyHealth.ResetEnemyHpData();
            }
        }

        [HarmonyPatch(typeof(GameManager), nameof(GameManager.ReturnToMainMenu))]
        private class GameManager_ReturnToMainMenu
        {
            private static void Prefix()
            {
                EnemyHealth.ResetEnemyHpData();
            }
        }

        [HarmonyPatch(typeof(GameManager), nameof(GameManager.ReadyForRespawn))]
        private class GameManager_ReadyForRespawn
        {
            private static void Prefix()
            {
                EnemyHealth.ResetEnemyHpData();
            }

            private static void Postfix()
            {
                Bonfire.Instance.StartCoroutine(BlueHealthUpdate.CallDelayedUpdateBlueHP());
            }
        }
    }
}
