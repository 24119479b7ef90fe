// Stand-in for the BGC library's UI, audio and localization pieces (BGC.UI.Dialogs,
// BGC.UI.Panels, BGC.UI.Canvas, BGC.Audio, BGC.Localization). The dialog stays open until the host
// answers it; the sound output is a device stand-in that takes samples and plays nothing.
using System;
using UnityEngine;

namespace BGC.UI.Dialogs
{
    public static class ModalDialog
    {
        public enum Mode
        {
            YesNo
        }

        public enum Response
        {
            Confirm,
            Yes,
            Cancel
        }

        private static Action<Response> pending;

        public static bool IsOpen => pending != null;

        public static void ShowSimpleModal(Mode mode, string title, string body, Action<Response> callback)
        {
            Debug.Log($"Dialog: {title} - {body}");
            pending = callback;
        }

        /// <summary>
        /// The host's answer, as a press of one of the dialog's buttons; it closes the dialog.
        /// </summary>
        public static void Answer(Response response)
        {
            Action<Response> callback = pending;
            pending = null;
            callback?.Invoke(response);
        }
    }
}

namespace BGC.UI.Panels
{
    public enum ShowPanelMode
    {
        Fade
    }
}

namespace BGC.UI.Canvas
{
    internal static class NamespaceMarker { }
}

namespace BGC.Localization
{
    internal static class NamespaceMarker { }
}

namespace BGC.Audio
{
    /// <summary>
    /// The sound output: it takes the samples of a stream and plays nothing.
    /// </summary>
    public class SoundPlayer : MonoBehaviour
    {
        public void PlayStream(float[] samples) { }
    }
}
