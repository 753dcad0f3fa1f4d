/*
 * The start: does the host's part. The loader starts the item mod, then the plug-in from this
 * program's folder, which holds TornFeather.language; the player rebinds the item's key to G; the
 * game finishes loading; then each game language's lookup shows the item's four texts.
 */
using System;
using System.Collections.Generic;
using BepInEx.Bootstrap;
using RoR2;
using Sandswept.Items.Reds;
using Torrenix.PackTextFix;

Chainloader.Load(typeof(Sandswept.Main), typeof(Sandswept.Main).Assembly.Location);
Chainloader.Load(typeof(TornFeatherTextFix), typeof(TornFeatherTextFix).Assembly.Location);
TornFeather.instance.Key = "G";
RoR2Application.onLoadFinished?.Invoke();

// The item mod's own English texts, which every game language holds.
const string Prefix = "ITEM_SANDSWEPT_TORN_FEATHER_";
var english = new Dictionary<string, string> {
    [Prefix + "NAME"] = "Torn Feather",
    [Prefix + "PICKUP"] = "Hold <style=cIsUtility>G</style> to glide.",
    [Prefix + "DESCRIPTION"] = "Hold <style=cIsUtility>G</style> to glide for up to 3 seconds.",
    [Prefix + "LORE"] = "A torn feather, still warm."
};
foreach (string code in new[] { "en", "pt-BR", "fr", "uk", "ja" }) {
    var language = new Language(code, english);
    foreach (string token in english.Keys)
        Console.WriteLine(code + " " + token + ": " + language.GetLocalizedStringByToken(token));
}
