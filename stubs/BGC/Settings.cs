// Stand-in for the BGC library's settings menu (BGC.Settings): settings read from settings.json.
using System;
using System.IO;
using LightJson;
using UnityEngine;

namespace BGC.Settings
{
    public static class BaseSettingsMenu
    {
        private static JsonObject settings;

        /// <summary>
        /// Reads the settings file; without a call, settings.json beside the program is read.
        /// </summary>
        public static void Load(string path)
        {
            settings = JsonValue.Parse(File.ReadAllText(path)).AsJsonObject;
        }

        public static string GetSettingString(string key) => (string)Get(key);

        public static bool GetSettingBool(string key) => Get(key).AsBoolean;

        public static int GetSettingInt(string key) => (int)Get(key).AsNumber;

        private static JsonValue Get(string key)
        {
            if (settings == null)
                Load(Path.Combine(AppContext.BaseDirectory, "settings.json"));

            if (!settings.ContainsKey(key))
                Debug.LogError($"Unknown setting: {key}");
            return settings[key];
        }
    }
}
