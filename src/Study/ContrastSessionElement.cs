/*
 * Describes one Contrast game session element, made in code or parsed from protocol JSON and
 * written back by _PopulateJSONObject. The JSON keys Initial, Repeated and Final fill the three
 * set arrays; note that this element's last phase is Final, while the contour element uses
 * PostTest. ScoreScreen is written only when false and defaults to true when missing, and empty
 * phases are left out, so a round trip keeps the element the same. Executing the element has
 * GameModeCoordinator prepare contrast training and then move to the Task state; cleanup resets
 * the contrast coordinator and the player timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BGC.IO;
using BGC.Study;
using LightJson;
using UnityEngine;

namespace Study
{
    public class ContrastSessionElement : SessionElement
    {
        public override string ElementType { get { return Serialization.ToSerializationString(SessionElementType.Contrast); } }

        public float timer;
        public bool showScoreScreen;
        /// <summary>
        /// Arrays start empty, so Length checks never see a null.
        /// </summary>
        public ContrastSet[] initialSets = Array.Empty<ContrastSet>();
        public ContrastSet[] repeatSets = Array.Empty<ContrastSet>();
        public ContrastSet[] finalSets = Array.Empty<ContrastSet>();

        /// <summary>
        /// Create a new session element of the Contrast game with the given parameters.
        /// </summary>
        /// <param name="initialSets">The pattern of sets in the main task.</param>
        public ContrastSessionElement(float timer, bool showScoreScreen = true, IEnumerable<ContrastSet> initialSets = null, IEnumerable<ContrastSet> repeatSets = null, IEnumerable<ContrastSet> finalSets = null)
        {
            this.timer = timer;
            this.showScoreScreen = showScoreScreen;
            // The null-conditional operator turns a null sequence into an empty array; any other
            // sequence is copied.
            this.initialSets = initialSets?.ToArray() ?? Array.Empty<ContrastSet>();
            this.repeatSets = repeatSets?.ToArray() ?? Array.Empty<ContrastSet>();
            this.finalSets = finalSets?.ToArray() ?? Array.Empty<ContrastSet>();
        }


        public ContrastSessionElement(JsonObject element) : base(element)
        {
            // Timer is the only key read without checking for it first.
            this.timer = (float)element["Timer"].AsNumber;

            this.showScoreScreen = element.ContainsKey("ScoreScreen") ? element["ScoreScreen"].AsBoolean : true;

            // A missing phase key keeps its empty array.
            if (element.ContainsKey("Initial"))
                this.initialSets = ParseContrastSetList(element["Initial"]);
            if (element.ContainsKey("Repeated"))
                this.repeatSets = ParseContrastSetList(element["Repeated"]);
            if (element.ContainsKey("Final"))
                this.finalSets = ParseContrastSetList(element["Final"]);
        }

        protected override void _PopulateJSONObject(JsonObject jsonObject)
        {
            jsonObject.Add("Timer", (double)this.timer);
            // ScoreScreen is written only when false, which is the one value that differs from the
            // parsing default.
            if (!showScoreScreen)
                jsonObject.Add("ScoreScreen", showScoreScreen);
            if (this.initialSets.Length > 0)
                jsonObject.Add("Initial", SerializeContrastSets(this.initialSets));
            if (this.repeatSets.Length > 0)
                jsonObject.Add("Repeated", SerializeContrastSets(this.repeatSets));
            if (this.finalSets.Length > 0)
                jsonObject.Add("Final", SerializeContrastSets(this.finalSets));
        }

        public override void ExecuteElement(bool resuming)
        {
            // A fresh start resets the contrast coordinator before training is prepared; a resume
            // keeps its state.
            if (!resuming)
            {
                ContrastGameCoordinator.CleanUpElement();
            }

            GameModeCoordinator.PrepareContrastTraining(this);
            GameModeCoordinator.HandleTransition(GameState.Task);
        }

        public override void CleanupElement()
        {
            ContrastGameCoordinator.CleanUpElement();
            GameModeCoordinator.ClearPlayerTimer();
        }

        private static ContrastSet[] ParseContrastSetList(JsonValue element)
        {
            var setArray = element.AsJsonArray;
            if (setArray == null)
                return Array.Empty<ContrastSet>();

            var sets = new List<ContrastSet>();
            // Sets that throw ParsingException are logged and skipped, so the result can be
            // shorter than the JSON list.
            foreach (JsonObject set in setArray)
            {
                try
                {
                    sets.Add(new ContrastSet(set));
                }
                catch (ParsingException exception)
                {
                    Debug.LogException(exception);
                }
            }
            return sets.ToArray();
        }

        private static JsonArray SerializeContrastSets(IEnumerable<ContrastSet> contrastSets)
        {
            var array = new JsonArray();
            // Writes each set's Serialize output in array order.
            foreach (ContrastSet contrastSet in contrastSets)
                array.Add(contrastSet.Serialize());
            return array;
        }
    }
}
