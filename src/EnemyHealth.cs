/*
 * Tracks live enemies by their HealthManager: the highest health seen for each, plus one collider
 * and one renderer used to tell whether the enemy is shown. UpdateHealthValues is meant to run
 * every frame with the frame's delta time. It drops dead, disabled or destroyed enemies from all
 * tables at once, raises stored maxima, and about once per second rescans the scene to add enemies
 * not yet tracked. ResetEnemyHpData empties everything and makes the next update rescan at once.
 */
using HarmonyLib;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.SceneManagement;

using System;
using System.Collections.Generic;

namespace BonfireSilksong
{
    public static class EnemyHealth
    {
        public static readonly Dictionary<HealthManager, float> EnemyMaxHp = new();
        public static readonly Dictionary<HealthManager, (int geo, int rosary, int shard, int roundGeo)> EnemyCurrencyBaseValues = new();

        private static readonly Dictionary<HealthManager, Collider2D> _enemyColliders = new();
        private static readonly Dictionary<HealthManager, Renderer> _enemyRenderers = new();
        private static readonly List<HealthManager> _toRemove = new();
        private static readonly List<HealthManager> _enemyTemp = new();

        private static float _checkTimer = 1f;

        /// <summary>
        /// Health at or above this value is never recorded as a maximum, neither when an enemy is
        /// added nor when it is updated.
        /// </summary>
        public const float HpResetSentinel = 90000f;

        /// <summary>
        /// Returns true when the enemy's tracked collider or renderer exists and is enabled.
        /// Enemies that are not tracked, or that have neither component, return false.
        /// </summary>
        public static bool IsEnabled(HealthManager hm)
        {
            if (hm == null) return false;
            if (_enemyColliders.TryGetValue(hm, out var coll) && coll != null && coll.enabled) return true;
            if (_enemyRenderers.TryGetValue(hm, out var rend) && rend != null && rend.enabled) return true;
            return false;
        }

        /// <summary>
        /// The health an enemy has when first seen becomes its stored maximum. An enemy whose
        /// health is at or above the sentinel is not tracked yet, and the once-per-second rescan
        /// keeps trying until its health drops below it.
        /// </summary>
        public static void AddEnemyHpData(HealthManager instance)
        {
            if (instance == null) return;
            if (EnemyMaxHp.ContainsKey(instance)) return;

            float hp = instance.hp;
            if (hp >= HpResetSentinel) return;

            bool isBossScene = BossSceneController.IsBossScene;

            EnemyMaxHp.Add(instance, hp);

            var col = instance.GetComponentInChildren<Collider2D>();
            if (col != null) _enemyColliders.Add(instance, col);

            var rend = instance.GetComponentInChildren<Renderer>();
            if (rend != null) _enemyRenderers.Add(instance, rend);

            Bonfire.Log.LogDebug($"[EnemyHealth] Added {instance.name}, id={instance.GetInstanceID()}, hp={hp}, boss={isBossScene}");
        }
        public static void UpdateHealthValues(float dt)
        {
            _toRemove.Clear();

            // The keys are copied first because UpdateMaxHPData writes into EnemyMaxHp, and
            // changing the dictionary while enumerating its keys would throw. Removals are also
            // collected and applied after the loop for the same reason.
            _enemyTemp.Clear();
            _enemyTemp.AddRange(EnemyMaxHp.Keys);

            foreach (var hm in _enemyTemp)
            {
                if (ShouldRemove(hm, printLogs: true)) _toRemove.Add(hm);
                else UpdateMaxHPData(hm);
            }

            foreach (var hm in _toRemove)
            {
                EnemyMaxHp.Remove(hm);
                EnemyCurrencyBaseValues.Remove(hm);
                _enemyColliders.Remove(hm);
                _enemyRenderers.Remove(hm);
            }

            // Example: starting at 1 with dt 0.4 per frame, the timer goes 0.6, 0.2, then -0.2, so
            // the third call rescans and resets the timer to 1 without carrying over the extra
            // 0.2.
            _checkTimer -= dt;
            if (_checkTimer <= 0f)
            {
                _checkTimer = 1f;
                RescanForMissing();
            }
        }

        public static void ResetEnemyHpData()
        {
            EnemyMaxHp.Clear();
            EnemyCurrencyBaseValues.Clear();
            _enemyColliders.Clear();
            _enemyRenderers.Clear();
            // A timer of zero makes the next UpdateHealthValues call rescan immediately, because
            // any non-negative dt leaves it at or below zero.
            _checkTimer = 0f;
            Bonfire.Log.LogDebug("[EnemyHealth] Reset all enemy hp data");
        }

        private static void RescanForMissing()
        {
            // With only a sort mode, FindObjectsByType returns active objects only. AddEnemyHpData
            // ignores enemies already tracked, so the rescan only adds new ones. Logging is turned
            // off so that dead enemies are not reported every second.
            var all = UnityEngine.Object.FindObjectsByType<HealthManager>(FindObjectsSortMode.None);
            foreach (var hm in all)
            {
                if (!ShouldRemove(hm, printLogs: false))
                    AddEnemyHpData(hm);
            }
        }

        private static bool ShouldRemove(HealthManager hm, bool printLogs)
        {
            // Unity's overloaded equality also treats destroyed objects as null, so enemies
            // destroyed since the last frame are removed here.
            if (hm == null) return true;

            bool shouldRemove = hm.isDead || !(hm.isActiveAndEnabled && hm.enabled) || hm.hp <= 0;

            if (shouldRemove && printLogs)
            {
                Bonfire.Log.LogDebug("[EnemyHealth]: Removed enemy " + hm.name);
                Bonfire.Log.LogDebug($"hp: {hm.hp}, id={hm.GetInstanceID()}, enabled: {hm.enabled}, " +
                        $"isActive: {hm.isActiveAndEnabled}, isDead: {hm.isDead}");
            }

             return shouldRemove;
        }

        /// <summary>
        /// Raises the stored maximum when current health is higher and never lowers it. For
        /// example, a stored 50 and a current 80 store 80, while a later 30 leaves 80.
        /// </summary>
        private static void UpdateMaxHPData(HealthManager hm)
        {
            if (!EnemyMaxHp.TryGetValue(hm, out float storedMax)) return;

            float currentHp = hm.hp;
            if (currentHp >= HpResetSentinel) return;

            if (currentHp > storedMax)
            {
                EnemyMaxHp[hm] = currentHp;
                Bonfire.Log.LogDebug($"[EnemyHealth] Update max hp for {hm.name}: {storedMax} -> {currentHp}");
            }
        }
    }
}
