/*
 * Postfix on SprintRaceController.GetRaceInfo that rewrites currentBaseSpeed after the game has
 * set it. Because the parameter is taken by ref, the caller receives the value from
 * MakeSprintmasterRaceEasier.
 */
using BonfireSilksong.Settings;
using HarmonyLib;

namespace BonfireSilksong.Patches
{
    internal class SprintRaceController_Patch
    {
        [HarmonyPatch(typeof(SprintRaceController), nameof(SprintRaceController.GetRaceInfo))]
        private class SprintRaceController_GetRaceInfo
        {
            private static void Postfix(ref float currentBaseSpeed)
            {
                currentBaseSpeed = SettingsPatch.MakeSprintmasterRaceEasier(currentBaseSpeed);
            }
        }
    }
}
