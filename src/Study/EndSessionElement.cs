/*
 * Ends a session: it shows either the End or the Message state, then clears every log, increments
 * the session number, resets the element number, marks the session as no longer in progress and
 * saves player data. Instructions is read from JSON without a key check; ShowScore defaults to
 * true and is written only when false.
 */
using BGC.IO;
using BGC.Study;
using BGC.Users;
using LightJson;
using UnityEngine;

namespace Study
{
    public class EndSessionElement : SessionElement
    {
        public override string ElementType { get { return Serialization.ToSerializationString(SessionElementType.End); } }

        public string instructions;
        public bool showScore;

        public EndSessionElement(string instructions, bool showScore = true)
        {
            this.instructions = instructions;
            this.showScore = showScore;
        }

        public EndSessionElement(JsonObject element) : base(element)
        {
            this.instructions = (string)element["Instructions"];
            showScore = element.ContainsKey("ShowScore") ? element["ShowScore"].AsBoolean : true;
        }

        protected override void _PopulateJSONObject(JsonObject jsonObject)
        {
            jsonObject.Add("Instructions", instructions);
            if (!showScore)
                jsonObject.Add("ShowScore", showScore);
        }

        public override void ExecuteElement(bool resuming)
        {
            // showScore chooses the End state; otherwise the Message state is used.
            if (showScore)
            {
                GameModeCoordinator.HandleTransition(GameState.End);
            }
            else
            {
                GameModeCoordinator.HandleTransition(GameState.Message);
            }

            // The bookkeeping runs after the state change, and PlayerData.Save comes last so that
            // the new session number and the reset element number are stored.
            LogManager.ClearAllLogs();
            ProtocolManager.SessionNumber += 1;
            ProtocolManager.ElementNumber = 0;
            ProtocolManager.SessionInProgress = false;
            PlayerData.Save();
        }
    }
}
