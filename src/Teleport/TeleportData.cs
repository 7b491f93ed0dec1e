/*
 * Holds fixed lookup data for a fast-travel bench menu: an ordered list of area names with display
 * colours, a table mapping scene names to a location name and an area name, two extra rest
 * locations whose availability comes from predicates over player data, and labels for four menu
 * styles. Every area name used by the scene table and by the special locations also appears in the
 * ordered list, which supplies each area's position and colour. The readonly modifiers fix only
 * the references, so the collections' contents can still be changed. The scene table is filled
 * through the indexer, so a repeated scene key silently keeps the last value. The style table uses
 * Add-style initialisers instead, so a repeated key there throws during type initialisation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BonfireSilksong.Teleport
{
    /// <summary>
    /// Bench location data including area organization and hardcoded location info.
    /// </summary>
    public static class TeleportData
    {
        /// <summary>
        /// Builds a fully opaque colour by fixing alpha at 255, so every menu colour defined here
        /// has the same opacity and only the three channels vary. Because the parameters are bytes,
        /// each channel is limited to 0–255, and an integer literal above 255 fails to compile
        /// rather than wrapping. For example, Rgb(204, 191, 26) yields Color32(204, 191, 26, 255).
        /// Converted to Unity's float Color, that becomes roughly (0.80, 0.75, 0.10, 1.0), since
        /// each byte is divided by 255.
        /// </summary>
        private static Color32 Rgb(byte r, byte g, byte b) => new Color32(r, g, b, 255);

        /// <summary>
        /// Must stay declared above OrderedBenchAreaNames, because static field initialisers run in
        /// textual order and the list's final "Other" entry reads this field. If it were moved
        /// below the list, that entry would get default(Color32), which is transparent black (0, 0,
        /// 0, 0), instead of this colour. Being public, the same value is also readable outside the
        /// class.
        /// </summary>
        public static readonly Color32 DefaultMenuColor = Rgb(204, 191, 26);

        /// <summary>Bench areas in menu order with their colors.</summary>
        public static readonly List<(string areaName, Color32 color)> OrderedBenchAreaNames =
            new List<(string, Color32)>()
        {
            ("Mosslands",         Rgb(117, 160, 103)),
            ("Weavenest Atla",    Rgb(109, 116, 151)),
            ("The Marrow",        Rgb(120, 122, 120)),
            ("Wormways",          Rgb(119, 106,  88)),
            ("Deep Docks",        Rgb(192, 131,  66)),
            ("Hunter's March",    Rgb(168,  94,  77)),
            ("Far Fields",        Rgb(126, 137,  71)),
            ("Greymoor",          Rgb( 90, 123, 123)),
            ("Wisp Thicket",      Rgb( 68, 126,  81)),
            ("Bellhart",          Rgb(238, 192, 128)),
            ("Sinner's Road",     Rgb(187, 140, 118)),
            ("Bilewater",         Rgb(157, 153,  73)),
            ("Putrified Ducts",   Rgb( 86, 120, 135)),
            ("Shellwood",         Rgb(145, 151, 111)),
            ("Blasted Steps",     Rgb(159, 132,  92)),
            ("Sands of Karak",    Rgb(227, 134, 151)),
            ("The Slab",          Rgb(122, 128, 138)),
            ("Mount Fay",         Rgb( 80, 108, 151)),
            ("The Citadel",       Rgb(209, 194, 127)),
            ("Underworks",        Rgb( 99, 103, 109)),
            ("Memorium",          Rgb(192, 178, 159)),
            ("The Cradle",        Rgb(100, 106, 142)),
            ("Verdania",          Rgb( 96, 173, 120)),
            ("The Abyss",         Rgb( 94,  95,  94)),
            ("Other",             DefaultMenuColor),
        };

        /// <summary>
        /// Hardcoded bench locations keyed by scene name.
        /// Each entry: (locationName, areaName).
        /// </summary>
        public static readonly Dictionary<string, (string locationName, string areaName)>
            BenchStaticLocations = new Dictionary<string, (string, string)>()
        {
            // ── Mosslands ──────────────────────────────────────────────────────
            ["Tut_03"]                           = ("Ruined Chapel",       "Mosslands"),
            ["Tut_04"]                           = ("Ruined Chapel Interior", "Mosslands"),
            ["Bonetown"]                         = ("Bone Bottom",         "Mosslands"),
            ["Mosstown_02c"]                     = ("Mosshome",            "Mosslands"),

            // ── Weavenest Atla ─────────────────────────────────────────────────
            ["Weave_07"]                         = ("Rest",                "Weavenest Atla"),

            // ── The Marrow ─────────────────────────────────────────────────────
            ["Bone_01c"]                         = ("Entrance",            "The Marrow"),
            ["Bone_04"]                          = ("Crossing",            "The Marrow"),
            ["Bone_10"]                          = ("Enclave",             "The Marrow"),
            ["Bone_12"]                          = ("Cells",               "The Marrow"),
            ["Bellshrine"]                       = ("Bellshrine",          "The Marrow"),

            // ── Wormways ───────────────────────────────────────────────────────
            ["Crawl_08"]                         = ("Alchemist",           "Wormways"),

            // ── Deep Docks ─────────────────────────────────────────────────────
            ["Dock_01"]                          = ("Entrance West",       "Deep Docks"),
            ["Dock_06_Church"]                   = ("Ascent Top",          "Deep Docks"),
            ["Dock_10"]                          = ("Sauna",               "Deep Docks"),
            ["Bellshrine_05"]                    = ("Bellshrine",          "Deep Docks"),
            ["Room_Forge"]                       = ("Forge",               "Deep Docks"),
            ["Room_Diving_Bell"]                 = ("Diving Bell",         "Deep Docks"),

            // ── Hunter's March ─────────────────────────────────────────────────
            ["Ant_17"]                           = ("Trap",                "Hunter's March"),

            // ── Far Fields ─────────────────────────────────────────────────────
            ["Bone_East_10_Room"]                = ("Pilgrim's Rest",      "Far Fields"),
            ["Bone_East_15"]                     = ("Entrance West",       "Far Fields"),
            ["Bone_East_27"]                     = ("Hideout",             "Far Fields"),
            ["Bellway_03"]                       = ("Bellway",             "Far Fields"),
            ["Bone_East_Umbrella"]               = ("Seamstress",          "Far Fields"),
            ["Bone_East_Weavehome"]              = ("Weavenest Cindril",   "Far Fields"),
            ["Sprintmaster_Cave"]                = ("Sprintmaster's Cave", "Far Fields"),

            // ── Greymoor ───────────────────────────────────────────────────────
            ["Bellshrine_02"]                    = ("Bellshrine",          "Greymoor"),
            ["Halfway_01"]                       = ("Halfway Home",        "Greymoor"),
            ["Greymoor_02"]                      = ("Camp",                "Greymoor"),
            ["Greymoor_08"]                      = ("Flea Caravan",        "Greymoor"),

            // ── Sinner's Road ──────────────────────────────────────────────────
            ["Dust_10"]                          = ("Rest",                "Sinner's Road"),
            ["Dust_11"]                          = ("Styx",                "Sinner's Road"),

            // ── Wisp Thicket ───────────────────────────────────────────────────
            ["Wisp_04"]                          = ("Rest",                "Wisp Thicket"),

            // ── Bilewater ──────────────────────────────────────────────────────
            ["Shadow_08"]                        = ("Hidden",              "Bilewater"),
            ["Shadow_18"]                        = ("Bilehaven",           "Bilewater"),
            ["Bellway_Shadow"]                   = ("Bellway",             "Bilewater"),
            ["Organ_01"]                         = ("Exhaust Organ",       "Bilewater"),
            ["Shadow_15"]                        = ("Trap",                "Bilewater"),

            // ── Putrified Ducts ────────────────────────────────────────────────
            ["Aqueduct_05"]                      = ("Fleatopia",           "Putrified Ducts"),
            ["Bellway_Aqueduct"]                 = ("Bellway",             "Putrified Ducts"),
            ["Room_Huntress"]                    = ("Huntress",            "Putrified Ducts"),

            // ── Bellhart ───────────────────────────────────────────────────────
            ["Belltown"]                         = ("Town",                "Bellhart"),
            ["Belltown_Shrine"]                  = ("Widow",               "Bellhart"),

            // ── Shellwood ──────────────────────────────────────────────────────
            ["Bellshrine_03"]                    = ("Bellshrine",          "Shellwood"),
            ["Shellwood_01b"]                    = ("Room Center",         "Shellwood"),
            ["Shellwood_08c"]                    = ("Entrance West",       "Shellwood"),
            ["Mosstown_03"]                      = ("Entrance South",      "Shellwood"),

            // ── Blasted Steps ──────────────────────────────────────────────────
            ["Bellway_08"]                       = ("Bellway",             "Blasted Steps"),
            ["Coral_02"]                         = ("Entrance",            "Blasted Steps"),
            ["Room_Pinstress"]                   = ("Pinstress",           "Blasted Steps"),
            ["Coral_Judge_Arena"]                = ("Flea Caravan",        "Blasted Steps"),

            // ── Sands of Karak ─────────────────────────────────────────────────
            ["Coral_Tower_01"]                   = ("Coral Tower",         "Sands of Karak"),
            ["Bellshrine_Coral"]                 = ("Room East",           "Sands of Karak"),

            // ── The Slab ───────────────────────────────────────────────────────
            ["Slab_06"]                          = ("Bellway",             "The Slab"),
            ["Slab_16"]                          = ("Room Northwest Alcove", "The Slab"),
            ["Slab_16_bench"]                    = ("Room Northwest",      "The Slab"),
            ["Slab_20"]                          = ("Room East",           "The Slab"),

            // ── Mount Fay ──────────────────────────────────────────────────────
            ["Peak_02"]                          = ("Entrance",            "Mount Fay"),
            ["Peak_07"]                          = ("East Hidden",         "Mount Fay"),
            ["Peak_12"]                          = ("Top Hidden",          "Mount Fay"),
            ["Bellway_Peak"]                     = ("Shelter",             "Mount Fay"),

            // ── The Citadel ────────────────────────────────────────────────────
            ["Song_10"]                          = ("Citadel Spa",         "The Citadel"),
            ["Song_18"]                          = ("Room Center",         "The Citadel"),
            ["Hang_01"]                          = ("Room West",           "The Citadel"),
            ["Under_07b"]                        = ("Entrance Underworks", "The Citadel"),
            ["Bellway_City"]                     = ("Grand Bellway",       "The Citadel"),
            ["Song_Enclave"]                     = ("Songclave",           "The Citadel"),
            ["Bellshrine_Enclave"]               = ("First Shrine",        "The Citadel"),
            ["Library_08"]                       = ("Vaultkeeper",         "The Citadel"),
            ["Library_10"]                       = ("Vaults South",        "The Citadel"),
            ["Cog_Bench"]                        = ("Cogwork Core",        "The Citadel"),
            ["Ward_01"]                          = ("Whiteward",           "The Citadel"),
            ["Hang_06b"]                         = ("High Halls",          "The Citadel"),

            // ── Underworks ─────────────────────────────────────────────────────
            ["Under_01b"]                        = ("Entrance West",       "Underworks"),
            ["Under_08"]                         = ("Confessional",        "Underworks"),
            ["Under_17"]                         = ("The Cauldron",        "Underworks"),

            // ── Memorium ───────────────────────────────────────────────────────
            ["Arborium_04"]                      = ("Rest",                "Memorium"),

            // ── The Cradle ─────────────────────────────────────────────────────
            ["Tube_Hub"]                         = ("Ventrica",            "The Cradle"),

            // ── Verdania ───────────────────────────────────────────────────────
            ["Clover_20"]                        = ("Rest",                "Verdania"),

            // ── The Abyss ──────────────────────────────────────────────────────
            ["Abyss_09"]                         = ("Ascent",              "The Abyss"),
            ["Abyss_12"]                         = ("Lake of Void",        "The Abyss"),
            ["Room_Diving_Bell_Abyss"]           = ("Diving Bell",         "The Abyss"),
            ["Room_Diving_Bell_Abyss_Fixed"]     = ("Diving Bell",         "The Abyss"),
        };

        /// <summary>
        /// Special rest locations that are not in the static bench table and unlock under their own conditions.
        /// </summary>
        public static readonly List<SpecialLocation> SpecialLocations = new List<SpecialLocation>()
        {
            new SpecialLocation
            {
                // Neither special scene is a key of BenchStaticLocations, so these entries carry
                // their own area, names and unlock rule. The IsUnlocked lambdas read
                // PlayerData.instance each time they are invoked, not once when the list is built,
                // so the answer follows the flags at the moment of the call. The first entry needs
                // both Bellhart house flags true. The second needs all three flags, so a save with
                // blackThreadWorld and completedAbyssAscent set but without the silk boss needle
                // gives false. Here DefaultName equals Scene, while in the second entry they
                // differ.
                Scene      = "Belltown_Room_Spare",
                Marker     = "RestBench",
                RespawnType = 1,
                AreaName   = "Bellhart",
                DefaultName = "Belltown_Room_Spare",
                CustomName  = "Bellhome",
                IsUnlocked  = () => PlayerData.instance.BelltownHouseUnlocked
                              && PlayerData.instance.BelltownHouseVisited,
            },
            new SpecialLocation
            {
                Scene      = "Cradle_Destroyed_Challenge_Bench",
                Marker     = "RestBench",
                RespawnType = 1,
                AreaName   = "The Cradle",
                DefaultName = "Cradle_Challenge_Bench",
                CustomName  = "Climb",
                IsUnlocked  = () => PlayerData.instance.blackThreadWorld
                              && PlayerData.instance.completedAbyssAscent
                              && PlayerData.instance.hasSilkBossNeedle,
            },
        };

        // ── Menu styles ────────────────────────────────────────────────────────
        public static readonly Dictionary<int, string> BenchMenuStyle =
            new Dictionary<int, string>()
        {
            { 0, "Basic + Default names" },
            { 1, "Basic + Custom names" },
            { 2, "Colored + Default names" },
            { 3, "Colored + Custom names" },
        };

        // ── Types ──────────────────────────────────────────────────────────────
        public class SpecialLocation
        {
            /// <summary>
            /// Scene name of the rest spot, the same kind of key that BenchStaticLocations uses.
            /// Both shown values are absent from that table, so a lookup there by either scene
            /// finds no entry.
            /// </summary>
            public string Scene;
            /// <summary>
            /// Name of a marker inside the scene, kept as plain text; both shown entries set it to
            /// "RestBench".
            /// </summary>
            public string Marker;
            /// <summary>
            /// Plain int with no enum and no range check in this class; both shown entries set it
            /// to 1.
            /// </summary>
            public int RespawnType;
            /// <summary>
            /// Both entries use names present in OrderedBenchAreaNames, Bellhart and The Cradle.
            /// This follows the same convention as the area strings tagged on BenchStaticLocations
            /// entries.
            /// </summary>
            public string AreaName;
            /// <summary>
            /// This name lines up with the "Default names" styles in BenchMenuStyle, keys 0 and 2,
            /// while CustomName lines up with keys 1 and 3. In that table an even key means default
            /// names, an odd key means custom names, and a key of 2 or more means the coloured
            /// variant.
            /// </summary>
            public string DefaultName;
            /// <summary>
            /// Alternative display name. The scene table stores only one location name per scene,
            /// whereas special locations carry both names side by side.
            /// </summary>
            public string CustomName;
            /// <summary>
            /// Public mutable delegate field with no default value, so an entry built without it
            /// holds null, and invoking it would throw a NullReferenceException. Both shown entries
            /// assign one.
            /// </summary>
            public Func<bool> IsUnlocked;
        }
    }
}
