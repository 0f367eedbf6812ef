// Stand-in for Unity: Application, Screen, Time, Random, Debug and Network.
using System;

namespace UnityEngine {
    public enum SystemLanguage { English, Russian, Unknown }

    public static class Application {
        public static int loadedLevel { get; internal set; }
        public static void LoadLevel(int index) { Engine.LoadLevel(index); }
        public static void LoadLevel(string name) { Engine.LoadLevel(name); }
        public static void Quit() { Engine.quit = true; }

        // Follows the machine's language (LC_ALL, LC_MESSAGES or LANG).
        public static SystemLanguage systemLanguage {
            get {
                string lang = Environment.GetEnvironmentVariable("LC_ALL");
                lang = string.IsNullOrEmpty(lang) ? Environment.GetEnvironmentVariable("LC_MESSAGES") : lang;
                lang = string.IsNullOrEmpty(lang) ? Environment.GetEnvironmentVariable("LANG") ?? string.Empty : lang;
                return lang.StartsWith("ru") ? SystemLanguage.Russian : lang.StartsWith("en") ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 1280 by 720 here, where Unity reports the actual screen or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
    }

    // Seeded generator: the same seed gives the same numbers.
    public static class Random {
        static int current = Environment.TickCount ^ Environment.ProcessId;
        static uint state = (uint)current;

        public static int seed {
            get { return current; }
            set { current = value; state = (uint)value * 2654435761u + 1013904223u; }
        }

        static uint Next() {
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            if (state == 0) {
                state = 0x9E3779B9;
            }
            return state;
        }

        public static int Range(int min, int max) {
            if (min >= max) {
                return min;
            }
            return (int)(min + (long)(Next() % (ulong)((long)max - min)));
        }
        public static float Range(float min, float max) { return min + (max - min) * (Next() / (float)uint.MaxValue); }
    }

    public static class Debug {
        /// <summary>
        /// Always true here, whereas Unity gives false in a player that is not a development build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine(message); }
    }

    public struct NetworkPlayer {
        /// <summary>
        /// Always the loopback address here, where Unity gives the player's real address.
        /// </summary>
        public string ipAddress { get { return "127.0.0.1"; } }
    }

    public static class Network {
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
    }
}
