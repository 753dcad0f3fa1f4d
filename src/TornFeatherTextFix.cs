/*
 * Plugin that installs the text hook for one item's name, pickup, description and lore tokens once
 * the item's owning mod has loaded, and decides on each lookup whether the pack's text wins. The
 * item's types are found by reflection in that mod's assembly. The pack text's default key markup
 * is rewritten to the key the mod currently reports.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;

namespace Torrenix.PackTextFix {
    [BepInPlugin("torrenix.sandswept.ptbr.languagefix", "Sandswept ptBR LanguagePack text fix", "1.0.4")]
    [BepInDependency("com.TeamSandswept.Sandswept", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.language", BepInDependency.DependencyFlags.HardDependency)]
    public class TornFeatherTextFix : BaseUnityPlugin {
        private const string Prefix = "ITEM_SANDSWEPT_TORN_FEATHER_";
        private const string DefaultKey = "<style=cIsUtility>F</style>";
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static |
                                             BindingFlags.NonPublic | BindingFlags.Public;

        private static Type itemBase;
        private static Type feather;
        private static bool onlyPortugueseElsewhere;

        private void Awake() {
            Assembly sandswept = Chainloader.PluginInfos["com.TeamSandswept.Sandswept"].Instance.GetType().Assembly;
            feather = sandswept.GetType("Sandswept.Items.Reds.TornFeather");
            Type open = sandswept.GetType("Sandswept.Items.ItemBase`1");
            // If either type is missing, nothing is installed and the game keeps the mod's own
            // texts.
            if (feather == null || open == null) {
                Logger.LogWarning("Sandswept changed; leaving Torn Feather as the mod writes it.");
                return;
            }
            itemBase = open.MakeGenericType(feather);

            string[] tokens = {
                Prefix + "NAME", Prefix + "PICKUP", Prefix + "DESCRIPTION", Prefix + "LORE"
            };
            PackTextHook.Install(Info.Location, tokens, Restore, Logger);
        }

        private static string Restore(string token, string language, string packText, string shown) {
            // A null result tells the hook to keep the shown text, so English, and any text shown
            // exactly as "Respect", is never replaced.
            if (string.Equals(language, "en", StringComparison.OrdinalIgnoreCase) || shown == "Respect")
                return null;

            bool portuguese = string.Equals(language, "pt-BR", StringComparison.OrdinalIgnoreCase);
            if (portuguese && onlyPortugueseElsewhere)
                return null;
            // Lore is replaced only for pt-BR, while the other three tokens are replaced in every
            // non-English pack language.
            if (token == Prefix + "LORE" && !portuguese)
                return null;

            // With a current key of G, "Hold <style=cIsUtility>F</style>" becomes "Hold
            // <style=cIsUtility>G</style>", and text without the default markup is returned
            // unchanged.
            return packText.Contains(DefaultKey)
                ? packText.Replace(DefaultKey, "<style=cIsUtility>" + Key() + "</style>")
                : packText;
        }

        private static string Key() {
            // Reads the closed generic base's static instance property, then that item's
            // LangReplacements dictionary. If any step yields null or the "%FEATHERKEY%" entry is
            // absent, the key falls back to "F".
            PropertyInfo instance = itemBase.GetProperty("instance", Members);
            object item = instance == null ? null : instance.GetValue(null, null);
            PropertyInfo replacements = item == null ? null : feather.GetProperty("LangReplacements", Members);
            var values = replacements == null ? null :
                replacements.GetValue(item, null) as Dictionary<string, Func<string>>;
            Func<string> key;
            return values == null || !values.TryGetValue("%FEATHERKEY%", out key) ? "F" : key();
        }
    }
}
