// The game's part of the example host: the persistent game objects (game manager, hero, cameras,
// inventory) and the content of the scenes it can load. Shared with the tests.
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BonfireSilksong;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Every persistent object goes through Persistent, so building the same name twice reuses the
/// object already kept across scenes instead of making a second one. This holds here and in the
/// tests' calls to Hitbox.
/// </summary>
public static class GameWorld
{
    /// <summary>Does the loader's part: the plug-in's folder and config, then Bonfire on a GameObject.</summary>
    public static Bonfire LoadPlugin(string configDir)
    {
        Paths.PluginPath = Path.GetDirectoryName(typeof(Bonfire).Assembly.Location);
        Paths.ConfigPath = configDir;
        // The config folder is made before the plug-in's component is added, and CreateDirectory
        // does nothing when it already exists.
        Directory.CreateDirectory(configDir);
        var loader = new GameObject("BepInEx_Manager");
        // The loader object is kept across scene loads, so the Bonfire component it carries
        // survives every later scene load.
        Object.DontDestroyOnLoad(loader);
        return loader.AddComponent<Bonfire>();
    }

    /// <summary>Does the game's part: player data, game manager, hero, cameras and scene content.</summary>
    public static void Create(int rosaries = 2000)
    {
        // The respawn scene and marker name match the RestBench that the Tut_01 content below
        // builds. Rosaries (the geo field) default to 2000 unless the caller passes another
        // amount, and silk starts at 5.
        PlayerData.instance = new PlayerData { geo = rosaries, silk = 5, respawnScene = "Tut_01", respawnMarkerName = "RestBench", HasAnyMap = true, hasPinBench = true, defeatedBellBeast = true, BelltownHouseUnlocked = true, BelltownHouseVisited = true };
        var gmObject = Persistent("_GameManager");
        // The inventory is a two-state FSM on the game manager's object: OPEN moves Closed to
        // Opened and BACK moves it back, the same events Program's inventory command sends. It is
        // set to Closed so it has an active state from the start.
        var inventory = gmObject.AddComponent<PlayMakerFSM>();
        inventory.FsmName = "Inventory Control";
        inventory.Fsm.States.AddRange(new[] {
            new FsmState { Name = "Closed", Transitions = new[] { new FsmTransition { EventName = "OPEN", ToState = "Opened" } } },
            new FsmState { Name = "Opened", Transitions = new[] { new FsmTransition { EventName = "BACK", ToState = "Closed" } } } });
        inventory.SetState("Closed");
        // The input handler and audio manager sit on the same object as the game manager that
        // references them.
        var gm = gmObject.AddComponent<GameManager>();
        gm.inventoryFSM = inventory;
        gm.inputHandler = gmObject.AddComponent<InputHandler>();
        gm.AudioManager = gmObject.AddComponent<AudioManager>();
        // The cameras object is registered as GameCameras.instance by hand and also carries the
        // silk spool.
        var cams = Persistent("_GameCameras").AddComponent<GameCameras>();
        GameCameras.instance = cams;
        cams.silkSpool = cams.gameObject.AddComponent<SilkSpool>();
        gm.gameCams = cams;
        // Both calls resolve to the same persistent object, so the MainCamera tag and the Camera
        // component end up on one Main Camera.
        Persistent("Main Camera").tag = "MainCamera";
        Persistent("Main Camera").AddComponent<Camera>();
        // The hero is tagged Player, and its HeroController gets three persistent, inactive effect
        // prefabs in its effect fields.
        var hero = Persistent("Hero_Hornet");
        hero.tag = "Player";
        hero.AddComponent<SpriteFlash>();
        gm.hero_ctrl = hero.AddComponent<HeroController>();
        gm.hero_ctrl.takeHitBlackHealthNullifyPrefab = Prefab("Hit Nullify Effect");
        gm.hero_ctrl.luckyDiceShieldEffectPrefab = Prefab("Lucky Dice Shield Effect");
        gm.hero_ctrl.takeHitDoubleBlackThreadEffectPrefab = Prefab("Double Black Thread Effect");
        // The Cogfly prefab carries the ClockworkHatchling component. Through the private
        // usageOptions field, reached by reflection, it becomes the throw prefab of the blue
        // Cogwork Flier tool.
        var cogfly = Prefab("Cogfly");
        cogfly.AddComponent<ClockworkHatchling>();
        var flier = new ToolItemBasic { name = "Cogwork Flier", Type = ToolItemType.Blue };
        ((ToolItem.UsageOptions)typeof(ToolItemBasic).GetField("usageOptions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(flier)).ThrowPrefab = cogfly;
        HeroParts(gm.hero_ctrl);
        Tools();
        // Both counters go on the one persistent HUD object, one for rosaries (Money) and one for
        // shell shards (Shard). Each counter's Update is where CurrencyCounter_Patch's refill
        // prefix runs.
        foreach (var counter in new[] { CurrencyType.Money, CurrencyType.Shard })
            Persistent("HUD").AddComponent<CurrencyCounter>().currencyType = counter;
        gm.gameMap = Persistent("Game_Map_Hornet").AddComponent<GameMap>();
        // Each listed scene gets a GameMapScene under the game map, with a Bench Pin child at the
        // given local offset: Tut_01 at the origin, Tut_03 at (3, 1). It also gets a teleport map
        // entry with the right1 gate and the RestBench respawn point. Belltown_Room_Spare has
        // scene content below but no map entry.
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
        // Seven crests are built, and only Hunter_v3 is unlocked. Each has two slots, the first
        // one locked.
        foreach (var crest in new[] { "Hunter_v3", "Wanderer", "Reaper", "Warrior", "Witch", "Toolmaster", "Spell" })
            new ToolCrest { name = crest, IsUnlocked = crest == "Hunter_v3", Slots = new ToolCrest.SlotInfo[] { new() { IsLocked = true }, new() } };
        // Three of the five relics are deposited.
        foreach (var (relicType, deposited) in new[] { ("R Seal Chit", new[] { true, true, false }), ("R Weaver Record", new[] { true }), ("R Ancient Egg", new[] { false }) })
            new CollectableItemRelicType { name = relicType, Relics = deposited.Select(d => new CollectableRelic { SavedData = { IsDeposited = d } }).ToList() };
        new CollectableItem { name = "Silk Grub", CollectedAmount = 1 };
        // Scene content is one builder per scene name. Tut_01 holds a bench at the origin and a
        // Mossgrub two units to its right, and the other two scenes hold a bench each. Every bench
        // is named RestBench, the marker name the respawn data and the teleport map use.
        SceneManager.SceneContent["Tut_01"] = () => { Bench("RestBench", new Vector3(0, 0, 0)); Enemy("Mossgrub", new Vector3(2, 0, 0)); };
        SceneManager.SceneContent["Tut_03"] = () => Bench("RestBench", new Vector3(5, 0, 0));
        SceneManager.SceneContent["Belltown_Room_Spare"] = () => Bench("RestBench", new Vector3(8, 0, 0));
    }

    /// <summary>
    /// The hero's parts that the plug-in reads: her hitboxes (needle slash, downslash, the Clawline's
    /// harpoon), the Needle Throw, the Thread Sphere ball, the needle imbuement, the Wispfire Lantern
    /// (off until its tool is equipped) and her FSMs: Silk Specials with the prefabs of its casts,
    /// Nail Arts (attack charges, BUTTON UP releases the strike) and Taunt (a taunt takes one silk).
    /// </summary>
    private static void HeroParts(HeroController hero)
    {
        // The three hitboxes are active children of the hero, each with a DamageEnemies, so Hitbox
        // can find them by name. Slash is the one it falls back to.
        foreach (var hitbox in new[] { "Slash", "DownSlash", "Harpoon Damager" })
            Child(hero, hitbox).AddComponent<DamageEnemies>();
        // The Needle Throw (with its Rigidbody2D), the Sphere Ball and the Wisp Lantern are
        // created as inactive children.
        Child(hero, "Needle Throw", false).AddComponent<Rigidbody2D>();
        var sphere = Child(hero, "Sphere Ball", false);
        // The imbuement component sits on the hero object itself, not on a child.
        hero.gameObject.AddComponent<HeroNailImbuement>();
        Child(hero, "Wisp Lantern", false).AddComponent<HeroWispLantern>();

        // Boss Needle's Control FSM starts in Idle and branches to Top, Mid or Bot on TOP1, MID1
        // or BOT1. Those three states have no actions and no way out.
        var needle = Prefab("Boss Needle");
        needle.AddComponent<PlayMakerFSM>().Fsm = Machine("Control", "Idle", ("Idle", null, new[] { ("TOP1", "Top"), ("MID1", "Mid"), ("BOT1", "Bot") }), ("Top", null, null), ("Mid", null, null), ("Bot", null, null));
        // Spawn wraps a persistent prefab in a spawn action. Since Prefab reuses objects by name,
        // Spawn("Boss Needle") refers to the same object configured just above.
        FsmStateAction Spawn(string prefab) => new SpawnObjectFromGlobalPool { gameObject = { Value = Prefab(prefab) } };
        // Silk Specials is given no start state, so its three cast states have no active state
        // until something sets one. Blast Enemy spawns two prefabs, the other states one each.
        var specials = Machine("Silk Specials", null, ("BossNeedle Cast", new[] { Spawn("Boss Needle") }, null),
            ("Blast Enemy", new[] { Spawn("Rune Blast"), Spawn("Rune Blast Small") }, null), ("Start Throw", new[] { Spawn("Silk Spear Throw Effect") }, null));
        // The inactive Sphere Ball child is stored in the Silk Specials FSM's Sphere Ball
        // variable.
        specials.Variables.FindFsmGameObject("Sphere Ball").Value = sphere;
        hero.gameObject.AddComponent<PlayMakerFSM>().Fsm = specials;
        // Listen builds a fresh array on each call, so no ListenForAttack instance is shared
        // between the Nail Arts states.
        FsmStateAction[] Listen() => new FsmStateAction[] { new ListenForAttack() };
        hero.gameObject.AddComponent<PlayMakerFSM>().Fsm = Machine("Nail Arts", "Idle", ("Idle", Listen(), new[] { ("PRESSED", "Charging") }),
            ("Charging", Listen(), new[] { ("BUTTON UP", "Nail Art") }), ("Nail Art", Listen(), new[] { ("PRESSED", "Charging") }));
        // PRESSED in Idle enters Taunt, whose action takes one silk, and FINISHED returns to Idle.
        hero.gameObject.AddComponent<PlayMakerFSM>().Fsm = Machine("Taunt", "Idle", ("Idle", new[] { new ListenForTaunt() }, new[] { ("PRESSED", "Taunt") }),
            ("Taunt", new[] { new TakeSilk { amount = { Value = 1 } } }, new[] { ("FINISHED", "Idle") }));
    }

    /// <summary>
    /// The tools the plug-in names, with ten charges each; Silkshot costs one silk, and Pimpilo is
    /// equipped and replenished like the game's red tools.
    /// </summary>
    private static void Tools()
    {
        // Nine tools are built with ten charges each: six red, one skill, one blue and one yellow.
        foreach (var (name, type) in new[] { ("Pimpilo", ToolItemType.Red), ("Straight Pin", ToolItemType.Red), ("Tri Pin", ToolItemType.Red),
            ("Harpoon", ToolItemType.Red), ("Rosary Cannon", ToolItemType.Red), ("Brolly Spike", ToolItemType.Red), ("Silk Boss Needle", ToolItemType.Skill),
            ("Dazzle Bind", ToolItemType.Blue), ("Rosary Magnet", ToolItemType.Yellow) })
            new ToolItemBasic { name = name, Type = type, amount = 10 };
        // WebShot Forge is the only tool built here with a silk cost, one per use.
        new ToolItemBasic { name = "WebShot Forge", Type = ToolItemType.Red, amount = 10, SilkCost = 1 };
        // Pimpilo is looked up by name after creation and flagged both equipped and
        // auto-replenished.
        var pimpilo = ToolItemManager.GetToolByName("Pimpilo");
        pimpilo.equipped = pimpilo.autoReplenished = true;
        // Lightning Rod is a toggle-state tool. Its private onState, reached by reflection, gets
        // the Bola prefab as its throw prefab.
        var rod = new ToolItemToggleState { name = "Lightning Rod", Type = ToolItemType.Red, amount = 10 };
        var onState = typeof(ToolItemToggleState).GetField("onState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rod);
        ((ToolItemToggleState.State)onState).Usage.ThrowPrefab = Prefab("Bola");
        // Flea Charm and Quick Sling are held in the global gameplay settings rather than built in
        // the loop above. HeroController_Patch's ThrowTool postfix checks whether the Quick Sling
        // is equipped.
        GlobalSettings.Gameplay.FleaCharmTool = new ToolItemBasic { name = "Flea Charm", Type = ToolItemType.Blue };
        GlobalSettings.Gameplay.QuickSlingTool = new ToolItemBasic { name = "Quick Sling", Type = ToolItemType.Yellow };
    }

    /// <summary>An FSM from (state, actions, transitions) rows, set to its first state.</summary>
    private static Fsm Machine(string name, string start, params (string state, FsmStateAction[] actions, (string evt, string to)[] transitions)[] states)
    {
        // Null actions or transitions become empty arrays, so a row like ("Top", null, null) makes
        // a state with neither. With a null start the FSM is returned with no state set, as Silk
        // Specials is.
        var fsm = new Fsm { Name = name };
        foreach (var (state, actions, transitions) in states)
            fsm.States.Add(new FsmState { Name = state, Actions = actions ?? new FsmStateAction[0],
                Transitions = (transitions ?? new (string, string)[0]).Select(t => new FsmTransition { EventName = t.evt, ToState = t.to }).ToArray() });
        if (start != null) fsm.SetState(start);
        return fsm;
    }

    /// <summary>
    /// The child is parented without keeping its world position, so its local transform stays the
    /// identity, and it is left active or inactive as asked.
    /// </summary>
    private static GameObject Child(HeroController hero, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(hero.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A hitbox of the hero: one of her own (Slash when no source is named) or the projectile of a
    /// named tool, which deals 4 damage.
    /// </summary>
    public static DamageEnemies Hitbox(string source = "")
    {
        // Transform.Find looks only at the hero's direct children by name. An empty source stands
        // for Slash, so Program's "hit Mossgrub" uses the needle slash.
        var hero = HeroController.instance.transform;
        var own = hero.Find(source == "" ? "Slash" : source);
        if (own != null) return own.GetComponent<DamageEnemies>();
        // A name that is no child is looked up as a tool, and with no such tool the result is
        // null.
        var tool = ToolItemManager.GetToolByName(source);
        if (tool == null) return null;
        // The projectile object is persistent and keyed by the tool name. Repeated hits with one
        // tool reuse that object and only reset its attack type, 4 damage and tool.
        var holder = Persistent(source);
        var projectile = holder.GetComponent<DamageEnemies>() ?? holder.AddComponent<DamageEnemies>();
        projectile.attackType = AttackTypes.Generic;
        projectile.damageDealt = 4;
        projectile.RepresentingTool = tool;
        return projectile;
    }

    /// <summary>A prefab: kept across scenes and inactive until spawned.</summary>
    private static GameObject Prefab(string name)
    {
        // The object is deactivated after being made persistent, so one built earlier under the
        // same name is switched off as well.
        var go = Persistent(name);
        go.SetActive(false);
        return go;
    }

    private static GameObject Persistent(string name)
    {
        // Looks for an object of that name already in the DontDestroyOnLoad scene, inactive ones
        // included since FindObjectsOfTypeAll returns them, and creates one only when none
        // matches.
        var go = Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name == name && g.scene.name == "DontDestroyOnLoad") ?? new GameObject(name);
        Object.DontDestroyOnLoad(go);
        return go;
    }

    /// <summary>A rest bench: a respawn marker with its "Bench Control" FSM.</summary>
    public static RespawnMarker Bench(string name, Vector3 position)
    {
        // The Bench Control FSM gets three states with no transitions and no start state. The
        // RespawnMarker is added last and returned.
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
        // When this HealthManager's Start runs, HealthManager_Patch begins tracking the enemy and
        // rescales the 3 small and 1 medium drops set here.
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
