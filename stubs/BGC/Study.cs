// Stand-in for the BGC library's study protocols (BGC.Study): session elements, protocol loading
// and the session's progress, kept in the player's data.
using System;
using System.Collections.Generic;
using BGC.IO;
using BGC.Users;
using LightJson;
using UnityEngine;

namespace BGC.Study
{
    public abstract class SessionElement
    {
        protected SessionElement() { }

        protected SessionElement(JsonObject element) { }

        public abstract string ElementType { get; }

        /// <summary>
        /// The element as protocol JSON: its "Type", then its own fields.
        /// </summary>
        public JsonObject ToJsonObject()
        {
            var jsonObject = new JsonObject { { "Type", ElementType } };
            _PopulateJSONObject(jsonObject);
            return jsonObject;
        }

        protected abstract void _PopulateJSONObject(JsonObject jsonObject);

        public abstract void ExecuteElement(bool resuming);

        public virtual void CleanupElement() { }
    }

    public static class ProtocolManager
    {
        private const string SessionNumberKey = "SessionNumber";
        private const string ElementNumberKey = "ElementNumber";
        private const string SessionInProgressKey = "SessionInProgress";

        private static readonly List<SessionElement> elements = new List<SessionElement>();
        private static Action sessionAbortCleanup;
        private static Action<bool> elementCleanup;
        private static Func<JsonObject, SessionElement> elementParser;
        private static Action sessionEnded;

        public static int SessionNumber
        {
            get { return PlayerData.GetInt(SessionNumberKey, 0); }
            set { PlayerData.SetInt(SessionNumberKey, value); }
        }

        public static int ElementNumber
        {
            get { return PlayerData.GetInt(ElementNumberKey, 0); }
            set { PlayerData.SetInt(ElementNumberKey, value); }
        }

        public static bool SessionInProgress
        {
            get { return PlayerData.GetBool(SessionInProgressKey, false); }
            set { PlayerData.SetBool(SessionInProgressKey, value); }
        }

        /// <summary>
        /// The game's handlers: session abort, the cleanup before each element (resuming or not),
        /// the element parser, and what runs when a session passes its last element (may be null).
        /// </summary>
        public static void RegisterSpecializers(Action sessionAbortCleanup, Action<bool> elementCleanup,
            Func<JsonObject, SessionElement> elementParser, Action sessionEnded)
        {
            ProtocolManager.sessionAbortCleanup = sessionAbortCleanup;
            ProtocolManager.elementCleanup = elementCleanup;
            ProtocolManager.elementParser = elementParser;
            ProtocolManager.sessionEnded = sessionEnded;
        }

        /// <summary>
        /// Loads a protocol: a JSON array of elements, each read by the registered parser. An
        /// element that fails to parse is logged and left out.
        /// </summary>
        public static IReadOnlyList<SessionElement> LoadProtocol(string json)
        {
            elements.Clear();
            foreach (JsonValue element in JsonValue.Parse(json).AsJsonArray)
            {
                try
                {
                    SessionElement parsed = elementParser((JsonObject)element);
                    if (parsed != null)
                        elements.Add(parsed);
                }
                catch (ParsingException exception)
                {
                    Debug.LogException(exception);
                }
            }
            return elements;
        }

        /// <summary>
        /// Starts a session at its first element, or cleans up the current element and runs the
        /// next one.
        /// </summary>
        public static void ExecuteNextElement(bool playCountdownTransition = false)
        {
            if (!SessionInProgress)
            {
                SessionInProgress = true;
                ElementNumber = 0;
            }
            else
            {
                if (ElementNumber < elements.Count)
                    elements[ElementNumber].CleanupElement();
                ElementNumber += 1;
            }

            if (ElementNumber >= elements.Count)
            {
                SessionInProgress = false;
                PlayerData.Save();
                sessionEnded?.Invoke();
                return;
            }

            PlayerData.Save();
            elementCleanup(false);
            elements[ElementNumber].ExecuteElement(false);
        }

        /// <summary>
        /// Runs the current element of an interrupted session again.
        /// </summary>
        public static void ResumeSession()
        {
            elementCleanup(true);
            elements[ElementNumber].ExecuteElement(true);
        }

        public static void InterruptSession()
        {
            sessionAbortCleanup();
        }
    }
}
