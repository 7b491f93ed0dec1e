// Example host: plays the loader's and the game's part for the Bonfire plug-in. It loads the
// plug-in as the loader does, loads a scene, then runs commands typed on the console or read from
// a script file (one per line), printing the plug-in's log:
//   frames N | key Ctrl+H | click <button label> | bench on|off | hit <enemy> | scene <name>
//   scroll <pixels> <label in the view> | labels | status | quit
using System;
using System.IO;
using System.Linq;
using BepInEx.Logging;
using BonfireSilksong;
using UnityEngine;
using UnityEngine.SceneManagement;

class ConsoleLog : ILogListener
{
    public void LogEvent(object sender, LogEventArgs e) => Console.WriteLine($"[{e.Level,-7}:{e.Source.SourceName}] {e.Data}");
    public void Dispose() { }
}

static class Program
{
    static void Main(string[] args)
    {
        BepInEx.Logging.Logger.Listeners.Add(new ConsoleLog());
        GameWorld.Create();
        GameWorld.LoadPlugin(Path.Combine(AppContext.BaseDirectory, "config"));
        SceneManager.LoadScene("Tut_01");
        EngineLoop.Frame();
        var lines = args.Length > 0 ? File.ReadLines(args[0]) : ReadConsole();
        foreach (var line in lines)
        {
            if (!Run(line.Trim())) break;
        }
    }

    static System.Collections.Generic.IEnumerable<string> ReadConsole()
    {
        while (true)
        {
            Console.Write("> ");
            string line = Console.ReadLine();
            if (line == null) yield break;
            yield return line;
        }
    }

    static bool Run(string line)
    {
        var parts = line.Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "": case "#": break;
            case "quit": return false;
            case "frames": for (int i = 0; i < (int.TryParse(arg, out int n) ? n : 1); i++) EngineLoop.Frame(); break;
            case "key":
                Input.Press(arg.Split('+').Select(ToKey).ToArray());
                EngineLoop.Frame(); break;
            case "click":
                var control = GUI.Drawn.FirstOrDefault(c => c.Kind != "Label" && c.Text.Trim().StartsWith(arg) && c.Enabled);
                if (control == null) { Console.WriteLine($"no button '{arg}'"); break; }
                Input.ClickAt(control.ScreenRect.center);
                EngineLoop.Frame(); EngineLoop.Frame(); break;
            case "scroll":
                var pa = arg.Split(' ', 2);
                var inView = GUI.Drawn.FirstOrDefault(c => pa.Length > 1 && c.Text.Trim().StartsWith(pa[1]));
                if (inView == null || !float.TryParse(pa[0], out float dy)) { Console.WriteLine($"no control '{arg}'"); break; }
                Input.WheelAt(inView.ScreenRect.center, dy);
                EngineLoop.Frame(); EngineLoop.Frame(); break;
            case "bench":
                PlayerData.instance.atBench = arg != "off";
                EngineLoop.Frame(); EngineLoop.Frame(); break;
            case "hit":
                var enemy = UnityEngine.Object.FindObjectsByType<HealthManager>(FindObjectsSortMode.None).FirstOrDefault(h => h.name == arg);
                if (enemy == null) { Console.WriteLine($"no enemy '{arg}'"); break; }
                int before = enemy.hp;
                var had = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None);
                (HeroController.instance.GetComponent<DamageEnemies>() ?? HeroController.instance.gameObject.AddComponent<DamageEnemies>()).DoDamage(enemy.gameObject);
                Console.WriteLine($"{arg}: hp {before} -> {enemy.hp}{(enemy.isDead ? " (dead)" : "")}, rosaries {PlayerData.instance.geo}");
                foreach (var go in UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None).Except(had)) Console.WriteLine($"  spawned {go.name}");
                break;
            case "scene": SceneManager.LoadScene(arg); EngineLoop.Frame(); break;
            case "labels": foreach (var c in GUI.Drawn) Console.WriteLine($"  [{c.Kind}] {c.Text}"); break;
            case "status":
                var s = Bonfire.Instance.Status; var pd = PlayerData.instance;
                Console.WriteLine($"scene {SceneManager.GetActiveScene().name} at {HeroController.instance.transform.position.x},{HeroController.instance.transform.position.y}, rosaries {pd.geo}, health {pd.health}/{pd.CurrentMaxHealth}, silk {pd.silk}, STR {s.StrengthStat} DEX {s.DexterityStat} INT {s.IntelligenceStat} RES {s.ResilienceStat} WIS {s.WisdomStat} LCK {s.LuckStat} ART {s.ArtificeStat}");
                break;
            default: Console.WriteLine($"unknown command '{line}'"); break;
        }
        return true;
    }

    static KeyCode ToKey(string name) => name.ToLowerInvariant() switch
    {
        "ctrl" => KeyCode.LeftControl,
        "shift" => KeyCode.LeftShift,
        "alt" => KeyCode.LeftAlt,
        _ => Enum.Parse<KeyCode>(name, true),
    };
}
