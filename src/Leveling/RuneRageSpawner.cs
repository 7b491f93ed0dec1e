/*
 * Casts a rune blast on a target. It spawns, three times at the target's position, the prefab from
 * the first SpawnObjectFromGlobalPool action of the "Blast Enemy" state in the hero's "Silk
 * Specials" FSM. The copies are spawned through the pool with the hero as owner and are not
 * tracked afterwards. A null target, a missing FSM or a missing prefab ends the cast with nothing
 * spawned.
 */
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    public static class RuneRageSpawner
    {
        public static void CastRuneRage(GameObject target)
        {
            if (target == null) return;
            
            Bonfire.Log.LogDebug("[RuneRageSpawner] Cast Rune Rage from " + target.name + ".");

            var hero = HeroController.instance.gameObject;
            
            // Open Hornet’s "Silk Specials" FSM:
            var silkSpecialsFSM = PlayMakerFSM.FindFsmOnGameObject(hero, "Silk Specials");
            if (silkSpecialsFSM == null)
            {
                Bonfire.Log.LogDebug("Could not find 'Silk Specials' FSM on Hornet.");
                return;
            }

            // In the 'Blast Enemy' state, there are three SpawnObjectFromGlobalPool calls.
            // We just grab the first one – that is the rune effect prefab.
            var prefab = GetPrefabAction(silkSpecialsFSM, "Blast Enemy", 0);
            if (prefab == null)
            {
                Bonfire.Log.LogDebug("Could not find prefab in 'Blast Enemy' state.");
                return;
            }

            var spawnPos = target.transform.position;
            var quaternion = Quaternion.identity;
            
            // Mimic that state’s SpawnFromPool(position, rotation, owner=hero).
            SpawnFromPool(prefab, spawnPos, quaternion, hero);
            SpawnFromPool(prefab, spawnPos, quaternion, hero);
            SpawnFromPool(prefab, spawnPos, quaternion, hero);
        }

        /// <summary>
        /// Only SpawnObjectFromGlobalPool actions advance the index, so other actions in the state
        /// are ignored when counting. Returns null when the state is missing or has fewer spawn
        /// actions than requested.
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
                    // The first SpawnObjectFromGlobalPool we hit is the one we want
                    if (index == spawnActionIndex)
                        return spawnAct.gameObject.Value;
                    index++;
                }
            }
            return null;
        }

        /// <summary>
        /// Within this method the owner is passed only to EnsurePooledInScene. The spawned copy is
        /// placed at position, then its rotation is replaced by the Euler angles of the given
        /// quaternion.
        /// </summary>
        private static GameObject SpawnFromPool(GameObject prefab, Vector3 position, Quaternion rotation,
            GameObject owner)
        {
            if (prefab == null) return null;

            // Ensure correct amount is pooled.
            PersonalObjectPool.EnsurePooledInScene(owner, prefab, 1, 
                createParents: true, trimExcess: false, shared: false);
            
            // Spawn a copy of the prefab into the scene at the given position.
            var go = prefab.Spawn(position);
            
            // Override the z-rotation with the given rotation.
            go.transform.eulerAngles = rotation.eulerAngles;
            
            return go;
        }
    }
}
