/*
 * Lends the hero's existing sphere ball, reached through her Silk Specials PlayMaker FSM, to a
 * spot on a hit target for a given number of seconds. CastThreadStorm records the ball's parent
 * and local pose, detaches it, moves it to the target and sets the FSM's active flag and timer. It
 * then starts a coroutine on the Bonfire instance that waits out the duration, clears the flag and
 * puts the ball back. A static flag shared by both methods allows one storm at a time.
 */
using System.Collections;
using UnityEngine;
using HutongGames.PlayMaker;

namespace BonfireSilksong.Leveling
{
    public static class ThreadStormSpawner
    {
        /// <summary>
        /// True from a successful cast until its coroutine has restored the ball; while it is set,
        /// new casts return at once.
        /// </summary>
        private static bool _isActive = false;

        public static void CastThreadStorm(GameObject target, float effectDuration)
        {
            // Check GameObject and active state
            if (target == null || _isActive) {
                return;
            }

            Bonfire.Log.LogDebug($"[RuneRageSpawner] Cast Thread Storm from {target.name}.");
            // The FSM and its Sphere Ball variable are looked up on every call rather than cached,
            // so HeroController.instance must exist when a cast happens.
            GameObject hornet = HeroController.instance.gameObject;
            // Get the Silk Specials FSM on Hornet
            PlayMakerFSM silkFSM = PlayMakerFSM.FindFsmOnGameObject(hornet, "Silk Specials");
            if (silkFSM == null)
            {
                Bonfire.Log.LogDebug("Could not find 'Silk Specials' FSM on Hornet.");
                return;
            }

            FsmGameObject sphereVar = silkFSM.Fsm.Variables.FindFsmGameObject("Sphere Ball");
            GameObject sphereBall = sphereVar?.Value;
            if (sphereBall == null)
            {
                Bonfire.Log.LogDebug("Could not find 'Sphere Ball' GameObject.");
                return;
            }

            // Save original parent & local pos/rot
            Transform originalParent = sphereBall.transform.parent;
            Vector3 originalLocalPos = sphereBall.transform.localPosition;
            Quaternion originalLocalRot = sphereBall.transform.localRotation;

            // The ball is disabled before reparenting and enabled only once it sits at the target,
            // so it never shows at its old spot; SetParent with false keeps the local values as
            // world values, and the next line overwrites them.
            sphereBall.SetActive(false);
            sphereBall.transform.SetParent(null, false);
            sphereBall.transform.position = target.transform.position;
            sphereBall.SetActive(true);

            // Set only after every lookup has succeeded, so a failed cast does not block later
            // casts.
            _isActive = true;
            float duration = effectDuration;

            // Activate silk ball FSM
            silkFSM.Fsm.Variables.FindFsmBool("Is Sphere Active").Value = true;

            // Apply duration to FSM sphere ball
            silkFSM.Fsm.Variables.FindFsmFloat("Sphere Timer").Value = duration;

            // Run coroutine to end Thread Storm after the duration
            Bonfire.Instance.StartCoroutine(
                EndThreadStormAfter(silkFSM, sphereBall, duration, originalParent, originalLocalPos, originalLocalRot)
            );
        }

        private static IEnumerator EndThreadStormAfter(
            PlayMakerFSM hornetFsm,
            GameObject sphereBall,
            float duration,
            Transform originalParent,
            Vector3 originalLocalPos,
            Quaternion originalLocalRot)
        {
            // Wait until the duration has passed
            yield return new WaitForSeconds(duration);

            // Runs after WaitForSeconds, which counts scaled game time, so the end is delayed
            // while time is stopped.
            hornetFsm.Fsm.Variables.FindFsmBool("Is Sphere Active").Value = false;

            sphereBall.SetActive(false);
            // Restore hierarchy and transform
            sphereBall.transform.SetParent(originalParent, false);
            sphereBall.transform.localPosition = originalLocalPos;
            sphereBall.transform.localRotation = originalLocalRot;

            // Cleared last, after the ball is back in place, so a new cast cannot detach it
            // halfway through the restore.
            _isActive = false;

            Bonfire.Log.LogDebug("[ThreadStormSpawner] Thread Storm ended.");
        }
    }
}
