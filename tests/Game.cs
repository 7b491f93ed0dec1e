// Starts the plug-in once through the example host's world and drives it for the tests.
using System;
using System.IO;
using System.Linq;
using BonfireSilksong;
using BonfireSilksong.Leveling;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    private static Bonfire _plugin;
    public static string ConfigDir = Path.Combine(Path.GetTempPath(), "bonfire-tests-" + Environment.ProcessId);

    /// <summary>Fresh player data and status in scene Tut_01, off the bench.</summary>
    public static Bonfire Start()
    {
        if (_plugin == null)
        {
            GameWorld.Create();
            _plugin = GameWorld.LoadPlugin(ConfigDir);
        }
        PlayerData.instance = new PlayerData { geo = 2000, silk = 5, respawnScene = "Tut_01", respawnMarkerName = "RestBench", HasAnyMap = true, hasPinBench = true, defeatedBellBeast = true };
        Bonfire.Instance.Status = new PlayerStatus();
        // No relic is deposited; the scene load below refreshes the plug-in's relic count.
        foreach (var relic in Resources.FindObjectsOfTypeAll<CollectableRelic>()) relic.SavedData.IsDeposited = false;
        IntelligenceStat.DisableWeaverAura();
        WisdomStat.BlockSummons = LevelingPatch.Taunted = false;
        SceneManager.LoadScene("Tut_01");
        EngineLoop.Frame();
        return _plugin;
    }

    public static void Frames(int n = 2) { for (int i = 0; i < n; i++) EngineLoop.Frame(); }

    public static void Press(params KeyCode[] keys) { Input.Press(keys); EngineLoop.Frame(); }

    /// <summary>Clicks the first enabled button or toggle whose text starts with the label.</summary>
    public static bool Click(string label)
    {
        var control = GUI.Drawn.FirstOrDefault(c => c.Kind != "Label" && c.Enabled && c.Text.Trim().StartsWith(label));
        if (control == null) return false;
        Input.ClickAt(control.ScreenRect.center);
        Frames();
        return true;
    }

    public static void SitAtBench(bool on = true) { PlayerData.instance.atBench = on; Frames(); }

    public static HealthManager Enemy(string name) =>
        UnityEngine.Object.FindObjectsByType<HealthManager>(FindObjectsSortMode.None).First(h => h.name == name);

    /// <summary>One needle strike of the hero on the enemy; returns the damage dealt.</summary>
    public static int Strike(HealthManager enemy)
    {
        int before = enemy.hp;
        GameWorld.Hitbox().DoDamage(enemy.gameObject);
        return before - enemy.hp;
    }
}
