/*
 * Transpiler on DamageEnemies.DoDamage: the read of PlayerData.instance.nailDamage is replaced by
 * LevelingPatch.CustomNeedleDamageGetter(this), so needle hits carry the stat-scaled damage.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using BonfireSilksong.Leveling;
using HarmonyLib;

namespace BonfireSilksong.Patches
{
    internal class DamageEnemies_Patch
    {
        [HarmonyPatch(typeof(DamageEnemies), nameof(DamageEnemies.DoDamage))]
        private class DamageEnemies_DoDamage
        {
            private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
            {
                // Every occurrence of the two-call pair is edited in place. The instance getter
                // becomes ldarg.0, which loads this DamageEnemies, and the nailDamage getter
                // becomes a call to the custom getter that takes it. One int is still left on the
                // stack, and the instruction count and any labels on those instructions are
                // unchanged. A method without the pair passes through as it was.
                return new CodeMatcher(instructions)
                    .MatchStartForward(
                        new CodeMatch(OpCodes.Call, LevelingPatch.PlayerDataInstanceGetter),
                        new CodeMatch(OpCodes.Callvirt, LevelingPatch.PlayerDataNailDamageGetter))
                    .Repeat(m => m.SetAndAdvance(OpCodes.Ldarg_0, null)
                        .SetAndAdvance(OpCodes.Call, LevelingPatch.CustomNailDamageGetterDamageEnemies))
                    .InstructionEnumeration();
            }
        }
    }
}
