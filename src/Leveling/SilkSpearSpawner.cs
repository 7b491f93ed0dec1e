/*
 * Throws the hero's existing "Needle Throw" child as a silk spear and adds the throw's visual
 * effect. The needle object is located under the hero and restarted by toggling it inactive and
 * active. It is then pushed horizontally at 30 units per second in the direction the hero faces.
 * The effect prefab comes from the first SpawnObjectFromGlobalPool action of the "Start Throw"
 * state in the hero's "Silk Specials" FSM, and is spawned from the pool at the hero's position.
 */
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    public static class SilkSpearSpawner
    {
        public static void CastSilkSpear()
        {
            Bonfire.Log.LogDebug("[SilkSpearSpawner] Cast Silk Spear.");

            var hero = HeroController.instance.gameObject;

            // Look for the "Needle Throw" child under Hornet.
            var needleTransform = hero.transform.Find("Needle Throw")
                                  ?? FindDeepChild(hero.transform, "Needle Throw");

            if (needleTransform == null)
            {
                Bonfire.Log.LogDebug("Could not find 'Needle Throw' object.");
                return;
            }

            var needleGO = needleTransform.gameObject;

            // Reset state
            needleGO.SetActive(false);
            needleGO.SetActive(true);

            // Figure out which way Hornet faces (based on localScale.x)
            var xDir = hero.transform.localScale.x >= 0f ? 1f : -1f;

            // Give it a horizontal impulse
            const float force = 30f;
            // Without a Rigidbody2D the needle is still reactivated but gets no push.
            var rb = needleGO.GetComponent<Rigidbody2D>();
            if (rb != null)
                rb.linearVelocity = new Vector2(force * xDir, 0f);

            // Spawn the visual effect:
            //    That comes from:
            //      - Silk Specials FSM → "Start Throw" state
            //      - The first SpawnObjectFromGlobalPool action

            // Open Hornet’s Silk Specials FSM:
            var silkSpecialsFSM = PlayMakerFSM.FindFsmOnGameObject(hero, "Silk Specials");
            if (silkSpecialsFSM == null)
            {
                Bonfire.Log.LogDebug("Could not find 'Silk Specials' FSM on Hornet.");
                return;
            }

            // In the 'Start Throw' state, grab the first SpawnObjectFromGlobalPool action:
            var junctionPrefab = GetPrefabAction(silkSpecialsFSM, "Start Throw", 0);
            if (junctionPrefab == null)
            {
                Bonfire.Log.LogDebug("Could not find prefab in 'Start Throw' state.");
                return;
            }

            // Spawn that effect at Hornet’s position (like Hornet does).
            var spawnPos = hero.transform.position;
            SpawnFromPool(junctionPrefab, spawnPos, Quaternion.identity, hero);
        }
        
        /// <summary>
        /// Depth-first search that returns the first match. A child's whole subtree is searched
        /// before its next sibling, and the result is null when no descendant has the name.
        /// </summary>
        private static Transform FindDeepChild(Transform parent, string name)
        {
            foreach (Transform t in parent)
            {
                if (t.name == name) return t;
                var result = FindDeepChild(t, name);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>
        /// The index counts only SpawnObjectFromGlobalPool actions, so 0 means the first spawn
        /// action even if other actions come before it. Returns null when the state or that action
        /// is missing.
        /// </summary>
        private static GameObject GetPrefabAction(PlayMakerFSM fsm, string stateName, int spawnActionIndex)
        {
            var state = fsm.Fsm.GetState(stateName);
            if (state == null) return null;

            var spawnCount = 0;
            foreach (var action in state.Actions)
            {
                if (action is HutongGames.PlayMaker.Actions.SpawnObjectFromGlobalPool spawnAct)
                {
                    // If this is the “n-th” spawn action, return its prefab:
                    if (spawnCount == spawnActionIndex)
                        return spawnAct.gameObject.Value;
                    spawnCount++;
                }
            }
            return null;
        }

        private static GameObject SpawnFromPool(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner)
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
