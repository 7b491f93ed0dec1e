// The game's part of the example host: the persistent game objects (game manager, hero, cameras,
// inventory) and the content of the scenes it can load. Shared with the tests.
using System.IO;
using System.Reflection;
using BepInEx;
using BonfireSilksong;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameWorld
{
    /// <summary>Does the loader's part: the plug-in's folder and config, then Bonfire on a GameObject.</summary>
    public static Bonfire LoadPlugin(string configDir)
    {
        Paths.PluginPath = Path.GetDirectoryName(typeof(Bonfire).Assembly.Location);
        Paths.ConfigPath = configDir;
        Directory.CreateDirectory(configDir);
        var loader = new GameObject("BepInEx_Manager");
        Object.DontDestroyOnLoad(loader);
        return loader.AddComponent<Bonfire>();
    }

    /// <summary>Does the game's part: player data, game manager, hero, cameras and scene content.</summary>
    public static void Create(int rosaries = 2000)
    {
        PlayerData.instance = new PlayerData { geo = rosaries, silk = 5, respawnScene = "Tut_01", respawnMarkerName = "RestBench", HasAnyMap = true, hasPinBench = true, defeatedBellBeast = true, BelltownHouseUnlocked = true, BelltownHouseVisited = true };
        var gmObject = Persistent("_GameManager");
        var inventory = gmObject.AddComponent<PlayMakerFSM>();
        inventory.FsmName = "Inventory Control";
        inventory.Fsm.States.AddRange(new[] {
            new FsmState { Name = "Closed", Transitions = new[] { new FsmTransition { EventName = "OPEN", ToState = "Opened" } } },
            new FsmState { Name = "Opened", Transitions = new[] { new FsmTransition { EventName = "BACK", ToState = "Closed" } } } });
        inventory.SetState("Closed");
        var gm = gmObject.AddComponent<GameManager>();
        gm.inventoryFSM = inventory;
        gm.inputHandler = gmObject.AddComponent<InputHandler>();
        gm.AudioManager = gmObject.AddComponent<AudioManager>();
        var cams = Persistent("_GameCameras").AddComponent<GameCameras>();
        GameCameras.instance = cams;
        cams.silkSpool = cams.gameObject.AddComponent<SilkSpool>();
        gm.gameCams = cams;
        Persistent("Main Camera").tag = "MainCamera";
        Persistent("Main Camera").AddComponent<Camera>();
        var hero = Persistent("Hero_Hornet");
        hero.tag = "Player";
        hero.AddComponent<SpriteFlash>();
        gm.hero_ctrl = hero.AddComponent<HeroController>();
        gm.hero_ctrl.takeHitBlackHealthNullifyPrefab = Prefab("Hit Nullify Effect");
        gm.hero_ctrl.luckyDiceShieldEffectPrefab = Prefab("Lucky Dice Shield Effect");
        gm.hero_ctrl.takeHitDoubleBlackThreadEffectPrefab = Prefab("Double Black Thread Effect");
        var cogfly = Prefab("Cogfly");
        cogfly.AddComponent<ClockworkHatchling>();
        var flier = new ToolItemBasic { name = "Cogwork Flier", Type = ToolItemType.Blue };
        ((ToolItem.UsageOptions)typeof(ToolItemBasic).GetField("usageOptions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(flier)).ThrowPrefab = cogfly;
        gm.gameMap = Persistent("Game_Map_Hornet").AddComponent<GameMap>();
        foreach (var (scene, area) in new[] { ("Tut_01", new Vector3(0, 0, 0)), ("Tut_03", new Vector3(3, 1, 0)) })
        {
            var mapScene = new GameObject(scene).AddComponent<GameMapScene>();
            mapScene.transform.SetParent(gm.gameMap.transform);
            var pin = new GameObject("Bench Pin");
            pin.transform.SetParent(mapScene.transform);
            pin.transform.localPosition = area;
            pin.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "pin_bench" };
            pin.AddComponent<MapPin>();
            SceneTeleportMap.Map[scene] = new SceneTeleportMap.SceneInfo { TransitionGates = { "right1" }, RespawnPoints = { "RestBench" } };
        }
        foreach (var crest in new[] { "Hunter_v3", "Wanderer", "Reaper", "Warrior", "Witch", "Toolmaster", "Spell" })
            new ToolCrest { name = crest, IsUnlocked = crest == "Hunter_v3", Slots = new ToolCrest.SlotInfo[] { new() { IsLocked = true }, new() } };
        foreach (var relic in new[] { "R Seal Chit", "R Weaver Record", "R Ancient Egg" })
            new CollectableItemRelicType { name = relic };
        new CollectableItem { name = "Silk Grub", CollectedAmount = 1 };
        SceneManager.SceneContent["Tut_01"] = () => { Bench("RestBench", new Vector3(0, 0, 0)); Enemy("Mossgrub", new Vector3(2, 0, 0)); };
        SceneManager.SceneContent["Tut_03"] = () => Bench("RestBench", new Vector3(5, 0, 0));
        SceneManager.SceneContent["Belltown_Room_Spare"] = () => Bench("RestBench", new Vector3(8, 0, 0));
    }

    /// <summary>A prefab: kept across scenes and inactive until spawned.</summary>
    private static GameObject Prefab(string name)
    {
        var go = Persistent(name);
        go.SetActive(false);
        return go;
    }

    private static GameObject Persistent(string name)
    {
        var go = GameObject.Find(name) ?? new GameObject(name);
        Object.DontDestroyOnLoad(go);
        return go;
    }

    /// <summary>A rest bench: a respawn marker with its "Bench Control" FSM.</summary>
    public static RespawnMarker Bench(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        var fsm = go.AddComponent<PlayMakerFSM>();
        fsm.FsmName = "Bench Control";
        fsm.Fsm.States.AddRange(new[] { new FsmState { Name = "Idle" }, new FsmState { Name = "Set Spawn Location" }, new FsmState { Name = "Inv Map Open" } });
        return go.AddComponent<RespawnMarker>();
    }

    /// <summary>An enemy with 20 HP that drops 3 small and 1 medium rosary bead.</summary>
    public static HealthManager Enemy(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>();
        var hm = go.AddComponent<HealthManager>();
        hm.hp = 20;
        hm.SetGeoSmall(3);
        hm.SetGeoMedium(1);
        return hm;
    }
}
