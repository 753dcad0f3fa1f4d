/*
 * Runs the host once for the whole test class, then checks which text each game language shows for
 * the item's tokens and counts lines in the captured console log. The Host constructor starts the
 * plug-in beside two item mods, each with its own folder of pack files, and then raises the
 * load-finished event twice. Every test reads the same shared state: the log, the detour and
 * TornFeather.instance. Tests that change the item's replacements restore them before they end, so
 * other tests still see the replacement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using RoR2;
using Sandswept.Items.Reds;
using Xunit;

namespace Torrenix.PackTextFix.Tests {
    // An item mod under the same GUID whose assembly lacks the item's types.
    [BepInPlugin("com.TeamSandswept.Sandswept", "Changed", "2.0.0")]
    public class ChangedMod : BaseUnityPlugin { }

    // The host's part, once a run, in the game's order: the plug-in starts beside the changed item
    // mod, then beside the item mod, each with its own pack files; the game finishes loading twice.
    public class Host {
        public static readonly StringWriter Log = new StringWriter();

        public Host() {
            Console.SetOut(Log);
            // This mod shares the item mod's GUID, so the test expects the changed-mod warning and
            // no French text from this pack.
            Start(typeof(ChangedMod), ("a.language", "{'fr': {'T_NAME': 'Plume'}}"));
            // The empty German PICKUP is skipped on load, bad.language fails to parse, and
            // sub/b.language is found through the subfolder search, which gives four languages:
            // pt-BR, de, UA and es.
            Start(typeof(Sandswept.Main), ("a.language", "{'pt-BR': {'T_NAME': 'Pena', 'T_PICKUP': " +
                "'Segure <style=cIsUtility>F</style>', 'T_DESCRIPTION': 'Planar', 'T_LORE': 'Lenda'}, 'de': " +
                "{'T_PICKUP': '', 'T_DESCRIPTION': 'Gleiten', 'T_LORE': 'Sage'}, 'UA': {'T_NAME': 'Перо'}}"),
                ("bad.language", "{"), ("sub/b.language", "{'es': {'T_NAME': 'Pluma'}}"));
            RoR2Application.onLoadFinished?.Invoke();
            // The second raise checks that the detour is attached and reported only once.
            RoR2Application.onLoadFinished?.Invoke();
        }

        private static string Json(string text) {
            // Turns single quotes into JSON double quotes and expands "T_" into the full token
            // prefix, so the pack texts can be written inline.
            return text.Replace('\'', '"').Replace("T_", "ITEM_SANDSWEPT_TORN_FEATHER_");
        }

        // Starts the item mod, then the plug-in from a folder of its own holding the pack files.
        private static void Start(Type itemMod, params (string path, string text)[] files) {
            // A fresh folder for each start keeps each plug-in's pack files apart.
            string folder = Directory.CreateTempSubdirectory("packtext").FullName;
            foreach ((string path, string text) in files) {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, path)));
                File.WriteAllText(Path.Combine(folder, path), Json(text));
            }
            Chainloader.Load(itemMod, itemMod.Assembly.Location);
            // The location names a file inside the pack folder, and that file need not exist.
            Chainloader.Load(typeof(TornFeatherTextFix), Path.Combine(folder, "PackTextFix.dll"));
        }

        // What a game language holding the item mod's own text shows for a token.
        public static string Shown(string language, string token, string text = "Torn Feather") {
            token = "ITEM_SANDSWEPT_TORN_FEATHER_" + token;
            // The lookup is detoured, so its result has already passed through the pack-text
            // check.
            return new Language(language, new Dictionary<string, string> { [token] = text })
                .GetLocalizedStringByToken(token);
        }
    }

    public class PackTextTests : IClassFixture<Host> {
        /// <summary>
        /// Splitting on the text gives one more piece than it has matches, so "a X b X" split on
        /// "X" gives 3 pieces, which is 2 matches.
        /// </summary>
        private static int Logged(string text) => Host.Log.ToString().Split(text).Length - 1;

        [Fact]
        public void PackTextReplacesTheGamesText() {
            Assert.Equal("Pena", Host.Shown("pt-BR", "NAME"));
        }

        [Fact]
        public void ChangedItemModInstallsNothing() {
            Assert.Equal(1, Logged("Sandswept changed; leaving Torn Feather as the mod writes it."));
            Assert.Equal("Torn Feather", Host.Shown("fr", "NAME"));
        }

        [Fact]
        public void PackFilesAreReadFromSubfoldersSkippingEmptyTextsAndBadFiles() {
            Assert.Equal("Pluma", Host.Shown("es", "NAME"));
            Assert.Equal("Torn Feather", Host.Shown("de", "PICKUP"));
            Assert.Equal(1, Logged("Could not read bad.language: "));
            Assert.Equal(1, Logged("Pack texts restored for 4 languages."));
        }

        [Fact]
        public void RestoreRulesDecideWhichTextIsShown() {
            Assert.Equal("Torn Feather", Host.Shown("en", "NAME"));
            // When the game's text is not the item mod's own English text, the test expects the
            // game's text to stay.
            Assert.Equal("Respect", Host.Shown("pt-BR", "NAME", "Respect"));
            // Language codes match regardless of case, because the text table compares its keys
            // that way.
            Assert.Equal("Lenda", Host.Shown("PT-br", "LORE"));
            Assert.Equal("Torn Feather", Host.Shown("de", "LORE"));
            Assert.Equal("Gleiten", Host.Shown("de", "DESCRIPTION"));
            // "uk" is looked up under "UA", which has only NAME, so UA's PICKUP falls back.
            Assert.Equal("Перо", Host.Shown("uk", "NAME"));
            Assert.Equal("Torn Feather", Host.Shown("UA", "PICKUP"));
            Assert.Equal("Torn Feather", Host.Shown("ja", "NAME"));
        }

        [Fact]
        public void DefaultKeyMarkupBecomesTheItemsKey() {
            Dictionary<string, Func<string>> replacements = TornFeather.instance.LangReplacements;
            Func<string> key = replacements["%FEATHERKEY%"];
            TornFeather.instance.Key = "G";
            // The pack's "F" markup is expected to show the current key "G".
            Assert.Equal("Segure <style=cIsUtility>G</style>", Host.Shown("pt-BR", "PICKUP"));
            Assert.Equal("Planar", Host.Shown("pt-BR", "DESCRIPTION"));
            replacements.Remove("%FEATHERKEY%");
            // With the replacement removed, the pack text is shown just as the file has it.
            Assert.Equal("Segure <style=cIsUtility>F</style>", Host.Shown("pt-BR", "PICKUP"));
            replacements["%FEATHERKEY%"] = key;
        }

        [Fact]
        public void ResolverFailureShowsTheGamesTextAndIsLoggedOnce() {
            Dictionary<string, Func<string>> replacements = TornFeather.instance.LangReplacements;
            Func<string> key = replacements["%FEATHERKEY%"];
            replacements["%FEATHERKEY%"] = () => throw new InvalidOperationException();
            Assert.Equal("Torn Feather", Host.Shown("pt-BR", "PICKUP"));
            // The failure flag stays set for the rest of the run, so the second failure logs
            // nothing.
            Assert.Equal("Torn Feather", Host.Shown("pt-BR", "PICKUP"));
            Assert.Equal(1, Logged("Could not restore"));
            replacements["%FEATHERKEY%"] = key;
        }

        [Fact]
        public void LoadFinishedTwiceDetoursOnce() {
            Assert.Equal(1, Logged("Pack texts restored"));
        }
    }
}
