// The start: the host's part. The loader starts the item mod, then the plug-in beside
// TornFeather.language; the player rebinds the key to G; the game loads; each language is looked up.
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
var english = new Dictionary<string, string> {
    ["ITEM_SANDSWEPT_TORN_FEATHER_NAME"] = "Torn Feather",
    ["ITEM_SANDSWEPT_TORN_FEATHER_PICKUP"] = "Hold <style=cIsUtility>G</style> to glide.",
    ["ITEM_SANDSWEPT_TORN_FEATHER_DESCRIPTION"] = "Glide for 3 seconds.",
    ["ITEM_SANDSWEPT_TORN_FEATHER_LORE"] = "Still warm."
};
foreach (string code in new[] { "en", "pt-BR", "fr", "uk", "ja" })
    foreach (string token in english.Keys)
        Console.WriteLine(code + " " + token + ": " + new Language(code, english).GetLocalizedStringByToken(token));
