/*
 * Stand-in for the item mod (plug-in GUID com.TeamSandswept.Sandswept): its plug-in creates the
 * Torn Feather item, whose "%FEATHERKEY%" replacement reports the item's current key.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using Sandswept.Items.Reds;

namespace Sandswept {
    [BepInPlugin("com.TeamSandswept.Sandswept", "Sandswept", "1.0.0")]
    public class Main : BaseUnityPlugin {
        private void Awake() {
            new TornFeather();
        }
    }
}

namespace Sandswept.Items {
    public abstract class ItemBase<T> where T : ItemBase<T> {
        public static T instance { get; private set; }

        protected ItemBase() {
            instance = (T)this;
        }
    }
}

namespace Sandswept.Items.Reds {
    public class TornFeather : ItemBase<TornFeather> {
        // The key the player has bound for the item.
        public string Key { get; set; } = "F";

        public Dictionary<string, Func<string>> LangReplacements { get; }

        public TornFeather() {
            LangReplacements = new Dictionary<string, Func<string>> { ["%FEATHERKEY%"] = () => Key };
        }
    }
}
