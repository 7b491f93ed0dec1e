/*
 * Moves the player from a bench to the bench of a chosen map pin in two steps.
 * PrepareTeleportLocation reads the pin's scene through reflection, picks a destination scene and
 * respawn marker from SceneTeleportMap plus per-scene overrides, applies progress checks, and on
 * success writes the destination to PlayerData's temporary respawn fields. TeleportToBench then
 * triggers the game's respawn. It does not check that a destination was prepared, so call it only
 * after PrepareTeleportLocation returns true.
 */
using System;
using System.Linq;
using System.Reflection;
using BonfireSilksong.Leveling;
using UnityEngine;

namespace BonfireSilksong.Teleport {
    public class BenchTeleport {
        internal static bool IsBenchTeleporting = false;
        
        /// <summary>
        /// The null-forgiving operator hides a missing member: if a field name does not exist, the
        /// FieldInfo is null and the first GetValue or SetValue call throws.
        /// </summary>
        public static readonly FieldInfo ActivePinsField = typeof(MapPin).GetField(
            "_activePins",
            BindingFlags.Static | BindingFlags.NonPublic
        )!;

        private static readonly FieldInfo ParentSceneField = typeof(MapPin).GetField(
            "parentScene",
            BindingFlags.Instance | BindingFlags.NonPublic
        )!;
        private static readonly FieldInfo NeedFirstFadeInField = typeof(GameManager).GetField(
            "needFirstFadeIn",
            BindingFlags.Instance | BindingFlags.NonPublic
        )!;

        public static bool PrepareTeleportLocation(MapPin closestPin) {
            Bonfire.Log.LogDebug("[BenchTeleport] Prepare teleport location");
            if (closestPin == null || !CanTeleport())
                return false;

            GameMapScene parentScene = (GameMapScene)ParentSceneField.GetValue(closestPin)!;
            if (parentScene == null){
                Bonfire.Log.LogError("parentScene is null!");
                return false;
            }

            var pd = PlayerData.instance!;
            var targetScene = parentScene!.Name;
            Bonfire.Log.LogDebug($" - Teleport target scene: {targetScene}");

            var teleportMap = SceneTeleportMap.GetTeleportMap();
            if (teleportMap == null){
                Bonfire.Log.LogError("SceneTeleportMap is null!");
                return false;
            }

            string? destinationScene = null;
            string? destinationMarker = null;
            int destinationType = 1;

            // --- GENERIC EXIT FINDER ---
            if (teleportMap.TryGetValue(targetScene, out var sceneInfo)){
                // An exact entry is used only when it has a respawn point named exactly RestBench
                // or TrapBench, plus at least one gate whose name starts with left, right, top or
                // bot.
                destinationMarker = sceneInfo.RespawnPoints.FirstOrDefault(p => p == "RestBench" || p == "TrapBench");
                
                if (!string.IsNullOrEmpty(destinationMarker) && 
                    sceneInfo.TransitionGates.Any(t => t.StartsWith("left") || t.StartsWith("right") || t.StartsWith("top") || t.StartsWith("bot"))){
                    destinationScene = targetScene;
                }
            }

            // As a fallback, any key that is a prefix of the target, or that starts with the
            // target, counts as a match, and that includes the target's own key. Later matches
            // overwrite earlier ones. Only an entry with a directional gate replaces them, and it
            // replaces the scene and the marker together; the marker becomes null if that entry
            // has no point containing Bench. For example, Dust_11_right matches the key Dust_11.
            if (string.IsNullOrEmpty(destinationScene)){
                foreach (var kvp in teleportMap){
                    bool prefixMatch = targetScene.StartsWith(kvp.Key) || kvp.Key.StartsWith(targetScene);
                    
                    if (prefixMatch){
                        if (kvp.Value.TransitionGates.Any(t => 
                            t.StartsWith("left") || t.StartsWith("right") || 
                            t.StartsWith("top") || t.StartsWith("bot")))
                        {
                            destinationScene = kvp.Key;
                            destinationMarker = kvp.Value.RespawnPoints.FirstOrDefault(p => p.Contains("Bench"));
                        }
                    }
                }
            }

            // These overrides run after the search and take precedence over it. For Slab_16_bench,
            // only the marker changes and the scene found by the search is kept.
            switch (targetScene){
                case "Slab_16_bench":
                    destinationMarker = "RestBench (1)"; 
                    break;
                case "Bellshrine_Enclave":
                    if (pd.blackThreadWorld){
                        destinationScene = "Song_Enclave";
                        destinationMarker = "RestBench";
                    }
                    break;
                // Clearing both values makes the method fail at the empty-destination check below,
                // so this bench is blocked while those conditions hold.
                case "Dust_11_right":
                    if (pd.blackThreadWorld && !pd.silkFarmAbyssCoresCleared && pd.permadeathMode == GlobalEnums.PermadeathModes.Off){
                        destinationScene = null;
                        destinationMarker = null;
                    }
                    break;
                case "Abyss_03_bell_fixed":
                    // The flag is set before AbyssChecks runs, so that check does not reject this
                    // target. It stays set even if a later check returns false.
                    if (!Bonfire.Instance.Status.VisitedAbyssSecondTime)
                        Bonfire.Instance.Status.VisitedAbyssSecondTime = true;
                    destinationScene = "Room_Diving_Bell_Abyss_Fixed";
                    destinationMarker = "RestBench";
                    break;
            }

            if (!AbyssChecks(targetScene))
                return false;

            if (pd.CurrentCrestID == "Cloakless" && !pd.slab_cloak_battle_completed && GameManager.instance.GetCurrentMapZoneEnum() == GlobalEnums.MapZone.CITADEL){
                return false;
            }

            if (string.IsNullOrEmpty(destinationScene) || string.IsNullOrEmpty(destinationMarker)){
                Bonfire.Log.LogError($"Couldn't determine respawn destination.");
                return false;
            }

            Bonfire.Log.LogDebug($" - Respawn > Scene: {destinationScene}, Marker: {destinationMarker}, Type: {destinationType}");

            pd.tempRespawnScene = destinationScene;
            pd.tempRespawnMarker = destinationMarker;
            pd.tempRespawnType = destinationType;
            return true;
        }

