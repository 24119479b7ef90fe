// Stand-in for the BGC library's user data (BGC.Users): the signed-in user and their key/value
// data, saved to and loaded from one JSON file per user under a data folder.
using System.IO;
using LightJson;

namespace BGC.Users
{
    public static class PlayerData
    {
        /// <summary>
        /// Where user files and logs live; the host or a test sets it before signing in.
        /// </summary>
        public static string DataFolder { get; set; } = "data";

        public static string UserName { get; private set; }

        private static JsonObject values = new JsonObject();

        private static string FilePath => Path.Combine(DataFolder, UserName + ".json");

        /// <summary>
        /// Signs the user in and loads their saved data, if any.
        /// </summary>
        public static void LogIn(string userName)
        {
            UserName = userName;
            values = File.Exists(FilePath) ? JsonValue.Parse(File.ReadAllText(FilePath)).AsJsonObject : new JsonObject();
        }

        public static void Save()
        {
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(FilePath, values.ToString());
        }

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) => HasKey(key) ? (int)values[key].AsNumber : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => HasKey(key) ? (float)values[key].AsNumber : defaultValue;

        public static double GetDouble(string key, double defaultValue = 0.0) => HasKey(key) ? values[key].AsNumber : defaultValue;

        public static bool GetBool(string key, bool defaultValue = false) => HasKey(key) ? values[key].AsBoolean : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value;

        public static void SetFloat(string key, float value) => values[key] = value;

        public static void SetDouble(string key, double value) => values[key] = value;

        public static void SetBool(string key, bool value) => values[key] = value;
    }
}
