/*
 * Spawns cogfly companions at the hero from the object pool. It borrows the throw prefab of the
 * "Cogwork Flier" tool, read through reflection from the tool's usage options. Every spawned
 * object goes into _activeCogflies, whose size is capped by _maxCogflies. SpawnCogflies tops the
 * list up to that cap, and DespawnAllCogflies cleans up and empties it. SetCogflySpawnLimit
 * changes the cap but does not remove cogflies that are already alive.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    public static class CogflySpawner
    {
        private static readonly List<GameObject> _activeCogflies = new List<GameObject>();
        private const int CogflyDefaultMaxValue = 1;
        private static int _maxCogflies = CogflyDefaultMaxValue;
        
        /// <summary>
        /// Both fields must exist under these exact names for the GetValue calls in SpawnCogfly to
        /// work.
        /// </summary>
        private static readonly FieldInfo _usageOptionsField = typeof(ToolItemBasic)
            .GetField("usageOptions", BindingFlags.NonPublic | BindingFlags.Instance);

        // In ToolItem.UsageOptions:
        private static readonly FieldInfo _throwPrefabField = typeof(ToolItem.UsageOptions)
            .GetField("ThrowPrefab", BindingFlags.Public | BindingFlags.Instance);

        /// <summary>
        /// Pruning relies on Unity's overloaded ==, so destroyed cogflies as well as deactivated
        /// ones free their slots.
        /// </summary>
        public static void SpawnCogflies()
        {
            // Remove any destroyed entries
            _activeCogflies.RemoveAll(c => c == null || !c.activeInHierarchy);
            // The loop below runs _maxCogflies times, but SpawnCogfly rechecks the cap each time,
            // so only the free slots are filled. With a cap of 3 and 1 alive, two spawn and the
            // third attempt is refused.
            if (_activeCogflies.Count >= _maxCogflies) return;
            
            // Fill up to the max
            for (var i = 0; i < _maxCogflies; i++) SpawnCogfly();
        }

        public static void DespawnAllCogflies()
        {
            if (_activeCogflies.Count <= 0) return;

            foreach (var fly in _activeCogflies)
            {
                if (fly == null || !fly.activeInHierarchy) continue;

                // Prefer their own cleanup if available
                var hatchling = fly.GetComponent<ClockworkHatchling>();
                if (hatchling != null) hatchling.ClearEffects();
                else fly.Recycle();               // generic pool return
            }

            // The list is emptied even of entries skipped above, so null or inactive cogflies are
            // simply forgotten.
            _activeCogflies.Clear();
        }
        public static void SetCogflySpawnLimit(int limit = CogflyDefaultMaxValue)
        {
            // Any limit below 1 falls back to the default, so 0 or -2 both give a cap of 1.
            if (limit < 1)
            {
                _maxCogflies = CogflyDefaultMaxValue;
            }
            else
            {
                _maxCogflies = limit;
            }
            
            Bonfire.Log.LogDebug($"[CogflySpawner] Max cogflies set to {_maxCogflies}.");
        }
        
        /// <summary>
        /// Returns false after logging at each failure point; SpawnCogflies ignores the result and
        /// moves on to its next attempt.
        /// </summary>
        private static bool SpawnCogfly()
        {
            Bonfire.Log.LogDebug("[CogflySpawner] Spawning Cogfly.");

            if (_activeCogflies.Count >= _maxCogflies)
            {
                Bonfire.Log.LogDebug($"Max cogflies ({_maxCogflies}) reached, cannot to spawn another.");
                return false;
            }
            
            // 1) Find the tool
            var cogflyTool = ToolItemManager.GetToolByName("Cogwork Flier");
            if (cogflyTool == null)
            {
                Bonfire.Log.LogDebug("Tool 'Cogwork Flier' not found.");
                return false;
            }
            
            // 2) Get its usageOptions
            var options = (ToolItem.UsageOptions)_usageOptionsField.GetValue(cogflyTool);

            var throwPrefab = (GameObject)_throwPrefabField.GetValue(options);
            if (throwPrefab == null)
            {
                Bonfire.Log.LogDebug("ThrowPrefab was null.");
                return false;
            }

            // 3) Spawn the ClockworkHatchling prefab at the hero's position
            var heroGO = HeroController.instance.gameObject;
            var spawnPos = heroGO.transform.position;

            // Ensure correct amount is pooled.
            PersonalObjectPool.EnsurePooledInScene(heroGO, throwPrefab, 1, 
                createParents: true, trimExcess: false, shared: false);

            // Spawn it using the pool manager
            var newCogfly = throwPrefab.Spawn(spawnPos);
            
            // Only a successful spawn is recorded, so this list is what counts against the cap on
            // later calls.
            _activeCogflies.Add(newCogfly);
            return true;
        }
    }
}
