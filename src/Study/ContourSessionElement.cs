/*
 * Describes one Contour game session element, made in code or parsed from protocol JSON and
 * written back by _PopulateJSONObject. The JSON keys PreTest, Initial, Repeated and PostTest fill
 * the pretestSets, initialSets, repeatSets and finalSets arrays. Optional keys are written only
 * when they differ from the defaults that the JSON constructor restores, so a round trip keeps the
 * element the same. Executing the element hands it to GameModeCoordinator to prepare contour
 * training and then moves to the Task state; cleanup resets the contour coordinator and the player
 * timer.
 */
using System.Collections.Generic;
using BGC.IO;
using BGC.Study;
using BGC.Utility;
using LightJson;
using UnityEngine;
using System.Linq;

namespace Study
{
    public class ContourSessionElement : SessionElement
    {
        public override string ElementType { get { return Serialization.ToSerializationString(SessionElementType.Contour); } }

        public float timer;
        public bool includeTutorial;
        public bool showScoreScreen;
        public ContourRegeneration defaultRegen;
        /// <summary>
        /// The set arrays start empty rather than null, so the Length checks in _PopulateJSONObject
        /// hold even when a key is absent.
        /// </summary>
        public ContourSet[] pretestSets = new ContourSet[0];
        public ContourSet[] initialSets = new ContourSet[0];
        public ContourSet[] repeatSets = new ContourSet[0];
        public ContourSet[] finalSets = new ContourSet[0];
        public ContourAdaptiveParameter[] defaultParameters = new ContourAdaptiveParameter[0];

        /// <summary>
        /// Create a new session element of the Contour game with the given parameters.
        /// </summary>
        /// <param name="timer">The desired length of this session element.</param>
        /// <param name="initialSets">The pattern of sets in the main task.</param>
        public ContourSessionElement
        (
            float                   timer,
            bool                    includeTutorial     = false,
            bool                    showScoreScreen     = true,
            IEnumerable<ContourSet> pretestSets         = null,
            IEnumerable<ContourSet> initialSets         = null,
            IEnumerable<ContourSet> repeatSets          = null,
            IEnumerable<ContourSet> finalSets           = null,
            IEnumerable<ContourAdaptiveParameter> defaultParameters = null
        )
        {
            this.timer              = timer;
            this.includeTutorial    = includeTutorial;
            this.showScoreScreen    = showScoreScreen;
            // Each input sequence is copied into a new array, and a null becomes an empty array.
            this.pretestSets        = pretestSets != null ? pretestSets.ToArray() : new ContourSet[0];
            this.initialSets        = initialSets != null ? initialSets.ToArray() : new ContourSet[0];
            this.repeatSets         = repeatSets != null ? repeatSets.ToArray() : new ContourSet[0];
            this.finalSets          = finalSets != null ? finalSets.ToArray() : new ContourSet[0];
            // A null leaves the empty array from the field initializer in place.
            if (defaultParameters != null)
                this.defaultParameters         = defaultParameters.ToArray();
        }

        public ContourSessionElement(JsonObject element) : base(element)
        {
            // Timer is the only key this constructor reads without checking for it first.
            this.timer = (float)element["Timer"].AsNumber;

            // These defaults, false and true, match the code constructor's defaults, and they are
            // exactly the values that _PopulateJSONObject leaves out.
            this.includeTutorial = element.ContainsKey("Tutorial") ? element["Tutorial"].AsBoolean : false;
            this.showScoreScreen = element.ContainsKey("ScoreScreen") ? element["ScoreScreen"].AsBoolean : true;

            // defaultRegen is not set by the other constructor, which leaves it at None.
            if (element.ContainsKey("Regeneration"))
                this.defaultRegen = Serialization.ParseContourRegeneration((string)element["Regeneration"]);
            // A missing key leaves that phase as an empty array.
            if (element.ContainsKey("PreTest"))
                this.pretestSets = ParseContourSetList(element["PreTest"]);
            if (element.ContainsKey("Initial"))
                this.initialSets = ParseContourSetList(element["Initial"]);
            if (element.ContainsKey("Repeated"))
                this.repeatSets = ParseContourSetList(element["Repeated"]);
            if (element.ContainsKey("PostTest"))
                this.finalSets = ParseContourSetList(element["PostTest"]);
            if (element.ContainsKey("Parameters"))
                this.defaultParameters = ParseContourParameterList(element["Parameters"]);
        }