        /// <summary>
        /// Compares the saved PlayerData.respawnScene with the target. Before completedAbyssAscent,
        /// a respawn inside an Abyss_ scene allows only Abyss_ targets. After the ascent, Abyss_
        /// targets stay blocked until VisitedAbyssSecondTime is set.
        /// </summary>
        public static bool AbyssChecks(string targetScene){
            if (PlayerData.instance.respawnScene.Contains("Abyss_") && !targetScene.Contains("Abyss_") && !PlayerData.instance.completedAbyssAscent)
                return false;
            else if (targetScene.Contains("Abyss_") && PlayerData.instance.completedAbyssAscent && !Bonfire.Instance.Status.VisitedAbyssSecondTime)
                return false;
            
            return true;
        }

        public static void TeleportToBench() {
            if (!CanTeleport())
                return;

            var gm = GameManager.instance!;
            IsBenchTeleporting = true; 
            NeedFirstFadeInField.SetValue(gm, true);
            gm.hero_ctrl!.cState.dead = true;
            Bonfire.Log.LogDebug("[BenchTeleport] Calling ReadyForRespawn to teleport");
            gm.ReadyForRespawn(false);
        }

        /// <summary>
        /// Adds up local positions from the pin upward, scaling by each parent's localScale. It
        /// stops below the first ancestor whose name starts with Game_Map_Hornet, or at the root.
        /// Rotation is ignored and z is dropped. For example, a pin at (2, 3) under a parent at
        /// (10, 0) with scale (0.5, 0.5) gives (11, 1.5).
        /// </summary>
        public static Vector2 GetBenchPinPositionInMapSpace(MapPin pin) {
            var pos = pin.transform.localPosition;

            for (var parent = pin.transform.parent; parent != null && !parent.gameObject.name.StartsWith("Game_Map_Hornet"); parent = parent.parent) {
                pos = Vector3.Scale(pos, parent.localScale) + parent.localPosition;
            }

            return new Vector2(pos.x, pos.y);
        }

        /// <summary>
        /// DebugTeleport skips both the fast-travel unlock and the at-bench requirement. A missing
        /// GameManager or a memory scene still blocks teleporting.
        /// </summary>
        private static bool CanTeleport() {
            var bonfire = Bonfire.Instance;
            if (bonfire == null || 
                (!GlobalStat.CheckFastTravelCondition 
                 && !bonfire.Status.DebugTeleport))
                return false;
            
            if (GameManager.instance == null || GameManager.instance.IsMemoryScene())
                return false;

            return PlayerData.instance.atBench || bonfire.Status.DebugTeleport;
        }
    }
}
