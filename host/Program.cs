// Example host: plays the loader's and the game's part for the Bonfire plug-in. It loads the
// plug-in as the loader does, loads a scene, then runs commands typed on the console or read from
// a script file (one per line), printing the plug-in's log and the objects each command spawned.
// The commands are listed in the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using BonfireSilksong;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Each log event is printed as the level left-aligned in seven characters, the source name and the
/// message, e.g. "[Info   :Source] text".
/// </summary>
class ConsoleLog : ILogListener
{
    public void LogEvent(object sender, LogEventArgs e) => Console.WriteLine($"[{e.Level,-7}:{e.Source.SourceName}] {e.Data}");
    /// <summary>
    /// There is nothing to release, since the listener holds no resources.
    /// </summary>
    public void Dispose() { }
}

static class Program
{
    static void Main(string[] args)
    {
        // The listener is registered before anything else runs, so the plug-in's log is printed
        // from its first line.
        BepInEx.Logging.Logger.Listeners.Add(new ConsoleLog());
        // The world is built before the plug-in is attached, and Tut_01 is loaded and one frame
        // run before any command is read.
        GameWorld.Create();
        GameWorld.LoadPlugin(Path.Combine(AppContext.BaseDirectory, "config"));
        SceneManager.LoadScene("Tut_01");
        EngineLoop.Frame();
        // With a file argument, its lines are read lazily one at a time; without one, lines come
        // from the console prompt.
        var lines = args.Length > 0 ? File.ReadLines(args[0]) : ReadConsole();
        foreach (var line in lines)
        {
            // Lines are trimmed first. Run returns false only for quit, which ends the loop and
            // the program.
            if (!Run(line.Trim())) break;
        }
    }

    static IEnumerable<string> ReadConsole()
    {
        while (true)
        {
            Console.Write("> ");
            string line = Console.ReadLine();
            // ReadLine returns null at the end of input, which ends the sequence just as quit
            // would.
            if (line == null) yield break;
            yield return line;
        }
    }