        protected override void _PopulateJSONObject(JsonObject jsonObject)
        {
            jsonObject.Add("Timer", (double)this.timer);
            // Tutorial is written only when true, and ScoreScreen only when false.
            if (this.includeTutorial)
                jsonObject.Add("Tutorial", this.includeTutorial);
            if (!this.showScoreScreen)
                jsonObject.Add("ScoreScreen", this.showScoreScreen);
            if (this.defaultRegen != ContourRegeneration.None)
                jsonObject.Add("Regeneration", Serialization.ToSerializationString(this.defaultRegen));
            // Empty phases are left out; parsing gives them back as empty arrays.
            if (this.pretestSets.Length > 0)
                jsonObject.Add("PreTest", SerializeContourSets(this.pretestSets));
            if (this.initialSets.Length > 0)
                jsonObject.Add("Initial", SerializeContourSets(this.initialSets));
            if (this.repeatSets.Length > 0)
                jsonObject.Add("Repeated", SerializeContourSets(this.repeatSets));
            if (this.finalSets.Length > 0)
                jsonObject.Add("PostTest", SerializeContourSets(this.finalSets));
            if (this.defaultParameters.Length > 0)
                jsonObject.Add("Parameters", SerializeContourParameterList(this.defaultParameters));
        }

        public override void ExecuteElement(bool resuming)
        {
            // A fresh start clears the contour coordinator first, while a resume keeps its state.
            if (!resuming)
            {
                ContourGameCoordinator.CleanUpElement();
            }

            // Training is prepared from this element before the move to the Task state.
            GameModeCoordinator.PrepareContourTraining(this);
            GameModeCoordinator.HandleTransition(GameState.Task);
        }

        public override void CleanupElement()
        {
            ContourGameCoordinator.CleanUpElement();
            GameModeCoordinator.ClearPlayerTimer();
        }

        private static ContourSet[] ParseContourSetList(JsonValue element)
        {
            // A value that is not a JSON array gives an empty result, not an error.
            var setArray = element.AsJsonArray;
            if (setArray == null)
                return new ContourSet[0];

            var sets = new List<ContourSet>();
            // Entries that throw ParsingException are logged and skipped, so three entries with a
            // bad second one give two sets; other exceptions are not caught.
            foreach (JsonObject set in setArray)
            {
                try
                {
                    sets.Add(new ContourSet(set));
                }
                catch (ParsingException exception)
                {
                    Debug.LogException(exception);
                }
            }
            return sets.ToArray();
        }

        /// <summary>
        /// Public because ContourSet uses it for its own Parameters key; like the set parser, it
        /// drops and logs entries that fail to parse.
        /// </summary>
        public static ContourAdaptiveParameter[] ParseContourParameterList(JsonValue element)
        {
            var parameterArray = element.AsJsonArray;
            if (parameterArray == null)
                return new ContourAdaptiveParameter[0];

            var parameters = new List<ContourAdaptiveParameter>();
            foreach (string parameter in parameterArray)
            {
                try
                {
                    parameters.Add(Serialization.ParseContourParameter(parameter));
                }
                catch (ParsingException exception)
                {
                    Debug.LogException(exception);
                }
            }
            return parameters.ToArray();
        }

        private static JsonArray SerializeContourSets(IEnumerable<ContourSet> contourSets)
        {
            var array = new JsonArray();
            foreach (ContourSet contourSet in contourSets)
                array.Add(contourSet.Serialize());
            return array;
        }
        /// <summary>
        /// Reverses ParseContourParameterList, keeping the order of the array.
        /// </summary>
        public static JsonArray SerializeContourParameterList(ContourAdaptiveParameter[] contourParameters)
        {
            var array = new JsonArray();
            foreach (var parameter in contourParameters)
                array.Add(Serialization.ToSerializationString(parameter));
            return array;
        }

    }
}
