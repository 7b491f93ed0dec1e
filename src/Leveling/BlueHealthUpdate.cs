/*
 * Refreshes the hero's temporary blue health in a coroutine. It clears the existing blue health,
 * then queues a new mask count and fires the add event, pausing a quarter second of real time
 * between steps. Static flags coordinate overlapping requests. _blueHpAddingInProgress turns away
 * a second run, while an open inventory, a pause, SatDownAtBench or a CancelBlueHPUpdate request
 * aborts the current run at its next check. CustomUpdateBlueHealth ignores its first call and
 * refreshes on each later one.
 */
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    public static class BlueHealthUpdate
    {
        public static bool SatDownAtBench;
        public static bool BlueHpInit;

        private static bool _cancelBlueHPUpdate;
        private static bool _blueHpAddingInProgress;

        /// <summary>
        /// A negative masks value, the default -1, means the count comes from the current
        /// resilience stat; zero or more is used as given.
        /// </summary>
        public static void CallUpdateBlueHP(int masks = -1)
        {
            Bonfire.Log.LogDebug("[ResilienceLogic] CallUpdateBlueHP");

            int blueMasksCount;
            if (masks < 0)
            {
                blueMasksCount = ResilienceStat.BlueMasks(Bonfire.Instance.Status.ResilienceStat);
            }
            else
            {
                blueMasksCount = masks;
            }

            Bonfire.Instance.StartCoroutine(UpdateBlueHP(blueMasksCount));
        }

        public static System.Collections.IEnumerator CallDelayedUpdateBlueHP(int masks = -1)
        {
            yield return new WaitUntil(() => GameManager.instance.GameState == GlobalEnums.GameState.PLAYING);
            // This is a real-time wait, so the two-second delay still passes when the game's time
            // scale changes.
            yield return new WaitForSecondsRealtime(2.0f);
            CallUpdateBlueHP(masks);
        }

        public static void CancelBlueHPUpdate()
        {
            _cancelBlueHPUpdate = true;
        }

        public static void CustomUpdateBlueHealth()
        {
            if (!BlueHpInit)
            {
                BlueHpInit = true;
            }
            else
            {
                CallUpdateBlueHP();
            }
        }

        private static bool BlueHpCheckCancelState()
        {
            if (PlayerData.instance.isInventoryOpen || GameManager.instance.isPaused || SatDownAtBench ||
                _cancelBlueHPUpdate)
            {
                _blueHpAddingInProgress = false;
                _cancelBlueHPUpdate = false;
                return true;
            }

            return false;
        }

        private static System.Collections.IEnumerator UpdateBlueHP(int amount)
        {
            Bonfire.Log.LogDebug("[ResilienceLogic] Blue hp refresh");
            yield return new WaitForSecondsRealtime(0.25f);

            // Prevent parallel additions
            if (_blueHpAddingInProgress) yield break;

            _blueHpAddingInProgress = true;
            // Any cancel requested before this point is discarded, so CancelBlueHPUpdate only
            // stops a run that is already past this line.
            _cancelBlueHPUpdate = false;

            if (BlueHpCheckCancelState())
            {
                if (SatDownAtBench)
                {
                    Bonfire.Log.LogDebug("SatDownAtBench was true, call refresh again");
                    SatDownAtBench = false;
                    // SatDownAtBench is cleared first so the restarted run is not aborted by the
                    // same flag; the in-progress flag was already reset by the check.
                    Bonfire.Instance.StartCoroutine(UpdateBlueHP(amount));
                }

                yield break;
            }

            SatDownAtBench = false;

            // Blue health is zeroed before the new amount is queued, so a refresh replaces the old
            // blue masks instead of stacking on them.
            PlayerData.instance.healthBlue = 0;
            HeroController.instance.proxyFSM.SendEvent("HeroCtrl-MaxHealth");

            if (BlueHpCheckCancelState()) yield break;

            yield return new WaitForSecondsRealtime(0.25f);

            GameManager.instance.QueuedBlueHealth = amount;
            EventRegister.SendEvent(EventRegisterEvents.AddQueuedBlueHealth, null);

            if (BlueHpCheckCancelState())
            {
                GameManager.instance.QueuedBlueHealth = 0;
                yield break;
            }

            yield return new WaitForSecondsRealtime(0.25f);

            GameManager.instance.QueuedBlueHealth = 0;
            _blueHpAddingInProgress = false;
        }
    }
}
