/*
 * Declares a click channel whose target is a VisualStimulus, and a subclass of it that logs each
 * click before the channel's callbacks. The log takes the target's Id, ObjectType and Contrast,
 * together with the pointer's press position.
 */
using GaborFunctions;
using BGC.MonoUtility.Interaction;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GaborFunctions
{
    public class VisualStimulusClickEvent : ClickComponentChannel<VisualStimulus> { }
}

namespace GaborFunctions
{
    public class LoggingStimulusClickEvent : VisualStimulusClickEvent
    {
        protected override void OnClickPreCallback(PointerEventData eventData)
        {
            // The press position is logged, not the release position, so a drag logs where the
            // press began.
            ContrastLogger.LogClick(this.Target.Id, this.Target.ObjectType, eventData.pressPosition.x, eventData.pressPosition.y, this.Target.Contrast, true);
        }
    }
}
