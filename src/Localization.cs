/*
 * Parses a plain-text .loc file into a key-to-text table and serves those texts by key, with
 * optional {name} placeholder filling. A key is a line that starts at column 0 and ends with ':'.
 * The lines that follow, up to the next key, form its value, with up to four leading spaces
 * stripped from each. Lines starting with '#' are skipped. Blank lines inside a value are kept as
 * line breaks. Load must run before Get. The plugin's Awake creates the shared static Loc instance
 * and loads it.
 */
using BepInEx;
using BonfireSilksong;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class Localization
{
    public static Localization Loc;

    private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

    /// <summary>
    /// Returns the loc string associated with Key
    /// </summary>
    public string Get(string key)
    {
        // A missing key is logged and returned as "[key]", so missing text shows up on screen
        // without throwing.
        if (strings.TryGetValue(key, out string str))
            return str;
        else
        {
            Bonfire.Log.LogError($"[Localization] missing key '{key}'.");
            return $"[{key}]";
        }
    }

    /// <summary>
    /// Returns the loc string associated <br/>
    /// with Key, and the inserted values
    /// </summary>
    public string Get(string key, params (string variable, object value)[] values)
    {
        // The lookup runs first, so a missing key still yields "[key]" and the replacements are
        // applied to that. For example, "Level {n}" with ("n", 3) becomes "Level 3". A null value
        // inserts an empty string.
        string str = Get(key);
        foreach ((string variable, object value) in values)
            str = str.Replace("{" + variable + "}", value?.ToString() ?? "");
        return str;
    }

    /// <param name="path">a path to an loc file</param>
    public void Load(string path)
    {
        if (!path.EndsWith(".loc"))
        {
            Bonfire.Log.LogError($"[Localization] {path} needs to be in .loc format");
            return;
        }

        // Each load replaces all earlier entries.
        strings.Clear();

        // Path.Combine returns the second argument unchanged when it is rooted, so an absolute
        // path passed in is used as is.
        string filePath = Path.Combine(Paths.PluginPath, path);
        string currentKey = null;
        StringBuilder valueBuilder = new StringBuilder();
        int lineNum = 0;

        foreach (string raw in File.ReadLines(filePath, Encoding.UTF8))
        {
            lineNum++;
            string line = raw.TrimEnd();

            // Comment
            if (raw.Length > 0 && raw[0] == '#') continue;

            // Blank line
            if (string.IsNullOrWhiteSpace(line))
            {
                // Blank lines before the first key are dropped, while blank lines inside a value
                // become empty lines. Trailing ones are trimmed later in SaveEntry.
                if (currentKey != null)
                    valueBuilder.AppendLine();
                continue;
            }

            // Key when line starts at column 0
            bool isKeyLine = !char.IsWhiteSpace(raw[0]) && line.EndsWith(":");

            if (isKeyLine)
            {
                // A new key ends the previous entry, so that entry is stored before its buffer is
                // cleared.
                if (currentKey != null)
                    SaveEntry(currentKey, valueBuilder, lineNum);

                currentKey = line.Substring(0, line.Length - 1);
                valueBuilder.Clear();

                if (string.IsNullOrWhiteSpace(currentKey))
                {
                    // After an empty key, every text line up to the next valid key is reported as
                    // text before a key.
                    currentKey = null;
                    Bonfire.Log.LogError($"[Localization] empty key at line {lineNum} in '{path}'");
                }
            }
            else
            {
                if (currentKey == null)
                {
                    Bonfire.Log.LogError($"[Localization] text found before a key at line {lineNum} in '{path}'");
                    continue;
                }

                string text = RemoveIndent(raw);

                valueBuilder.AppendLine(text);
            }
        }

        // save last entry if one is active
        if (currentKey != null)
            SaveEntry(currentKey, valueBuilder, lineNum);
    }

    private void SaveEntry(string key, StringBuilder value, int lineNumber)
    {
        // The first definition of a key wins, and later duplicates are only logged.
        if (strings.ContainsKey(key))
        {
            Bonfire.Log.LogError($"Localization: duplicate key '{key}' near line {lineNumber}");
            return;
        }
        strings[key] = value.ToString().TrimEnd();
    }

    private string RemoveIndent(string line)
    {
        // remove up to 4 leading spaces
        int i = 0;
        // Only spaces count as indent, so tabs stay in the text. For example, six leading spaces
        // leave two in the value.
        while (i < line.Length && i < 4 && line[i] == ' ')
            i++;
        return line.Substring(i);
    }
}
