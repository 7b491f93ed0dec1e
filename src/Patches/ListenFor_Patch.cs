/*
 * Harmony prefixes on PlayMaker input-listening actions decide, each frame, whether the game's
 * attack, jump and cast listeners run. A prefix that returns false skips the original OnUpdate. So
 * while CursorPatchLogic.AllowInput is false, attack and jump presses are ignored, and casting is
 * blocked in one blue state. The attack prefixes also call
 * StrengthStat.ReleaseNeedleChargeAutomatically before the original update. The taunt prefixes
 * only record a press in LevelingPatch.Taunted and never skip the original.
 */
using BonfireSilksong.GUIComponents;
using BonfireSilksong.Leveling;
using HarmonyLib;
using HutongGames.PlayMaker.Actions;

namespace BonfireSilksong.Patches
{
    internal class ListenFor_Patch
    {
        // Prevent default behavior when cursor is on artificing ui
        [HarmonyPatch(typeof(ListenForAttack), nameof(ListenForAttack.OnUpdate))]
        private class ListenForAttack_OnUpdate
        {
            private static bool Prefix()
            {
                if (!CursorPatchLogic.AllowInput()) return false;
                
                // This is reached only when input is allowed, so no automatic charge release
                // happens while the listener is being suppressed.
                StrengthStat.ReleaseNeedleChargeAutomatically();

                return true;
            }
        }
        
        [HarmonyPatch(typeof(ListenForAttackV2), nameof(ListenForAttackV2.OnUpdate))]
        private class ListenForAttackV2_OnUpdate
        {
            private static bool Prefix()
            {
                if (!CursorPatchLogic.AllowInput()) return false;
                
                StrengthStat.ReleaseNeedleChargeAutomatically();

                return true;
            }
        }

        [HarmonyPatch(typeof(ListenForJump), nameof(ListenForJump.OnUpdate))]
        private class ListenForJump_OnUpdate
        {
            private static bool Prefix()
            {
                if (!CursorPatchLogic.AllowInput()) return false;
                
                return true;
            }
        }

        [HarmonyPatch(typeof(ListenForJumpV2), nameof(ListenForJumpV2.OnUpdate))]
        private class ListenForJumpV2_OnUpdate
        {
            private static bool Prefix()
            {
                if (!CursorPatchLogic.AllowInput()) return false;
                
                return true;
            }
        }

        [HarmonyPatch(typeof(ListenForCast), nameof(ListenForCast.OnUpdate))]
        private class ListenForCast_OnUpdate
        {
            private static bool Prefix()
            {
                // Both conditions must hold: in the GLASSCANNON blue state the cast listener is
                // skipped only while HeroController.CanBind is true; otherwise it runs as usual.
                if (ResilienceStat.IsInBlueState(BlueState.GLASSCANNON) && HeroController.instance.CanBind())
                {
                    return false;
                }

                return true;
            }
        }

        // Allow taunting while resting
        [HarmonyPatch(typeof(ListenForTaunt), nameof(ListenForTaunt.OnUpdate))]
        private class ListenForTaunt_OnUpdate
        {
            /// <summary>
            /// A void prefix cannot skip the original, so the game still processes the taunt; this
            /// only raises the flag.
            /// </summary>
            private static void Prefix()
            {
                if (GameManager.instance.inputHandler.inputActions.Taunt.WasPressed) LevelingPatch.Taunted = true;
            }
        }

        [HarmonyPatch(typeof(ListenForTauntV2), nameof(ListenForTauntV2.OnUpdate))]
        private class ListenForTauntV2_OnUpdate
        {
            private static void Prefix()
            {
                if (GameManager.instance.inputHandler.inputActions.Taunt.WasPressed) LevelingPatch.Taunted = true;
            }
        }
    }
}
