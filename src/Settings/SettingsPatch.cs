/*
 * Game rules changed by the settings window. Sprintmaster races run slower while
 * EasierSprintmasterRaces is on. Entering a crest chapel records the visit in the player's status;
 * once a chapel is visited and its crest is unlocked (for example through the crest unlock
 * settings), the PlayerData bool tests run inside that chapel are skipped so its doors stay open.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BonfireSilksong.Settings
{
    public static class SettingsPatch
    {
        /// <summary>Share of the normal race speed kept by the easier races.</summary>
        public const float EasierRaceSpeedFactor = 0.8f;

        /// <summary>Crest chapel scenes and the crest each one grants.</summary>
        public static readonly Dictionary<string, string> CrestChapelScenes = new()
        {
            ["Chapel_Wanderer"] = "Wanderer",
            ["Chapel_Reaper"] = "Reaper",
            ["Chapel_Architect"] = "Toolmaster",
        };

        public static void RegisterCrestChapelScenes(string sceneName)
        {
            if (sceneName == null || !CrestChapelScenes.TryGetValue(sceneName, out var crest)) return;
            var status = Bonfire.Instance.Status;
            switch (crest)
            {
                case "Wanderer": status.VisitedWandererChapel = true; break;
                case "Reaper": status.VisitedReaperChapel = true; break;
                case "Toolmaster": status.VisitedArchitectChapel = true; break;
            }
            Bonfire.Log.LogDebug($"[SettingsPatch] Visited {crest} chapel ({sceneName})");
        }

        public static float MakeSprintmasterRaceEasier(float currentBaseSpeed)
        {
            if (!Bonfire.Instance.Status.EasierSprintmasterRaces) return currentBaseSpeed;
            return currentBaseSpeed * EasierRaceSpeedFactor;
        }

        /// <summary>
        /// True when the test runs in a visited crest chapel whose crest is unlocked; the test is
        /// then skipped and the chapel door stays open.
        /// </summary>
        public static bool CheckIfCrestChapelDoorOpen(PlayerDataBoolTest action)
        {
            if (action == null) return false;
            string scene = SceneManager.GetActiveScene().name;
            if (scene == null || !CrestChapelScenes.TryGetValue(scene, out var crestName)) return false;
            var status = Bonfire.Instance.Status;
            bool visited = crestName switch
            {
                "Wanderer" => status.VisitedWandererChapel,
                "Reaper" => status.VisitedReaperChapel,
                _ => status.VisitedArchitectChapel,
            };
            var crest = Resources.FindObjectsOfTypeAll<ToolCrest>().FirstOrDefault(c => c.name == crestName);
            return visited && crest != null && crest.IsUnlocked;
        }
    }
}
