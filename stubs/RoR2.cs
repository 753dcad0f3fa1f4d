/*
 * Stand-in for the game's RoR2 namespace (a host program): a language with its own strings and
 * the event that the host raises once the game has loaded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RoR2 {
    public class Language {
        public string name;
        private readonly Dictionary<string, string> strings;

        public Language(string name, Dictionary<string, string> strings) {
            this.name = name;
            this.strings = strings;
        }

        // Kept out of line so that a detour of it reaches every caller.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLocalizedStringByToken(string token) {
            return strings.TryGetValue(token, out string text) ? text : token;
        }
    }

    public static class RoR2Application {
        public static Action onLoadFinished;
    }
}
