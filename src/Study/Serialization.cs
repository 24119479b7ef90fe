using System;
using BGC.IO;

namespace Study
{
    /// <summary>
    /// Protocol names of the enums: each value is written as its member name, and text that names
    /// no member fails to parse with a ParsingException.
    /// </summary>
    public static class Serialization
    {
        public static string ToSerializationString<T>(T value) where T : struct, Enum
        {
            return value.ToString();
        }

        public static SessionElementType ParseSessionElementType(string text) => Parse<SessionElementType>(text);

        public static ContourClass ParseContourClass(string text) => Parse<ContourClass>(text);

        public static ContourRegeneration ParseContourRegeneration(string text) => Parse<ContourRegeneration>(text);

        public static ContourAdaptiveParameter ParseContourParameter(string text) => Parse<ContourAdaptiveParameter>(text);

        public static ContrastGameCoordinator.ContrastTaskMode ParseContrastTaskMode(string text) => Parse<ContrastGameCoordinator.ContrastTaskMode>(text);

        public static DistractorType ParseDistractorType(string text) => Parse<DistractorType>(text);

        private static T Parse<T>(string text) where T : struct, Enum
        {
            if (text == null || !Enum.IsDefined(typeof(T), text))
            {
                throw new ParsingException($"Unrecognized {typeof(T).Name}: {text}");
            }

            return Enum.Parse<T>(text);
        }
    }
}
