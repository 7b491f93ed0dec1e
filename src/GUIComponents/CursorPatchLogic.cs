/*
 * Lets input through unless a controller is attached and the player is at a bench, and treats a
 * missing input handler as allowed.
 */
namespace BonfireSilksong.GUIComponents
{
    using UnityEngine;

    public static class CursorPatchLogic
    {
        public static bool AllowInput()
        {
            InputHandler ih = GameManager.instance?.inputHandler;
            if (ih == null || !ih.gameController.IsAttached)
                return true;

            if (PlayerData.instance.atBench)
                return false;
        
            return true;
        }
    }
}
