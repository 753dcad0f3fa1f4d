/*
 * Loads one item's texts from every .language JSON file under the plugin's folder and detours the
 * game's localized-string lookup so those texts can replace what the game would show. Install
 * reads the files at once into a table keyed by language code, then token, but attaches the detour
 * only after the game finishes loading. Each lookup first gets the game's own text. When the table
 * has an entry for that language and token, it passes both texts to the resolver, and a null
 * answer or an exception keeps the game's text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx.Logging;
using MonoMod.RuntimeDetour;
using RoR2;
using SimpleJSON;

namespace Torrenix.PackTextFix {
    internal delegate string Resolve(string token, string language, string packText, string shown);

    internal static class PackTextHook {
        /// <summary>
        /// Language codes match case-insensitively, while tokens within each language match
        /// exactly.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Texts =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private static Hook hook;
        private static Resolve resolve;
        private static ManualLogSource log;
        private static bool failed;
        /// <summary>
        /// Set while the resolver runs on this thread, so any string lookup it triggers returns the
        /// game's text instead of re-entering the resolver.
        /// </summary>
        [ThreadStatic]
        private static bool busy;

        private delegate string Orig(Language self, string token);

        internal static void Install(string pluginPath, ICollection<string> tokens, Resolve resolver,
            ManualLogSource logger) {
            log = logger;
            resolve = resolver;
            Load(Path.GetDirectoryName(pluginPath), tokens);
            RoR2Application.onLoadFinished += Attach;
        }

        private static void Load(string folder, ICollection<string> tokens) {
            // Files are read in turn, and a later file overwrites an earlier one's text for the
            // same language and token. A file that fails to read or parse is logged and skipped
            // without stopping the rest.
            foreach (string path in Directory.GetFiles(folder, "*.language", SearchOption.AllDirectories))
                try {
                    JSONNode root = JSON.Parse(File.ReadAllText(path));
                    foreach (string code in root.Keys)
                        foreach (string token in tokens) {
                            string text = root[code][token];
                            if (string.IsNullOrEmpty(text))
                                continue;
                            Dictionary<string, string> byCode;
                            if (!Texts.TryGetValue(code, out byCode))
                                Texts[code] = byCode = new Dictionary<string, string>();
                            byCode[token] = text;
                        }
                } catch (Exception error) {
                    log.LogWarning("Could not read " + Path.GetFileName(path) + ": " + error.Message);
                }
        }

        private static void Attach() {
            // Unsubscribes first so the detour is created only once.
            RoR2Application.onLoadFinished -= Attach;
            MethodInfo method = typeof(Language).GetMethod("GetLocalizedStringByToken",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            hook = new Hook(method, new Func<Orig, Language, string, string>(OnGetString));
            log.LogInfo("Pack texts restored for " + Texts.Count + " languages.");
        }

        private static string OnGetString(Orig orig, Language self, string token) {
            string shown = orig(self, token);
            if (busy || token == null || self == null)
                return shown;

            string name = self.name;
            // A language named "uk" is served by the pack entries stored under "UA".
            if (string.Equals(name, "uk", StringComparison.OrdinalIgnoreCase))
                name = "UA";

            if (name == null || !Texts.TryGetValue(name, out Dictionary<string, string> packTexts) ||
                !packTexts.TryGetValue(token, out string packText))
                return shown;

            busy = true;
            try {
                return resolve(token, name, packText, shown) ?? shown;
            } catch (Exception error) {
                // Only the first failure is logged, whatever its token, so a resolver that keeps
                // throwing does not flood the log.
                if (!failed) {
                    failed = true;
                    log.LogWarning("Could not restore " + token + ": " + error.Message);
                }
                return shown;
            } finally {
                busy = false;
            }
        }
    }
}
