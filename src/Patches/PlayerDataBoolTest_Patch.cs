/*
 * Prefix on every PlayerDataBoolTest.OnEnter. When SettingsPatch.CheckIfCrestChapelDoorOpen
 * returns true for that action, the game's OnEnter is skipped; otherwise it runs normally.
 */
using BonfireSilksong.Settings;
using HarmonyLib;
using HutongGames.PlayMaker.Actions;
using Object = UnityEngine.Object;

namespace BonfireSilksong.Patches
{
    internal class PlayerDataBoolTest_Patch
    {
        [HarmonyPatch(typeof(PlayerDataBoolTest), nameof(PlayerDataBoolTest.OnEnter))]
        private class Patch_PlayerDataBoolTest
        {
            private static bool Prefix(PlayerDataBoolTest __instance)
            {
                return !SettingsPatch.CheckIfCrestChapelDoorOpen(__instance);
            }
        }
    }
}
