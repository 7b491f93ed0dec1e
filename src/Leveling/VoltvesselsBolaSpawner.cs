/*
 * Spawns the throw prefab of the Lightning Rod tool at a target's position. Two reflection
 * handles, resolved once when the class is first used, read the tool's non-public on-state and
 * then that state's usage options to reach the prefab. The prefab is registered in the hero's
 * object pool before it is spawned.
 */
using System.Reflection;
using HutongGames.PlayMaker;
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    public static class VoltvesselsBolaSpawner
    {
        /// <summary>
        /// The on-state's type is reached by name as the nested State type, so both fields are read
        /// through reflection rather than directly.
        /// </summary>
        private static readonly FieldInfo _onStateField = typeof(ToolItemToggleState)
            .GetField("onState", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

        private static readonly FieldInfo _usageField = typeof(ToolItemToggleState)
            .GetNestedType("State", BindingFlags.NonPublic | BindingFlags.Public)
            .GetField("Usage", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

        public static void SpawnBola(GameObject target)
        {
            if (target == (GameObject)null)
                return;

            ToolItem tool = ToolItemManager.GetToolByName("Lightning Rod");
            if (tool == (ToolItem)null)
            {
                Bonfire.Log.LogDebug("Tool 'Lightning Rod' not found.");
                return;
            }

            ToolItemToggleState toolState = tool as ToolItemToggleState;
            object onState = _onStateField.GetValue(toolState);
            // The usage options come from the on-state, so the prefab used is the one set for that
            // state.
            ToolItem.UsageOptions usage = (ToolItem.UsageOptions)_usageField.GetValue(onState);
            GameObject prefab = usage.ThrowPrefab;

            if ((Object)prefab == (Object)null)
            {
                Bonfire.Log.LogDebug("Bola ThrowPrefab was null.");
                return;
            }

            GameObject player = HeroController.instance.gameObject;
            
            Vector3 position = target.transform.position;

            // Ensure the prefab is pooled in the player's scene
            PersonalObjectPool.EnsurePooledInScene(player, prefab);

            // Spawned at the position read before pooling; the result is only logged and not
            // returned to the caller.
            GameObject spawnedBola = prefab.Spawn(position);

            Bonfire.Log.LogDebug($"Spawned: {spawnedBola?.name}, active={spawnedBola?.activeInHierarchy}");
        }
    }

}
