/*
 * Prefixes on the delivery quest item: with "Remove the damage penalty" on, a hit on the carried
 * item is skipped; with "Remove the timer" on, the delivery timer does not run down.
 */
using HarmonyLib;

namespace BonfireSilksong.Patches
{
    internal class DeliveryQuestItem_Patch
    {
        [HarmonyPatch(typeof(DeliveryQuestItem), nameof(DeliveryQuestItem.TakeHit))]
        private class DeliveryQuestItem_TakeHit
        {
            private static bool Prefix()
            {
                return !Bonfire.Instance.Status.DeliveryQuestsRemoveDamage;
            }
        }

        [HarmonyPatch(typeof(DeliveryQuestItem), nameof(DeliveryQuestItem.UpdateTimer))]
        private class DeliveryQuestItem_UpdateTimer
        {
            private static bool Prefix()
            {
                return !Bonfire.Instance.Status.DeliveryQuestsRemoveTimer;
            }
        }
    }
}