    static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.Frame(); }

    static bool Run(string line)
    {
        // The line splits on its first space into the command and its argument, then the argument
        // splits into words. For example, "hit Mossgrub Straight Pin" gives command hit, arg
        // "Mossgrub Straight Pin" and words Mossgrub, Straight, Pin.
        var parts = line.Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1] : "";
        var words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Number(i, fallback) reads word i as an integer and uses the fallback when it is missing
        // or not a number. "frames 30" runs 30 frames, while "frames" or "frames x" runs one.
        int Number(int i, int fallback) => words.Length > i && int.TryParse(words[i], out int v) ? v : fallback;
        // NamedEnemy matches the first word against the names of the live HealthManagers, and
        // gives null when there is no word or no match.
        HealthManager NamedEnemy() => UnityEngine.Object.FindObjectsByType<HealthManager>(FindObjectsSortMode.None).FirstOrDefault(h => h.name == words.FirstOrDefault());
        // The objects present before the command are recorded here and compared after it to report
        // what it spawned.
        var had = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None);
        var hero = HeroController.instance;
        var gm = GameManager.instance;
        var pd = PlayerData.instance;
        switch (parts[0])
        {
            // Blank lines are skipped, and so is any line whose first word is exactly #, such as
            // "# setup".
            case "": case "#": break;
            case "quit": return false;
            case "frames": Frames(Number(0, 1)); break;
            case "key":
                // Keys joined by +, e.g. "ctrl+s", are pressed together for one frame.
                Input.Press(arg.Split('+').Select(ToKey).ToArray());
                EngineLoop.Frame(); break;
            case "click":
                // Clicks the first drawn control that is not a label, is enabled and whose trimmed
                // text starts with the argument, then runs two frames.
                var control = GUI.Drawn.FirstOrDefault(c => c.Kind != "Label" && c.Text.Trim().StartsWith(arg) && c.Enabled);
                if (control == null) { Console.WriteLine($"no button '{arg}'"); break; }
                Input.ClickAt(control.ScreenRect.center);
                Frames(2); break;
            case "scroll":
                var pa = arg.Split(' ', 2);
                // The first word is the wheel delta and the rest picks the control by text prefix,
                // e.g. "scroll -1 Stats". Labels are not excluded here.
                var inView = GUI.Drawn.FirstOrDefault(c => pa.Length > 1 && c.Text.Trim().StartsWith(pa[1]));
                if (inView == null || !float.TryParse(pa[0], out float dy)) { Console.WriteLine($"no control '{arg}'"); break; }
                Input.WheelAt(inView.ScreenRect.center, dy);
                Frames(2); break;
            case "bench":
                // Any argument except off, including none, puts the hero at a bench.
                pd.atBench = arg != "off";
                Frames(2); break;
            case "hit":
                var enemy = NamedEnemy();
                // Everything after the enemy's name is the source. With none, Hitbox returns the
                // Slash hitbox.
                string source = string.Join(' ', words.Skip(1));
                var hitbox = GameWorld.Hitbox(source);
                if (enemy == null || hitbox == null) { Console.WriteLine($"no enemy or source in '{arg}'"); break; }
                int before = enemy.hp;
                hitbox.DoDamage(enemy.gameObject);
                Console.WriteLine($"{enemy.name}: hp {before} -> {enemy.hp}{(enemy.isDead ? " (dead)" : "")}, rosaries {pd.geo}, silk {pd.silk}, health {pd.health}");
                break;
            case "dot":
                var burning = NamedEnemy();
                if (burning == null) { Console.WriteLine($"no enemy '{arg}'"); break; }
                int hpBefore = burning.hp;
                // Applies a damage-over-time tick of the second word's amount (default 1) through
                // TakeDamageOverTime, where HealthManager_Patch's prefix applies the dot bonuses
                // first.
                burning.TakeDamageOverTime(new HitInstance { DamageDealt = Number(1, 1), IsHeroDamage = true, Multiplier = 1f });
                Console.WriteLine($"{burning.name}: hp {hpBefore} -> {burning.hp}");
                break;
            case "press":
                // The first word names a public field of HeroActions, read from the live input
                // handler's actions. An unknown name leaves action null.
                var action = (InControl.PlayerAction)typeof(HeroActions).GetField(words.FirstOrDefault() ?? "")?.GetValue(gm.inputHandler.inputActions);
                if (action == null) { Console.WriteLine($"no action '{arg}'"); break; }
                // Records each hero FSM's active state before the press so changes can be reported
                // frame by frame.
                var fsms = hero.GetComponents<PlayMakerFSM>().ToDictionary(f => f, f => f.ActiveStateName);
                action.Press();
                action.IsPressed = true;
                int held = Number(1, 1);
                // The action stays pressed for the second word's count of frames (default 1). Each
                // state change prints with the frame number over 60 as its time, so a change on
                // frame 30 shows 0.50 s.
                for (int i = 1; i <= held; i++)
                {
                    EngineLoop.Frame();
                    foreach (var f in fsms.Keys.Where(f => f.ActiveStateName != fsms[f]).ToList())
                    {
                        Console.WriteLine($"  {f.FsmName}: {fsms[f]} -> {f.ActiveStateName} at {i / 60f:0.00} s");
                        fsms[f] = f.ActiveStateName;
                    }
                }
                action.IsPressed = false;
                break;
            case "stick":
                var device = gm.inputHandler.inputActions.ActiveDevice;
                // Both axes are required and parsed with the invariant culture, so 0.5 reads the
                // same in any locale. The stick is held for the third word's frames (default 1)
                // and then centred.
                device.RightStickX.Value = float.Parse(words[0], CultureInfo.InvariantCulture);
                device.RightStickY.Value = float.Parse(words[1], CultureInfo.InvariantCulture);
                Frames(Number(2, 1));
                device.RightStickX.Value = device.RightStickY.Value = 0f;
                break;
            case "hurt":
            case "bind":
            case "dash":
                // hurt damages the hero by the first word's amount (default 1), with the first
                // HealthManager found as the source object, or null when there is none.
                if (parts[0] == "hurt") hero.TakeDamage(UnityEngine.Object.FindObjectsByType<HealthManager>(FindObjectsSortMode.None).FirstOrDefault()?.gameObject, GlobalEnums.HazardType.ENEMY, Number(0, 1));
                else if (parts[0] == "bind") hero.BindCompleted();
                else hero.HarpoonDash();
                EngineLoop.Frame();
                Console.WriteLine($"health {pd.health}/{pd.CurrentMaxHealth}, blue {pd.healthBlue}, silk {pd.silk}");
                break;
            case "throw":
                var tool = ToolItemManager.GetToolByName(arg);
                if (tool == null) { Console.WriteLine($"no tool '{arg}'"); break; }
                // Charges, silk and the throw count are taken before the throw and compared after
                // three frames.
                int charges = tool.amount, silk = pd.silk, throws = hero.toolThrows;
                hero.ThrowTool(tool);
                Frames(3);
                Console.WriteLine($"{tool.name}: {hero.toolThrows - throws} throw(s), charges {charges} -> {tool.amount}, silk {silk} -> {pd.silk}");
                break;
            case "inventory":
                // Any argument but off opens the inventory. Closing it also calls CharmUpdate on
                // the hero.
                pd.isInventoryOpen = arg != "off";
                gm.inventoryFSM.SendEvent(pd.isInventoryOpen ? "OPEN" : "BACK");
                if (!pd.isInventoryOpen) hero.CharmUpdate();
                Frames(2); break;
            case "pause":
                // Sets the game manager's and the hero's paused flags together and switches
                // GameState between PAUSED and PLAYING to match.
                gm.isPaused = hero.paused = arg != "off";
                gm.GameState = gm.isPaused ? GlobalEnums.GameState.PAUSED : GlobalEnums.GameState.PLAYING;
                Frames(2); break;
            case "menu": gm.ReturnToMainMenu(); EngineLoop.Frame(); break;
            case "load": gm.LoadGame(Number(0, 1)); EngineLoop.Frame(); break;
            case "scene": gm.BeginSceneTransition(arg); EngineLoop.Frame(); break;
            case "active":
                // A trailing on or off sets the state and is dropped from the name; without one,
                // the whole argument is the name and the object is activated. FindObjectsOfTypeAll
                // includes inactive objects, so "active Wisp Lantern on" reaches the hero's
                // inactive lantern.
                bool on = words.LastOrDefault() != "off";
                string objectName = words.LastOrDefault() is "on" or "off" ? string.Join(' ', words.SkipLast(1)) : arg;
                var target = Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name == objectName);
                if (target == null) { Console.WriteLine($"no object '{arg}'"); break; }
                target.SetActive(on);
                EngineLoop.Frame(); break;
            case "set":
            case "get":
                // set takes the last word as the value and the words before it as the path, e.g.
                // "set PlayerData.geo 500"; get uses the whole argument. Both print the value
                // afterwards.
                string path = parts[0] == "set" ? string.Join(' ', words.SkipLast(1)) : arg;
                var (owner, member) = Member(path);
                if (member == null) { Console.WriteLine($"no value '{arg}'"); break; }
                if (parts[0] == "set") Assign(owner, member, words.Last());
                Console.WriteLine($"{path} = {Value(owner, member)}");
                break;
            case "labels": foreach (var c in GUI.Drawn) Console.WriteLine($"  [{c.Kind}] {c.Text}"); break;
            case "status":
                // The first line reads the plug-in's PlayerStatus stats and level. The second
                // shows the delivery quest state, whether the magnet is on and the names of the
                // tracked enemies.
                var s = Bonfire.Instance.Status;
                Console.WriteLine($"scene {SceneManager.GetActiveScene().name} at {hero.transform.position.x},{hero.transform.position.y}, slot {gm.profileID}, {gm.GameState}, rosaries {pd.geo}, shards {pd.ShellShards}, health {pd.health}/{pd.CurrentMaxHealth}, blue {pd.healthBlue}, silk {pd.silk}/{pd.CurrentSilkMax}, STR {s.StrengthStat} DEX {s.DexterityStat} INT {s.IntelligenceStat} RES {s.ResilienceStat} WIS {s.WisdomStat} LCK {s.LuckStat} ART {s.ArtificeStat}, level {BonfireSilksong.Leveling.LevelingSystem.GetCurrentLevel()}");
                Console.WriteLine($"  delivery: {DeliveryQuestItem.HitsTaken} hits, {DeliveryQuestItem.TimeLeft:0.00} s left; magnet {(CurrencyObjectBase.IsMagnetActive ? "on" : "off")}; tracked enemies: {string.Join(", ", EnemyHealth.EnemyMaxHp.Keys.Select(h => h.name))}");
                break;
            default: Console.WriteLine($"unknown command '{line}'"); break;
        }
        // Objects new since the snapshot and outside the DontDestroyOnLoad scene are grouped by
        // name, so three new objects sharing one name print once with x3.
        foreach (var go in UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None).Except(had).Where(g => g.scene.name != "DontDestroyOnLoad").GroupBy(g => g.name))
            Console.WriteLine($"  spawned {go.Key}{(go.Count() > 1 ? $" x{go.Count()}" : "")}");
        return true;
    }

    /// <summary>
    /// "Type.member[.member...]": a static member of a game or plug-in type, or a member of that
    /// type's live object (PlayerData, the plug-in's PlayerStatus, a component or a tool); a first
    /// name that is no type names a game object or a tool.
    /// </summary>
    static (object owner, MemberInfo member) Member(string path)
    {
        const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        var names = path.Split('.');
        // The first segment is matched by simple name against every type in the game's and the
        // plug-in's assemblies, and the first match wins.
        var type = new[] { typeof(PlayerData).Assembly, typeof(Bonfire).Assembly }.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == names[0]);
        // The owner is PlayerData's instance, the plug-in's status, or the first loaded object of
        // a Unity type. A name that is no type looks up an object by that name. Any other type
        // leaves the owner null, so only its static members resolve.
        object owner = type == typeof(PlayerData) ? PlayerData.instance
            : type == typeof(PlayerStatus) ? Bonfire.Instance.Status
            : type != null && typeof(UnityEngine.Object).IsAssignableFrom(type) ? Resources.FindObjectsOfTypeAll<UnityEngine.Object>().FirstOrDefault(type.IsInstanceOfType)
            : type == null ? Resources.FindObjectsOfTypeAll<UnityEngine.Object>().FirstOrDefault(o => o.name == names[0]) : null;
        // A path with no second segment leaves member null, so a bare type or object name is
        // reported as no value.
        MemberInfo member = null;
        foreach (var name in names.Skip(1))
        {
            // From the second member on, the previous member's value becomes the owner.
            if (member != null) owner = Value(owner, member);
            // On a game object, a segment naming one of its component types steps into that
            // component, as in "Mossgrub.HealthManager.hp".
            if (owner is GameObject go && go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == name) is Component part) { owner = part; member = null; continue; }
            // Members are looked up on the owner's runtime type, or on the named type when the
            // owner is null. Only fields and properties count, public or not.
            member = (owner?.GetType() ?? type)?.GetMember(name, all).FirstOrDefault(m => m is FieldInfo || m is PropertyInfo);
            // An unknown segment fails the whole path.
            if (member == null) return (null, null);
        }
        return (owner, member);
    }

    static object Value(object owner, MemberInfo m) => m is FieldInfo f ? f.GetValue(owner) : ((PropertyInfo)m).GetValue(owner);

    static void Assign(object owner, MemberInfo m, string text)
    {
        var type = m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
        // Enum values parse by name, ignoring case. Everything else converts with the invariant
        // culture, e.g. "500" into an int field, and text that does not convert throws.
        object value = type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        if (m is FieldInfo field) field.SetValue(owner, value); else ((PropertyInfo)m).SetValue(owner, value);
    }

    /// <summary>
    /// ctrl, shift and alt mean the left-hand keys; any other name is parsed as a KeyCode ignoring
    /// case, e.g. "space" or "a".
    /// </summary>
    static KeyCode ToKey(string name) => name.ToLowerInvariant() switch
    {
        "ctrl" => KeyCode.LeftControl,
        "shift" => KeyCode.LeftShift,
        "alt" => KeyCode.LeftAlt,
        _ => Enum.Parse<KeyCode>(name, true),
    };
}
