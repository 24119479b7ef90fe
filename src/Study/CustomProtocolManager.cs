using BGC.Study;
using UnityEngine;

namespace Study
{
    public static class CustomProtocolManager
    {
        /// <summary>
        /// The default protocol version to create when nothing is specified in the PlayerData file.
        /// </summary>
        public const int protocolDefaultSetVersion = 30;

        /// <summary>
        /// Must be called before loading any Protocols to setup the CustomProtocolManager.
        /// </summary>
        public static void InitializeProtocolManager()
        {
            // The four handlers are passed by position, so their order has to match what
            // RegisterSpecializers expects.
            ProtocolManager.RegisterSpecializers
            (
                CustomSessionElementCleanup,
                CleanUpSessionElement,
                ParseSessionElement,
                null
            );
        }

        /// <summary>
        /// The specialized cleanup routine for when the session is aborted (Game Interrupted).
        /// </summary>
        private static void CustomSessionElementCleanup()
        {
            // An aborted session keeps the run counter, so that a resume counts on from it.
            GameModeCoordinator.HandleTransition(GameState.Complete_Improper);
        }

        /// <summary>
        /// The cleanup routine to execute before each main session element.
        /// </summary>
        /// <param name="resuming">Whether or not the new element is resuming a previously aborted element's task or starting fresh.</param>
        private static void CleanUpSessionElement(bool resuming)
        {
            // RunNumber counts the resumed attempts at one element. For example, a fresh start
            // gives 0, and resuming twice gives 1 and then 2.
            LogManager.ClearElementLogs();
            if (resuming)
                GameModeCoordinator.RunNumber += 1;
            else
                GameModeCoordinator.RunNumber = 0;
        }

        /// <summary>
        /// This method is called by BGC.Study.ProtocolManager.ParseSessionElement for each session element from the Protocol file.
        /// Here, we may parse any custom SessionElementTypes like below, otherwise, pass the deifferent SessionElementTypes to the default
        /// parsers in BGC.Study.ProtocolManager itself.
        /// </summary>
        public static SessionElement ParseSessionElement(LightJson.JsonObject element)
        {
            // "Type" is required. An unknown type gives null after logging, so the caller has to
            // cope with a null element.
            var type = Serialization.ParseSessionElementType((string)element["Type"]);

            switch (type)
            {
                case SessionElementType.Contrast:
                    return new ContrastSessionElement(element);
                case SessionElementType.Contour:
                    return new ContourSessionElement(element);
                case SessionElementType.Message:
                    return new MessageSessionElement(element);
                case SessionElementType.End:
                    return new EndSessionElement(element);
                default:
                    Debug.LogError($"Unexpected SessionElementType: {type}");
                    return null;
            }
        }
    }
}
