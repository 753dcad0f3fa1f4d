using System.Collections.Generic;
using System.IO;
using BepInEx.Bootstrap;
using RoR2;
using Xunit;

namespace Torrenix.PackTextFix.Tests {
    // The host's part, once a run: the loader starts the item mod, then the plug-in beside the
    // tests' pack files, and the game finishes loading.
    public class Host {
        public const string Prefix = "ITEM_SANDSWEPT_TORN_FEATHER_";

        public Host() {
            string folder = Directory.CreateTempSubdirectory("packtext").FullName;
            File.WriteAllText(Path.Combine(folder, "a.language"),
                "{\"pt-BR\": {\"" + Prefix + "NAME\": \"Pena\"}}");
            Chainloader.Load(typeof(Sandswept.Main), typeof(Sandswept.Main).Assembly.Location);
            Chainloader.Load(typeof(TornFeatherTextFix), Path.Combine(folder, "PackTextFix.dll"));
            RoR2Application.onLoadFinished?.Invoke();
        }

        // A game language holding the item mod's own texts.
        public static string Shown(string language, string token, string text = "Torn Feather") {
            return new Language(language, new Dictionary<string, string> { [token] = text })
                .GetLocalizedStringByToken(token);
        }
    }

    public class PackTextTests : IClassFixture<Host> {
        [Fact]
        public void PackTextReplacesTheGamesText() {
            Assert.Equal("Pena", Host.Shown("pt-BR", Host.Prefix + "NAME"));
        }
    }
}
