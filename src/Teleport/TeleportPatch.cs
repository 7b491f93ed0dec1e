/*
 * Fast-travel arrival is handled in two steps, both gated by the shared IsBenchTeleporting flag.
 * CheckMarkerValidity runs while the hero respawns: it picks an active marker in a loaded scene,
 * either the requested one or a fallback, and writes its name into player data. HandleArrival
 * reads respawnMarkerName and has that marker's "Bench Control" FSM set the spawn. It then raises
 * the hero's entering-scene event, saves the game and clears the flag.
 */
using System.Linq;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using static BonfireSilksong.Teleport.BenchTeleport;

namespace BonfireSilksong.Teleport;

// This class is responsible for patching the teleport process to ensure that the player spawns at the correct marker
// and that the game state is updated accordingly. It handles the following:
// - Setting the respawn marker to the one at the target bench
// - Updating the spawn location in the game
// - Saving the game state after teleporting
public static class TeleportPatch
{
    public static void HandleArrival(HeroController instance)
    {
        // Ordinary scene arrivals pass through untouched; only a pending bench teleport continues.
        if (!IsBenchTeleporting) return;

        Bonfire.Log.LogDebug("[TeleportPatch] Set spawn location");
        Bonfire.Log.LogDebug($" - gravity: {HeroController.instance.IsGravityApplied}");

        // Find the marker used as respawn destination
        var respawnMarker = RespawnMarker.Markers.FirstOrDefault(r => r.gameObject != null
                                                         && r.gameObject.activeInHierarchy
                                                         && r.name == PlayerData.instance.respawnMarkerName);

        if (respawnMarker != null)
        {
            // Tell the bench FSM to set spawn
            var benchFsm = FSMUtility.LocateFSM(respawnMarker.gameObject, "Bench Control");
            // A marker with no "Bench Control" FSM is skipped silently, and the save below still
            // runs.
            benchFsm?.SetState("Set Spawn Location");
            // The state is forced first so that the OVERRIDE event is handled from "Set Spawn
            // Location".
            benchFsm?.SendEventSafe("OVERRIDE");

            Bonfire.Log.LogDebug("- Updated spawn location");
        }
        else
        {
            Bonfire.Log.LogDebug("- Failed to update spawn location");
        }

        // Handle hero logic and save the game as if we were using the bench
        instance.proxyFSM.SendEventSafe("HeroCtrl-EnteringScene");
        
        GameManager.instance.SaveGame(null);
        // Clearing the flag turns both handlers into no-ops until the next bench teleport sets it
        // again.
        IsBenchTeleporting = false;
    }

    // This method checks if the destination marker for the teleport is valid. We can usually bypass
    // this step, but in rare cases when coming from a different subarea, we need to ensure that we can
    // respawn at the destination marker. If it doesn't exist, we select a bench or death marker as a
    // fallback.
    public static void CheckMarkerValidity(GameManager instance)
    {
        // Both conditions must hold: a bench teleport is pending and the game manager is
        // respawning the hero.
        if (!IsBenchTeleporting || !instance.RespawningHero) return;

        var scene  = instance.playerData.tempRespawnScene;
        var marker = instance.playerData.tempRespawnMarker;
        
        Bonfire.Log.LogDebug($"[TeleportPatch] EnterHero: scene={scene}, marker={marker}");

        // Objects in "DontDestroyOnLoad" persist across scenes, so they are excluded and only
        // markers of the loaded area count.
        var candidate = RespawnMarker.Markers.Where(r => r.gameObject != null
                                               && r.gameObject.scene.name != "DontDestroyOnLoad"
                                               && r.gameObject.activeInHierarchy).ToList();

        var found = candidate.FirstOrDefault(r => r.name == marker);

        if (found != null)
        {
            // Only the persistent name needs updating here, since tempRespawnMarker already holds
            // this marker.
            instance.playerData.respawnMarkerName = marker;
            Bonfire.Log.LogDebug("Destination marker exists.");
        }
        else
        {
            // Marker missing, try bench or death marker
            Bonfire.Log.LogWarning("Marker missing, selecting fallback...");
            // Priority is any name containing "Bench", then the exact death marker, then the first
            // active candidate. With no candidates, found stays null and player data is left
            // unchanged.
            found = candidate.FirstOrDefault(r => r.name.Contains("Bench")) ??
                    candidate.FirstOrDefault(r => r.name == "Death Respawn Marker") ??
                    candidate.FirstOrDefault();

            if (found != null)
            {
                // Both names are overwritten so the temporary and persistent respawn targets agree
                // on the fallback.
                instance.playerData.tempRespawnMarker = found.name;
                instance.playerData.respawnMarkerName = found.name;
                Bonfire.Log.LogDebug($"Fallback marker = {found.name}");
            }
        }
    }

    public static bool BlockedInputInFastTravelScreen()
    {
        return TeleportGUI.FastTravelDisplay;
    }
}
