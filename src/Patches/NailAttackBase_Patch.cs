/*
 * After each slash starts, the attacking NailAttackBase is handed to
 * StrengthStat.UpdateNeedleRange, once the game's own setup for that slash has already run.
 */
using BonfireSilksong.Leveling;
using HarmonyLib;

namespace BonfireSilksong.Patches
{
    internal class NailAttackBase_Patch
    {
        [HarmonyPatch(typeof(NailAttackBase), nameof(NailAttackBase.OnSlashStarting))]
        private class NailAttackBase_OnSlashStarting
        {
            private static void Postfix(NailAttackBase __instance)
            {
                StrengthStat.UpdateNeedleRange(__instance);
            }
        }
    }
}
