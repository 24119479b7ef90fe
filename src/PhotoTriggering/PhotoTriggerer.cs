/*
 * Flashes a UI Image white for a short time on each Trigger call and then returns it to black,
 * logging every flash through LogManager. Trigger turns the image white and sets an off time;
 * Update, run every frame, restores black once Time.time has passed that off time. SetActive turns
 * triggering on or off and clears any flash in progress. A Trigger call made while triggering is
 * disabled, or while a flash is still showing, does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Study;

namespace PhotoTriggering
{
    [RequireComponent(typeof(Image))]
    public class PhotoTriggerer : MonoBehaviour
    {

        [SerializeField] private Image triggerImage;
        private bool triggerState;
        private float triggerOffTime;
        private bool triggeringEnabled;

        /// <summary>
        /// Seconds. Update checks the off time only once per frame, so at frame rates under 100 the
        /// white lasts exactly one frame.
        /// </summary>
        private const float TRIGGER_DURATION = 0.01f;


        private void Awake()
        {
            // Starts black so that nothing shows before the first trigger.
            triggerImage.color = Color.black;
        }

        private void Update()
        {
            if (triggerState)
            {
                Debug.Log("Active Frame");
                // The comparison is strict and runs only in later frames, so the trigger frame
                // itself always renders white.
                if (Time.time > triggerOffTime)
                {
                    triggerState = false;
                    triggerOffTime = 0;
                    triggerImage.color = Color.black;
                }
            }
        }

        public void SetActive(bool active)
        {
            // Returns early only when the object's active state and the enabled flag both already
            // match; in every other case the flash state is reset, which cuts short any flash
            // still showing.
            if (gameObject.activeSelf == active && triggeringEnabled == active)
                return;

            triggeringEnabled = active;
            triggerState = false;
            triggerOffTime = 0;
            triggerImage.color = Color.black;
            gameObject.SetActive(active);
        }

        /// <summary>
        /// Causes the <see cref="PhotoTriggerer"/> to perform its specified action. In this case, sets the <see cref="PhotoTriggerer" /> to flash all white for its set duration.
        /// </summary>
        public void Trigger(string gameMode, string gameSubMode)
        {
            if (!triggeringEnabled)
                return;

            // A second trigger during a flash is dropped and not logged, so log entries match the
            // white frames.
            if (triggerState)
            {
                Debug.LogError("Trigger called when already triggered - ignoring");
                return;
            }

            triggerState = true;
            triggerImage.color = Color.white;
            // The off time is measured from the current frame's Time.time, not from real time.
            triggerOffTime = Time.time + TRIGGER_DURATION;
            LogManager.LogTrigger(gameMode, gameSubMode);
        }
    }
}
