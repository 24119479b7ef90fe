// Stand-in for the BGC library's parsing and logging (BGC.IO, BGC.IO.Logging). Log files go to a
// logs folder under the data folder. Uploading logs needs the log server, which is not rebuilt:
// the push flag is kept in the header only.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BGC.Users;
using LightJson;

namespace BGC.IO
{
    public class ParsingException : Exception
    {
        public ParsingException(string message) : base(message) { }
    }
}

namespace BGC.IO.Logging
{
    /// <summary>
    /// A delimited log file: a one-line JSON header, then one line per PushLine.
    /// </summary>
    public abstract class Logger
    {
        public static string LogFolder => Path.Combine(PlayerData.DataFolder, "logs");

        private readonly JsonObject header;
        private readonly string delimiter;
        private StreamWriter writer;

        protected Logger(string game, string version, string user, string organization, string study,
            int session, int[] headerValues, bool pushLogs, string delimiter)
        {
            this.delimiter = delimiter;
            header = new JsonObject
            {
                { "Game", game },
                { "Version", version },
                { "User", user },
                { "Organization", organization },
                { "Study", study },
                { "Session", session },
                { "HeaderValues", headerValues == null ? JsonValue.Null : new JsonArray(headerValues.Select(v => (JsonValue)v).ToArray()) },
                { "PushLogs", pushLogs },
                { "Delimiter", delimiter }
            };
        }

        public abstract string Name { get; }

        /// <summary>
        /// The file this log writes to, once its first line is pushed.
        /// </summary>
        public string FilePath { get; private set; }

        protected abstract JsonObject ConstructColumnMapping();

        protected abstract JsonObject ConstructValueMapping();

        protected virtual JsonObject ConstructAdditionalHeaders()
        {
            return new JsonObject();
        }

        public void PushLine(params IConvertible[] values)
        {
            if (writer == null)
                OpenFile();
            writer.WriteLine(string.Join(delimiter, values.Select(v => v.ToString(CultureInfo.InvariantCulture))));
        }

        public void CloseFile()
        {
            writer?.Dispose();
            writer = null;
        }

        private void OpenFile()
        {
            Directory.CreateDirectory(LogFolder);
            int number = 0;
            do
            {
                FilePath = Path.Combine(LogFolder, $"{header["User"].AsString}_{Name}_{header["Session"].AsNumber}_{number++}.log");
            }
            while (File.Exists(FilePath));

            JsonObject fullHeader = new JsonObject();
            foreach (var pair in header)
                fullHeader.Add(pair.Key, pair.Value);
            fullHeader.Add("Columns", ConstructColumnMapping());
            fullHeader.Add("ValueMapping", ConstructValueMapping());
            foreach (var pair in ConstructAdditionalHeaders())
                fullHeader.Add(pair.Key, pair.Value);

            writer = new StreamWriter(FilePath) { AutoFlush = true };
            writer.WriteLine(fullHeader.ToString());
        }
    }
}
