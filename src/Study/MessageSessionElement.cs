using BGC.IO;
using BGC.Study;
using BGC.Utility;
using LightJson;
using UnityEngine;

namespace Study
{
    /// <summary>
    /// Shows a message screen: executing it only moves GameModeCoordinator to the Message state and
    /// ignores resuming. Message, ButtonText, EnforceTimer and TimeLimit are always written and are
    /// read from JSON without key checks; ShowTimer, RequirePassword and PreventSkip default to
    /// false and are written only when true.
    /// </summary>
    public class MessageSessionElement : SessionElement
    {
        public override string ElementType { get { return Serialization.ToSerializationString(SessionElementType.Message); } }

        public string message;
        public string buttonText;
        public bool requirePassword;
        public bool autoProgress;
        public float timeLimit;        // time in seconds
        public bool showTimer;
        public bool preventSkip;

        /// <summary>
        /// The parameter order differs from the field order, and timeLimit defaults to 1 second.
        /// </summary>
        public MessageSessionElement(string message, string buttonText, bool autoProgress, bool preventSkip = false, float timeLimit = 1f, bool showTimer = false, bool requirePassword = false)
        {
            this.message = message;
            this.buttonText = buttonText;
            this.autoProgress = autoProgress;
            this.preventSkip = preventSkip;
            this.timeLimit = timeLimit;
            this.showTimer = showTimer;
            this.requirePassword = requirePassword;
        }

        public MessageSessionElement(JsonObject element) : base(element)
        {
            this.message = (string)element["Message"];
            this.buttonText = (string)element["ButtonText"];
            // The JSON key EnforceTimer fills the autoProgress field.
            this.autoProgress = (bool)element["EnforceTimer"];
            this.timeLimit = (float)element["TimeLimit"].AsNumber;
            // A missing key gives false, which is also the value that serialization leaves out.
            this.showTimer = element.ContainsKey("ShowTimer") ? element["ShowTimer"].AsBoolean : false;
            this.requirePassword = element.ContainsKey("RequirePassword") ? element["RequirePassword"].AsBoolean : false;
            this.preventSkip = element.ContainsKey("PreventSkip") ? element["PreventSkip"].AsBoolean : false;
        }

        protected override void _PopulateJSONObject(JsonObject jsonObject)
        {
            jsonObject.Add("Message", message);
            jsonObject.Add("ButtonText", buttonText);
            // The required keys are always written, so the JSON constructor can read them back
            // without checks.
            jsonObject.Add("EnforceTimer", autoProgress);
            jsonObject.Add("TimeLimit", (double)timeLimit);
            if (showTimer)
                jsonObject.Add("ShowTimer", showTimer);
            if (requirePassword)
                jsonObject.Add("RequirePassword", requirePassword);
            if (preventSkip)
                jsonObject.Add("PreventSkip", preventSkip);
        }

        public override void ExecuteElement(bool resuming)
        {
            GameModeCoordinator.HandleTransition(GameState.Message);
        }
    }
}
