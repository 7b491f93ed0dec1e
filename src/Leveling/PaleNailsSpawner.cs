/*
 * Casts three boss needles around the hero by reusing a prefab that the hero's "Silk Specials" FSM
 * spawns in its "BossNeedle Cast" state. CastPaleNails takes the first SpawnObjectFromGlobalPool
 * prefab of that state and spawns three copies from the pool at the hero's position. It then sends
 * each copy's "Control" FSM its own event. The spawned needles are kept in _activeNails so that
 * OnSceneLoaded, whose signature matches SceneManager.sceneLoaded, can recycle them all and empty
 * the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BonfireSilksong.Leveling
{
    public static class PaleNailsSpawner
    {
        private static List<GameObject> _activeNails = new List<GameObject>();
        
        public static void OnSceneLoaded(Scene oldScene, LoadSceneMode mode)
        {
            // Prevent nail spawning while going between area doors and such
            Bonfire.Log.LogDebug("Checking pale nails recycle");
            foreach (var nd in _activeNails)
            {
                if (nd is null) continue;

                nd.Recycle();
            }
            _activeNails.Clear();
        }
        
        public static void CastPaleNails()
        {
            Bonfire.Log.LogDebug("[NeedleSpellSpawner] Cast Pale Nails.");

            var hero = HeroController.instance.gameObject;
            // Nothing is spawned or recorded when the FSM or the prefab cannot be found; the
            // method just logs and returns.
            var silkSpecialsFSM = PlayMakerFSM.FindFsmOnGameObject(hero, "Silk Specials");
            if (silkSpecialsFSM == null)
            {
                Bonfire.Log.LogDebug("Could not find 'Silk Specials' FSM on Hornet.");
                return;
            }
            
            // Silk Specials → "BossNeedle Cast" is the first state that spawns a prefab.
            // In that state, look for the first SpawnObjectFromGlobalPool action...
            var prefab = GetPrefabAction(silkSpecialsFSM, "BossNeedle Cast", 0);
            if (prefab == null)
            {
                Bonfire.Log.LogDebug("Could not find prefab in 'BossNeedle Cast' state.");
                return;
            }

            var spawnPos = hero.transform.position;
            var quaternion = Quaternion.identity;

            // Hornet's helper:
            var topNail = SpawnFromPool(prefab, spawnPos, quaternion, hero);
            var middleNail = SpawnFromPool(prefab, spawnPos, quaternion, hero);
            var bottomNail = SpawnFromPool(prefab, spawnPos, quaternion, hero);

            // Add them to the pale nails list
            _activeNails.Add(topNail);
            _activeNails.Add(middleNail);
            _activeNails.Add(bottomNail);
            
            // Trigger each nail’s own FSM:
            TriggerEvent(topNail, "Control", "TOP1");
            TriggerEvent(middleNail, "Control", "MID1");
            TriggerEvent(bottomNail, "Control", "BOT1");
        }
        
        /// <summary>
        /// Counts only SpawnObjectFromGlobalPool actions, so other action types do not move the
        /// index. In a state holding Wait, Spawn A, SetPosition, Spawn B, index 1 returns B's
        /// prefab. Returns null when the state is missing or has too few spawn actions.
        /// </summary>
        private static GameObject GetPrefabAction(PlayMakerFSM fsm, string stateName, int spawnActionIndex)
        {
            var state = fsm.Fsm.GetState(stateName);
            if (state == null) return null;

            var index = 0;
            foreach (var action in state.Actions)
            {
                if (action is HutongGames.PlayMaker.Actions.SpawnObjectFromGlobalPool spawnAct)
                {
                    if (index == spawnActionIndex)
                        return spawnAct.gameObject.Value;
                    index++;
                }
            }
            return null;
        }

        // Hornet’s usual "SpawnFromPool" wrapper
        private static GameObject SpawnFromPool(GameObject prefab, Vector3 position, Quaternion rotation,
            GameObject owner)
        {
            if (prefab == null) return null;
            
            // Ensure correct amount is pooled.
            PersonalObjectPool.EnsurePooledInScene(owner, prefab, 1, 
                createParents: true, trimExcess: false, shared: false);
            
            // The pool places the copy at the position only. Rotation is set afterwards from the
            // quaternion's Euler angles, which for the identity used here are zero on every axis.
            var go = prefab.Spawn(position);
            
            // Hornet sets eulerAngles from her rotation param:
            go.transform.eulerAngles = rotation.eulerAngles;
            return go;
        }

        // Helper to send an FSM event on the spawned prefab
        private static void TriggerEvent(GameObject go, string fsmName, string eventName)
        {
            // A null object is ignored silently, so a failed spawn does not stop the other nails
            // from being triggered.
            if (go == null) return;
            var fsm = PlayMakerFSM.FindFsmOnGameObject(go, fsmName);
            if (fsm == null)
            {
                Bonfire.Log.LogDebug($"No FSM '{fsmName}' found on {go.name}");
                return;
            }
            fsm.Fsm.Event(eventName);
        }
    }
}
