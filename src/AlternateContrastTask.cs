/*
 * Runs a Gabor orientation-matching contrast test. Participants tap the Gabor, among several,
 * whose orientation matches an example, while contrast is adjusted between trials to find the
 * lowest contrast they can still find. A tap on an intro Gabor starts a dynamic tutorial, then a
 * static tutorial, each repeating trials until three credited hits, and then the measured task. In
 * each trial SpawnGabors creates one stimulus per container, and each stimulus's LerpHandler
 * chains its contrast stages; a response or timeout calls CleanUpTrial, whose fade-out ends in
 * KillGabor and, once the last stimulus is gone, NextTrial. NextTrial logs the finished trial and
 * climbs the trial, block, phase and frequency levels, each level resetting the shared contrast
 * and response buffers. Every frequency runs DynamicLimit, StaticDrop and StaticScan in turn, and
 * the task ends when the frequency list runs out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BGC.DataStructures.Generic;
using BGC.Extensions.Linq;
using BGC.Mathematics;
using BGC.MonoUtility.Interaction;
using BGC.MonoUtility.Interpolation;
using BGC.UI.Canvas;
using BGC.UI.Dialogs;
using BGC.Utility;
using GaborFunctions;
using PhotoTriggering;
using UnityEngine;
using UnityEngine.UI;

public class AlternateContrastTask : GaborTask
{
    /// <summary>
    /// Declaration order matters: NextPhase moves DynamicLimit to StaticDrop and StaticDrop to
    /// StaticScan with ++, and NextTrial logs trials only for phases declared after Initial. MAX is
    /// the value before any phase has begun.
    /// </summary>
    public enum Phase
    {
        DynamicTutorial,
        StaticTutorial,
        Initial,
        DynamicLimit,
        StaticDrop,
        StaticScan,
        MAX
    }

    [Header("UI")]

    [SerializeField]
    private Button quitButton;

    [SerializeField]
    private GameObject explanationContainer;

    [SerializeField]
    private Text modeText;

    [SerializeField]
    private GameObject endContainer;

    [SerializeField]
    private PhotoTriggerer photoTriggerer;

    [Header("Task Elements")]

    [SerializeField]
    private Text exampleText;

    [SerializeField]
    private GameObject exampleGaborContainer;

    [SerializeField]
    private GameObject fixationCross;

    [SerializeField]
    private RectTransform[] gaborContainers;

    [Header("Explanation Elements")]

    [SerializeField]
    private Text topExplanationText;

    [SerializeField]
    private Text bottomExplanationText;

    [SerializeField]
    private Text leftExplanationText;

    private Phase currentPhase = Phase.MAX;

    /// <summary>
    /// Trial index within the current block. The tutorials start it at -1 because
    /// StartTutorialTrial increments before spawning, and the task resets it to 0 whenever a block
    /// ends.
    /// </summary>
    private int trial;

    /// <summary>
    /// Block index within the current phase, reset to 0 on each phase change; StaticScan uses it to
    /// choose each block's starting step.
    /// </summary>
    private int block;

    /// <summary>
    /// Stimuli still on screen in the current trial. Both cleanup paths iterate a copy because
    /// their kill callbacks remove entries, and the next trial starts only when the set is empty.
    /// </summary>
    private readonly HashSet<VisualStimulus> stimuliSet = new HashSet<VisualStimulus>();

    /// <summary>
    /// Frequency passed to every Gabor. It is written only through CyclesPerDegree, and
    /// DefaultOffset also reads it to choose the offset set.
    /// </summary>
    private float currentSpatialFrequency = 4.0f;

    /// <summary>
    /// Index into ContrastGameCoordinator's raw frequency list. StartTask sets it to -1 so that the
    /// first NextFrequency call selects entry 0.
    /// </summary>
    private int frequencyIndex;

    /// <summary>
    /// Task stimuli are drawn at this size, and the example Gabor at half of it; the value also
    /// scales CyclesPerDegree.
    /// </summary>
    private int GaborPixelSize = 512;

    /// <summary>
    /// Scales cycles per degree by GaborPixelSize / 128, a factor of 4 at 512 pixels, so 2 cycles
    /// per degree becomes 8. It has no getter, so read currentSpatialFrequency instead.
    /// </summary>
    private float CyclesPerDegree { set { currentSpatialFrequency = value * (GaborPixelSize / 128f); } }

    /// <summary>
    /// Target and distractors differ only by these two fixed orientation values, which stay the
    /// same for every frequency and phase.
    /// </summary>
    private float TargetOrientation { get { return 0.5f; } }

    private float DistractorOrientation { get { return 0.0f; } }

    /// <summary>
    /// Step of the last hit for each static block, on a scale where step s means
    /// startingStaticContrast × 0.92^s. Three slots match the at most three StaticScan blocks, and
    /// max minus min measures how well the blocks agree.
    /// </summary>
    private RingBuffer<float> staticLastHitStep = new RingBuffer<float>(3);

    /// <summary>
    /// Contrast paired with each staticLastHitStep entry; its geometric mean is logged as the
    /// frequency's result.
    /// </summary>
    private RingBuffer<float> staticLastHitContrast = new RingBuffer<float>(3);

    /// <summary>
    /// Hit or miss of recent trials, recreated with three slots on entering DynamicLimit and
    /// StaticDrop and cleared between blocks. Block and phase ends are decided by counting its
    /// values, and NextTrial logs element 0.
    /// </summary>
    private RingBuffer<bool> responses;

    /// <summary>
    /// Whether dynamic target hits came early. Only dynamic target taps add to it, and DynamicLimit
    /// does not clear it between blocks, so its two slots can span a block boundary.
    /// </summary>
    private RingBuffer<bool> fastResponses;

    /// <summary>
    /// Contrasts of the last two dynamic target hits; NextBlock caps the next block's contrast with
    /// the larger one and then clears the buffer.
    /// </summary>
    private RingBuffer<float> reactionContrast = new RingBuffer<float>(2);

    /// <summary>
    /// Hit count that drives the feedback chord; it is reset to 0 whenever the phase changes.
    /// </summary>
    private int hitCount;

    /// <summary>
    /// Reference Gabor shown at the top of the screen. It is created when the dynamic tutorial
    /// starts, hidden on explanation screens, and destroyed on focus changes.
    /// </summary>
    private Gabor exampleGabor;

    /// <summary>
    /// These thresholds apply to currentSpatialFrequency, not to cycles per degree; with the factor
    /// of 4 they match 4 and 0.5 cycles per degree.
    /// </summary>
    private const float HIGH_SF_OFFSET_CUTOFF = 16f;

    private const float LOW_SF_OFFSET_CUTOFF = 2f;

    /// <summary>
    /// Contrast the StaticScan blocks start from, derived from the final DynamicLimit contrast when
    /// StaticDrop begins.
    /// </summary>
    private float startingStaticContrast = 0.5f;

    /// <summary>
    /// Higher contrast at which StaticDrop starts, descending geometrically toward
    /// startingStaticContrast over its three trials.
    /// </summary>
    private float startingStaticDropContrast = 0.5f;

    /// <summary>
    /// Target contrast of the current trial: the end of the ramp in dynamic trials and the flash
    /// level in static trials.
    /// </summary>
    private float currentContrast = 0.5f;

    /// <summary>
    /// Level a dynamic trial first fades in to, recomputed in SpawnGabors as currentContrast /
    /// fadeFactor.
    /// </summary>
    private float appearContrast = 0.5f;

    /// <summary>
    /// True only between the moment a trial's stimuli exist and its first response or timeout.
    /// TutorialClick and the task's click and expiry handlers check it, so only the first outcome
    /// of a trial counts.
    /// </summary>
    private bool ongoingTrial;

    /// <summary>
    /// Container index holding the target, drawn uniformly in SpawnGabors.
    /// </summary>
    private int targetPosition = -1;

    /// <summary>
    /// -1 means no position was recorded; SpawnGabors resets it, and a timeout logs it unchanged.
    /// </summary>
    private int responsePosition = -1;

    /// <summary>
    /// -1 means no response contrast was recorded for this trial.
    /// </summary>
    private float responseContrast = -1f;

    /// <summary>
    /// This equals 2^FADE_EXPONENT = 8. A dynamic trial appears at currentContrast / 8 and then fades
    /// toward currentContrast, so a currentContrast of 0.5 appears at 0.0625.
    /// </summary>
    private static readonly float fadeFactor = (float)System.Math.Pow(2.0, FADE_EXPONENT);

    private const float FADE_EXPONENT = 3f;

    /// <summary>
    /// StaticScan lowers contrast by this factor each trial, so trial t of a block with starting
    /// step s shows startingStaticContrast × 0.92^(t + s).
    /// </summary>
    private const float StaticStepDownFactor = 0.92f;

    /// <summary>
    /// Reciprocal of StaticStepDownFactor (1 / 0.92), so cubing it raises a contrast by three
    /// static steps.
    /// </summary>
    private const float StaticStepUpFactor = 1.0869565f;

    /// <summary>
    /// In DynamicLimit the next block's contrast is at most 0.95 of the current one, and a tap
    /// during the ramp counts as fast only below currentContrast × 0.95.
    /// </summary>
    private const float DynamicStepDownFactor = 0.95f;

    /// <summary>
    /// Reciprocal of DynamicStepDownFactor (1 / 0.95).
    /// </summary>
    private const float DynamicStepUpFactor = 1.0526316f;

    /// <summary>
    /// Each read draws a fresh value, so the example and every stimulus get independent offsets.
    /// Random.Range with integer bounds excludes the upper bound.
    /// </summary>
    protected override float DefaultOffset
    {
        get
        {
            // For very high or low spatial frequencies, use 0 or 90 degree offsets
            // because it is easier for participants to compare the orientation of
            // gabors with either offset type.
            if (currentSpatialFrequency >= HIGH_SF_OFFSET_CUTOFF ||
                currentSpatialFrequency <= LOW_SF_OFFSET_CUTOFF)
            {
                return Random.Range(0, 2) / 2f; // Results in 0, 90
            }
            else // In intermediate frequencies, use 0, 45, 90, 135, 180 offsets
            {
                return Random.Range(0, 5) / 4f; // Results in 0, 45, 90, 135, 180
            }
        }
    }

    /// <summary>
    /// Resets the screen to its intro. It removes stimuli left from an earlier visit, shows the
    /// first explanation, and spawns a full-size Gabor. A tap on it, or a 20 s lerp under
    /// AutoAdvance, starts the dynamic tutorial.
    /// </summary>
    public override void FocusAcquired()
    {
        // The quit button is offered only outside study mode.
        quitButton.gameObject.SetActive(!GameModeCoordinator.StudyMode);

        ongoingTrial = false;

        // Destory leftover explanation Gabors if any
        foreach (Transform child in explanationContainer.transform)
        {
            if (child.GetComponent<VisualStimulus>() != null)
            {
                Destroy(child.gameObject);
            }
        }

        if (exampleGabor != null)
        {
            Destroy(exampleGabor.gameObject);
            exampleGabor = null;
        }

        fixationCross.SetActive(false);

        exampleText.gameObject.SetActive(false);

        explanationContainer.SetActive(true);

        endContainer.SetActive(false);

        modeText.gameObject.SetActive(false);
        modeText.text = "Quick Contrast Test";
        leftExplanationText.text = "";
        topExplanationText.text = "Now it is time for a quick contrast test.\n\n" +
                                  "Try to quickly tap the Gabor that matches the orientation of the example given at the top of the screen.";
        bottomExplanationText.text = "Tap the Gabor above to begin the practice.";

        VisualStimulus gabor = SpawnGabor(explanationContainer.transform);
        // The frequency must be set before the intro Gabor's features read
        // currentSpatialFrequency.
        CyclesPerDegree = ContrastGameCoordinator.CyclesPerDegree;
        gabor.SetFeatures(0.500f, TargetOrientation, 0.0f, currentSpatialFrequency);
        gabor.RectTransform.sizeDelta = new Vector2(GaborPixelSize, GaborPixelSize);
        gabor.RectTransform.pivot = new Vector2(.5f, .5f);
        gabor.RectTransform.localPosition = new Vector2();
        gabor.gameObject.AddComponent<VisualStimulusClickEvent>();
        gabor.ClickHandler.Activate(StartTutorialDynamicExamples);
        if (GameModeCoordinator.AutoAdvance)
        {
            // The 20 s lerp changes no contrast; it only acts as a timer that ends in the same
            // callback as a tap.
            gabor.LerpHandler.Activate(20f, null, null, StartTutorialDynamicExamples);
        }
    }
    
    /// <summary>
    /// Clears ongoingTrial so no further tap counts, fades current stimuli out through
    /// CleanUpTrial, and cancels pending coroutines such as a SpawnGabors delay or an explanation
    /// screen.
    /// </summary>
    public override void FocusLost()
    {
        ongoingTrial = false;

        if (exampleGabor != null)
        {
            Destroy(exampleGabor.gameObject);
            exampleGabor = null;
        }

        fixationCross.SetActive(false);

        CleanUpTrial();
        
        StopAllCoroutines();
    }

    /// <summary>
    /// Callback of the intro Gabor. Stripping its click and killing its lerp before destroying it
    /// keeps the tap and the AutoAdvance timer from both starting the tutorial.
    /// </summary>
    private void StartTutorialDynamicExamples(VisualStimulus stim)
    {
        stim.ClickHandler.StripCallback();
        stim.LerpHandler.HardKill();
        Destroy(stim.gameObject);

        explanationContainer.SetActive(false);
        leftExplanationText.text = "Find the Gabor below that matches the orientation of this Gabor:";

        exampleGabor = SpawnGabor(exampleGaborContainer.transform);
        exampleGabor.SetFeatures(0.500f, TargetOrientation, DefaultOffset, currentSpatialFrequency);
        exampleGabor.RectTransform.sizeDelta = new Vector2(GaborPixelSize / 2, GaborPixelSize / 2);
        exampleGabor.RectTransform.pivot = new Vector2(0.5f, 0.5f);
        exampleGabor.RectTransform.localPosition = Vector2.zero;

        trial = -1;
        block = 0;
        // Credited hits need not be consecutive; TutorialKillGabor moves on once three have
        // accumulated.
        tutorialHits = 0;

        currentPhase = Phase.DynamicTutorial;
        photoTriggerer.Trigger("Contrast", "ContrastTest");

        StartTutorialTrial();
    }

    /// <summary>
    /// Runs after the third credited dynamic hit. After a 1 s pause it hides the example, shows the
    /// fixation cross and explanation, and spawns a Gabor at the first container's position whose
    /// tap starts the static tutorial.
    /// </summary>
    private IEnumerator StartTutorialStaticExplanation()
    {
        yield return new WaitForSeconds(1.0f);

        exampleGabor.gameObject.SetActive(false);
        exampleText.gameObject.SetActive(false);

        explanationContainer.SetActive(true);
        fixationCross.SetActive(true);
        leftExplanationText.text = "";
        topExplanationText.text = "For the second phase, the Gabors will only flash quickly.  Keep your eyes on the + and click where the matching Gabor was located.";
        bottomExplanationText.text = "Tap the Gabor above to begin the practice.";

        VisualStimulus gabor = SpawnGabor(gaborContainers[0]);
        gabor.SetFeatures(0.500f, TargetOrientation, 0.0f, currentSpatialFrequency);
        gabor.RectTransform.sizeDelta = new Vector2(GaborPixelSize, GaborPixelSize);
        gabor.RectTransform.pivot = gaborContainers[0].pivot;
        gabor.RectTransform.localPosition = new Vector2();
        gabor.gameObject.AddComponent<VisualStimulusClickEvent>();
        gabor.ClickHandler.Activate(StartTutorialStaticExamples);
        if (GameModeCoordinator.AutoAdvance)
        {
            gabor.LerpHandler.Activate(20f, null, null, StartTutorialStaticExamples);
        }
    }

    /// <summary>
    /// Reuses the exampleGabor created for the dynamic tutorial, giving it a new offset, so that
    /// object must still exist at this point.
    /// </summary>
    private void StartTutorialStaticExamples(VisualStimulus stim)
    {
        stim.ClickHandler.StripCallback();
        stim.LerpHandler.HardKill();
        Destroy(stim.gameObject);

        explanationContainer.SetActive(false);

        exampleText.gameObject.SetActive(true);
        exampleText.text = "";
        leftExplanationText.text = "Find the Gabor below that matches the orientation of this Gabor:";

        exampleGabor.gameObject.SetActive(true);
        exampleGabor.SetFeatures(0.500f, TargetOrientation, DefaultOffset, currentSpatialFrequency);
        exampleGabor.RectTransform.sizeDelta = new Vector2(GaborPixelSize / 2, GaborPixelSize / 2);
        exampleGabor.RectTransform.pivot = new Vector2(0.5f, 0.5f);
        exampleGabor.RectTransform.localPosition = Vector2.zero;

        trial = -1;
        block = 0;
        tutorialHits = 0;

        currentPhase = Phase.StaticTutorial;

        StartTutorialTrial();
    }

    /// <summary>
    /// Runs after the static tutorial. After a 1 s pause it shows the task title, which stays for
    /// the task, and an intro Gabor whose tap calls StartTask.
    /// </summary>
    private IEnumerator StartTaskIntro()
    {
        yield return new WaitForSeconds(1.0f);

        modeText.gameObject.SetActive(true);

        exampleGabor.gameObject.SetActive(false);
        exampleText.gameObject.SetActive(false);

        explanationContainer.SetActive(true);
        fixationCross.SetActive(false);
        leftExplanationText.text = "";

        topExplanationText.text = "Now it's time for the real task.  Find all gabors as quickly as you can.";
 

        bottomExplanationText.text = "Tap the Gabor above to begin.";

        VisualStimulus gabor = SpawnGabor(explanationContainer.transform);
        gabor.SetFeatures(0.500f, TargetOrientation, 0.0f, currentSpatialFrequency);
        gabor.RectTransform.sizeDelta = new Vector2(GaborPixelSize, GaborPixelSize);
        gabor.RectTransform.pivot = new Vector2(.5f, .5f);
        gabor.RectTransform.localPosition = new Vector2();
        gabor.gameObject.AddComponent<VisualStimulusClickEvent>();
        gabor.ClickHandler.Activate(StartTask);
        if (GameModeCoordinator.AutoAdvance)
        {
            gabor.LerpHandler.Activate(20f, null, null, StartTask);
        }
    }

    /// <summary>
    /// Sets the first raw frequency for the example. NextTrial, run in the Initial phase, then
    /// passes straight through NextBlock and NextPhase into DynamicLimit, where NextFrequency
    /// selects index 0 and the first real trial spawns.
    /// </summary>
    private void StartTask(VisualStimulus stim)
    {
        stim.ClickHandler.StripCallback();
        stim.LerpHandler.HardKill();
        Destroy(stim.gameObject);

        CyclesPerDegree = ContrastGameCoordinator.GetRawFrequency(0);
        explanationContainer.SetActive(false);

        exampleText.gameObject.SetActive(true);
        exampleText.text = "Find This Orientation:";
        leftExplanationText.text = "";

        exampleGabor.gameObject.SetActive(true);
        exampleGabor.SetFeatures(0.500f, TargetOrientation, DefaultOffset, currentSpatialFrequency);

        trial = 0;
        block = 0;

        currentPhase = Phase.Initial;
        frequencyIndex = -1;

        hitCount = 0;

        // No Initial trial is shown: the block, phase and frequency checks all return true for
        // Initial, and NextTrial skips logging before responses exists.
        NextTrial();
    }

    /// <summary>
    /// Creates one stimulus at the container's position at contrast 0 and hands it to the current
    /// phase's appear routine, which sets its click handling and first contrast stage. The target
    /// uses SpawnGabor and TargetOrientation; other positions get a broad Gabor distractor. Only
    /// task phases log the spawn.
    /// </summary>
    private void AddGabor(RectTransform parent, bool target = false)
    {
        VisualStimulus visualStimulusObject;
        float orientation;

        if (target)
        {
            visualStimulusObject = SpawnGabor(parent);
            orientation = TargetOrientation;
        }
        else
        {
            visualStimulusObject = Distractor.SpawnDistractor(DistractorType.BroadGabor, parent);
            orientation = DistractorOrientation;
        }

        visualStimulusObject.RectTransform.sizeDelta = new Vector2(GaborPixelSize, GaborPixelSize);
        visualStimulusObject.RectTransform.pivot = parent.pivot;
        visualStimulusObject.RectTransform.localPosition = new Vector2();

        stimuliSet.Add(visualStimulusObject);

        visualStimulusObject.SetFeatures(0f, orientation, DefaultOffset, currentSpatialFrequency);

        switch (currentPhase)
        {
            case Phase.DynamicTutorial:
                StartTutorialDynamicAppear(visualStimulusObject);
                break;
            case Phase.StaticTutorial:
                StartTutorialStaticAppear(visualStimulusObject);
                break;
            case Phase.DynamicLimit:
                StartDynamicAppear(visualStimulusObject);
                visualStimulusObject.LogSpawn(block, trial);
                break;
            case Phase.StaticDrop:
            case Phase.StaticScan:
                StartStaticAppear(visualStimulusObject);
                visualStimulusObject.LogSpawn(block, trial);
                break;
            default:
                Debug.LogError(string.Format("Unexpected Phase: {0}", currentPhase));
                break;
        }
    }

    /// <summary>
    /// End callback of the cleanup fade. It logs the destruction, and when it removes the trial's
    /// last stimulus it calls NextTrial, so the next trial waits for every fade to finish.
    /// </summary>
    private void KillGabor(VisualStimulus stimulus)
    {
        ContrastLogger.LogStimDestroyed(stimulus.Id, stimulus.ObjectType);

        stimuliSet.Remove(stimulus);

        Destroy(stimulus.gameObject);

        if (stimuliSet.Count == 0)
        {
            NextTrial();
        }
    }

    /// <summary>
    /// Ends the trial for all stimuli. It clears ongoingTrial first so later taps are ignored,
    /// strips tap callbacks, and starts a 1/6 s fade to 0 on each stimulus ending in KillGabor.
    /// </summary>
    private void CleanUpTrial()
    {
        ongoingTrial = false;

        foreach (VisualStimulus stimulus in new List<VisualStimulus>(stimuliSet))
        {
            // The fade is logged from whatever contrast the stimulus has reached at cleanup time.
            ContrastLogger.LogContrastLerp(stimulus.Id, stimulus.ObjectType, stimulus.Contrast, 0f, .16666667f);

            stimulus.ClickHandler.StripCallback();
            stimulus.LerpHandler.Activate(.16666667f, new LerpStimulusContrast(0f), null, KillGabor, KillGabor);
        }
    }

    // Begin Static Tutorial

    private void StartTutorialTrial()
    {
        // Each tutorial trial starts with fresh credit. An error or timeout removes the credit,
        // but a later target tap still ends the trial.
        trial++;

        currentContrast = 0.5f;

        tutorialCreditAvailable = true;

        StartCoroutine(SpawnGabors());
    }

    /// <summary>
    /// Ends a tutorial trial whose target timed out. It plays the negative chord, puts a bronze
    /// coin 60 units above the target and fades everything out without credit.
    /// </summary>
    private void StartTutorialNextTrial(VisualStimulus stimulus)
    {
        feedbackPlayer.PlayStream(
            new FeedbackChords(false, GeneralMath.PingPong(hitCount, 21), NoteProgression.Scale, 0, 3).stream);

        GameObject newBronzeCoin = Instantiate(bronzeCoin, feedbackContainer);
        Vector3 offset = stimulus.RectTransform.rect.center + new Vector2(0, 60);
        newBronzeCoin.transform.position = stimulus.transform.position + offset;

        TutorialCleanUpTrial();
    }

    /// <summary>
    /// Dynamic tutorial stimuli fade in to 0.5 over 2 s and hold 8 s before the timeout step.
    /// </summary>
    private void StartTutorialDynamicAppear(VisualStimulus stimulus)
    {
        stimulus.gameObject.AddComponent<VisualStimulusClickEvent>().Activate(TutorialClick);
        stimulus.LerpHandler.Activate(2.0f, new LerpStimulusContrast(0.5f), null, StartTutorialDynamicWait);
    }

    private void StartTutorialDynamicWait(VisualStimulus stimulus)
    {
        stimulus.LerpHandler.Activate(8.0f, null, null, StartTutorialDynamicTimeoutError);
    }

    /// <summary>
    /// After the timeout the target stays visible, without credit, for another 8 s so it can still
    /// be tapped, while distractors fade out over those 8 s. If it is still untapped,
    /// StartTutorialNextTrial ends the trial.
    /// </summary>
    private void StartTutorialDynamicTimeoutError(VisualStimulus stimulus)
    {
        if (stimulus.ObjectType == ObjectType.Target)
        {
            tutorialCreditAvailable = false;
            stimulus.LerpHandler.Activate(8.0f, null, null, StartTutorialNextTrial);
        }
        else
        {
            stimulus.LerpHandler.Activate(8.0f, new LerpStimulusContrast(0.0f));
        }
    }

    /// <summary>
    /// The static tutorial uses the task's static timing at a fixed 0.5: 0.05 s appear, 0.4 s hold
    /// and 0.05 s disappear, then 4.5 s hidden for the target alone.
    /// </summary>
    private void StartTutorialStaticAppear(VisualStimulus stimulus)
    {
        stimulus.gameObject.AddComponent<VisualStimulusClickEvent>().Activate(TutorialClick);
        stimulus.LerpHandler.Activate(STATIC_APPEAR_TIME, new LerpStimulusContrast(0.5f, float.NaN), null, StartTutorialStaticFlat);
    }

    private void StartTutorialStaticFlat(VisualStimulus stimulus)
    {
        stimulus.LerpHandler.Activate(STATIC_FLAT_TIME, null, null, StartTutorialStaticDisappear);
    }

    /// <summary>
    /// Distractors get no end action, so after disappearing they stay at zero contrast and remain
    /// tappable until cleanup.
    /// </summary>
    private void StartTutorialStaticDisappear(VisualStimulus stimulus)
    {
        System.Action<VisualStimulus> endAction = null;

        if (stimulus.ObjectType == ObjectType.Target)
        {
            endAction = StartTutorialStaticHidden;
        }

        stimulus.LerpHandler.Activate(STATIC_DISAPPEAR_TIME, new LerpStimulusContrast(0.0f, float.NaN), null, endAction);
    }

    private const float STATIC_HIDDEN_TIME = 4.5f;
    private void StartTutorialStaticHidden(VisualStimulus stimulus)
    {
        stimulus.LerpHandler.Activate(STATIC_HIDDEN_TIME, null, null, StartTutorialNextTrial);
    }

    /// <summary>
    /// A target tap ends the trial with a gold coin, but it adds to tutorialHits only if no error
    /// or timeout came before it in this trial. A distractor tap removes the credit; in the dynamic
    /// tutorial the trial goes on so the target can still be found, while in the static tutorial it
    /// ends at once.
    /// </summary>
    private void TutorialClick(VisualStimulus stimulus)
    {
        if (!ongoingTrial)
        {
            return;
        }

        if (stimulus.ObjectType == ObjectType.Target)
        {
            feedbackPlayer.PlayStream(
                new FeedbackChords(true, GeneralMath.PingPong(hitCount, 21), NoteProgression.Scale, 0, 3).stream);

            GameObject newGoldCoin = Instantiate(goldCoin, feedbackContainer);
            Vector3 offset = stimulus.RectTransform.rect.center + new Vector2(0, 60);
            newGoldCoin.transform.position = stimulus.transform.position + offset;

            if (tutorialCreditAvailable)
            {
                hitCount++;
                tutorialHits++;
            }

            TutorialCleanUpTrial();
        }
        else
        {
            tutorialCreditAvailable = false;
            feedbackPlayer.PlayStream(
                new FeedbackChords(false, GeneralMath.PingPong(hitCount, 21), NoteProgression.Scale, 0, 3).stream);

            GameObject newXMark = Instantiate(xMark, feedbackContainer);
            Vector3 offset = stimulus.RectTransform.rect.center + new Vector2(0, 60);
            newXMark.transform.position = stimulus.transform.position + offset;

            if (currentPhase == Phase.StaticTutorial)
            {
                TutorialCleanUpTrial();
            }
        }
    }

    /// <summary>
    /// Same fade-out as CleanUpTrial, without logging, ending in TutorialKillGabor.
    /// </summary>
    private void TutorialCleanUpTrial()
    {
        ongoingTrial = false;

        foreach (VisualStimulus stimulus in new List<VisualStimulus>(stimuliSet))
        {
            stimulus.ClickHandler.StripCallback();
            stimulus.LerpHandler.Activate(
                .16666667f, new LerpStimulusContrast(0.0f), null, TutorialKillGabor, TutorialKillGabor);
        }
    }

    /// <summary>
    /// When the last stimulus is gone, this either repeats the tutorial trial or, once three
    /// credited hits exist, moves on: from the dynamic tutorial to the static explanation, and from
    /// the static tutorial to the task intro.
    /// </summary>
    private void TutorialKillGabor(VisualStimulus stimulus)
    {
        stimuliSet.Remove(stimulus);

        Destroy(stimulus.gameObject);

        if (stimuliSet.Count == 0)
        {
            if (tutorialHits >= 3)
            {
                switch (currentPhase)
                {
                    case Phase.DynamicTutorial:
                        StartCoroutine(StartTutorialStaticExplanation());
                        break;
                    case Phase.StaticTutorial:
                        StartCoroutine(StartTaskIntro());
                        break;
                    default:
                        Debug.LogError(string.Format("Unexpected Phase: {0}", currentPhase));
                        break;
                }
            }
            else
            {
                StartTutorialTrial();
            }
        }
    }

    // End Static Tutorial

    private const float DYNAMIC_APPEAR_TIME = .2f;

    /// <summary>
    /// A dynamic trial is a 0.2 s fade-in to appearContrast, a 4 s ramp up to currentContrast, then
    /// a 2 s hold before the target expires, about 6.2 s in all.
    /// </summary>
    private const float DYNAMIC_FADE_TIME = 4.0f;

    private const float DYNAMIC_FLAT_TIME = 2.0f;

    /// <summary>
    /// A static flash lasts 0.5 s in total; with STATIC_HIDDEN_TIME the target can be answered for
    /// about 5 s after onset.
    /// </summary>
    private const float STATIC_APPEAR_TIME = .05f;

    private const float STATIC_FLAT_TIME = .4f;

    private const float STATIC_DISAPPEAR_TIME = .05f;

    /// <summary>
    /// Epoch time at spawn, from which reactionTime is measured; reactionTime stays -1 when no tap
    /// is recorded.
    /// </summary>
    private double trialStartTime;

    private double reactionTime;

    /// <summary>
    /// Step offset of the current static block's first trial (0, 0.5 or -0.5); a hit at trial t is
    /// recorded as step t + startingStep.
    /// </summary>
    private float startingStep;

    private int tutorialHits;

    private bool tutorialCreditAvailable = true;

    /// <summary>
    /// Target and distractors share the same fade-in and ramp. The target's tap handler is swapped
    /// at each stage, so the stage at which it is tapped decides the coin and the fastResponses
    /// entry.
    /// </summary>
    private void StartDynamicAppear(VisualStimulus stimulus)
    {
        if (stimulus.ObjectType == ObjectType.Target)
        {
            stimulus.ClickHandler.Activate(DynamicTargetAppearClick);
        }
        else
        {
            stimulus.ClickHandler.Activate(DistractorClick);
        }

        stimulus.LerpHandler.Activate(
            DYNAMIC_APPEAR_TIME, new LerpStimulusContrast(appearContrast), null, StartDynamicRamp);

        ContrastLogger.LogContrastLerp(stimulus.Id, stimulus.ObjectType, 0f, appearContrast, DYNAMIC_APPEAR_TIME);
    }

    /// <summary>
    /// Only the target goes on to the flat stage and expiry; distractors end the ramp at
    /// currentContrast and stay there until cleanup.
    /// </summary>
    private void StartDynamicRamp(VisualStimulus stimulus)
    {
        System.Action<VisualStimulus> action = null;

        if (stimulus.ObjectType == ObjectType.Target)
        {
            stimulus.ClickHandler.Activate(DynamicTargetFadeClick);
            action = StartDynamicFlat;
        }

        stimulus.LerpHandler.Activate(
            DYNAMIC_FADE_TIME, new ExerpStimulusContrast(currentContrast), null, action);

        ContrastLogger.LogContrastExerp(stimulus.Id, stimulus.ObjectType, 
            stimulus.Contrast, currentContrast, DYNAMIC_FADE_TIME);
    }

    /// <summary>
    /// The target holds its contrast for 2 s. A tap now is a hit that is never fast and earns a
    /// silver coin, and no tap leads to ExpireTargetGabor.
    /// </summary>
    private void StartDynamicFlat(VisualStimulus stimulus)
    {
        stimulus.ClickHandler.Activate(DynamicTargetFlatClick);
        stimulus.LerpHandler.Activate(DYNAMIC_FLAT_TIME, null, null, ExpireTargetGabor);

        ContrastLogger.LogContrastSteady(stimulus.Id, stimulus.ObjectType,
            stimulus.Contrast, DYNAMIC_FLAT_TIME);
    }

    /// <summary>
    /// A tap during the 0.2 s fade-in is a fast hit. Its reactionContrast entry is appearContrast,
    /// not the lower contrast reached on screen, while responseContrast keeps the on-screen value.
    /// CleanUpTrial runs first, so a second tap on any stimulus is ignored.
    /// </summary>
    private void DynamicTargetAppearClick(VisualStimulus gabor)
    {
        if (!ongoingTrial)
        {
            return;
        }

        CleanUpTrial();

        feedbackPlayer.PlayStream(new FeedbackChords(
            true, GeneralMath.PingPong(hitCount++, 21), NoteProgression.Scale, 0, 3).stream);

        GameObject newGoldCoin = Instantiate(goldCoin, feedbackContainer);
        Vector3 offset = gabor.RectTransform.rect.center + new Vector2(0, 60);
        newGoldCoin.transform.position = gabor.transform.position + offset;

        // These fields are read by NextTrial's logging once the cleanup fade has removed every
        // stimulus.
        responses.Add(true);
        fastResponses.Add(true);
        reactionContrast.Add(appearContrast);

        responsePosition = targetPosition;
        responseContrast = gabor.Contrast;
        reactionTime = Epoch.Time - trialStartTime;
    }

    /// <summary>
    /// A tap during the ramp is fast only below currentContrast × 0.95. With currentContrast 0.5, a
    /// tap at 0.40 is fast and a tap at 0.48 is not; the on-screen contrast goes into
    /// reactionContrast.
    /// </summary>
    private void DynamicTargetFadeClick(VisualStimulus gabor)
    {
        if (!ongoingTrial)
        {
            return;
        }

        CleanUpTrial();

        feedbackPlayer.PlayStream(new FeedbackChords(
            true, GeneralMath.PingPong(hitCount++, 21), NoteProgression.Scale, 0, 3).stream);

        GameObject newGoldCoin = Instantiate(goldCoin, feedbackContainer);
        Vector3 offset = gabor.RectTransform.rect.center + new Vector2(0, 60);
        newGoldCoin.transform.position = gabor.transform.position + offset;

        responses.Add(true);
        reactionContrast.Add(gabor.Contrast);
        fastResponses.Add(gabor.Contrast < currentContrast * DynamicStepDownFactor);

        responsePosition = targetPosition;
        responseContrast = gabor.Contrast;
        reactionTime = Epoch.Time - trialStartTime;
    }

    private void DynamicTargetFlatClick(VisualStimulus gabor)
    {
        if (!ongoingTrial)
        {
            return;
        }

        CleanUpTrial();

        feedbackPlayer.PlayStream(new FeedbackChords(
            true, GeneralMath.PingPong(hitCount++, 21), NoteProgression.Scale, 0, 3).stream);

        GameObject newSilverCoin = Instantiate(silverCoin, feedbackContainer);
        Vector3 offset = gabor.RectTransform.rect.center + new Vector2(0, 60);
        newSilverCoin.transform.position = gabor.transform.position + offset;

        responses.Add(true);
        fastResponses.Add(false);
        reactionContrast.Add(gabor.Contrast);

        responsePosition = targetPosition;
        responseContrast = gabor.Contrast;
        reactionTime = Epoch.Time - trialStartTime;
    }

    /// <summary>
    /// Static hits also record the block's last hit. In a block with startingStep 0.5, a hit on
    /// trial 3 stores step 3.5 together with the contrast shown.
    /// </summary>
    private void StaticTargetClick(VisualStimulus gabor)
    {
        if (!ongoingTrial)
        {
            return;
        }

        CleanUpTrial();

        feedbackPlayer.PlayStream(new FeedbackChords(
            true, GeneralMath.PingPong(hitCount++, 21), NoteProgression.Scale, 0, 3).stream);

        GameObject newGoldCoin = Instantiate(goldCoin, feedbackContainer);
        Vector3 offset = gabor.RectTransform.rect.center + new Vector2(0, 60);
        newGoldCoin.transform.position = gabor.transform.position + offset;

        responses.Add(true);

        responsePosition = targetPosition;
        responseContrast = gabor.Contrast;
        reactionTime = Epoch.Time - trialStartTime;

        // Slot 0 is overwritten rather than added to, so repeated hits within a block replace one
        // value instead of using up the three slots. Entries are added only when a static phase or
        // block starts.
        staticLastHitContrast[0] = currentContrast;
        staticLastHitStep[0] = trial + startingStep;
    }

    /// <summary>
    /// Target and distractors flash at currentContrast; contrast changes only between trials, never
    /// within a stimulus.
    /// </summary>
    private void StartStaticAppear(VisualStimulus stimulus)
    {
        if (stimulus.ObjectType == ObjectType.Target)
        {
            stimulus.ClickHandler.Activate(StaticTargetClick);
        }
        else
        {
            stimulus.ClickHandler.Activate(DistractorClick);
        }

        stimulus.LerpHandler.Activate(
            STATIC_APPEAR_TIME, new LerpStimulusContrast(currentContrast), null, StartStaticFlat);

        ContrastLogger.LogContrastLerp(stimulus.Id, stimulus.ObjectType, 0f, currentContrast,
                                       STATIC_APPEAR_TIME);
    }

    private void StartStaticFlat(VisualStimulus stimulus)
    {
        stimulus.LerpHandler.Activate(STATIC_FLAT_TIME, null, null, StartStaticDisappear);

        ContrastLogger.LogContrastSteady(stimulus.Id, stimulus.ObjectType,
            stimulus.Contrast, STATIC_FLAT_TIME);
    }

    private void StartStaticDisappear(VisualStimulus stimulus)
    {
        System.Action<VisualStimulus> endAction = null;

        if (stimulus.ObjectType == ObjectType.Target)
        {
            endAction = StartStaticHidden;
        }

        stimulus.LerpHandler.Activate(STATIC_DISAPPEAR_TIME, new LerpStimulusContrast(0.0f), null, endAction);

        ContrastLogger.LogContrastLerp(stimulus.Id, stimulus.ObjectType, 
            stimulus.Contrast, 0f, STATIC_DISAPPEAR_TIME);
    }
    
    /// <summary>
    /// The target stays invisible but tappable at its position for 4.5 s, then times out.
    /// </summary>
    private void StartStaticHidden(VisualStimulus stimulus)
    {
        stimulus.LerpHandler.Activate(STATIC_HIDDEN_TIME, null, null, ExpireTargetGabor);

        ContrastLogger.LogContrastSteady(stimulus.Id, stimulus.ObjectType, 0f,
            STATIC_HIDDEN_TIME);
    }

    /// <summary>
    /// Target timeout in either task mode. It records a miss and leaves the -1 position, contrast
    /// and reaction time set by SpawnGabors, and any later tap is ignored.
    /// </summary>
    private void ExpireTargetGabor(VisualStimulus stimulus)
    {
        if (!ongoingTrial)
        {
            return;
        }

        CleanUpTrial();

        GameObject newXMark = Instantiate(xMark, feedbackContainer);
        Vector3 offset = stimulus.RectTransform.rect.center + new Vector2(0, 60);
        newXMark.transform.position = stimulus.transform.position + offset;

        responses.Add(false);
    }

    /// <summary>
    /// A distractor tap is a miss. responsePosition is found by matching the distractor's parent
    /// among gaborContainers, and it stays -1 if none matches.
    /// </summary>
    private void DistractorClick(VisualStimulus distractor)
    {
        if (!ongoingTrial)
        {
            return;
        }

        feedbackPlayer.PlayStream(
            new FeedbackChords(false, GeneralMath.PingPong(hitCount, 21), NoteProgression.Scale, 0, 3).stream);
        CleanUpTrial();

        GameObject newXMark = Instantiate(xMark, feedbackContainer);
        Vector3 offset = distractor.RectTransform.rect.center + new Vector2(0, 60);
        newXMark.transform.position = distractor.transform.position + offset;

        responses.Add(false);

        for (int i = 0; i < gaborContainers.Length; i++)
        {
            if (gaborContainers[i] == distractor.transform.parent)
            {
                responsePosition = i;
                break;
            }
        }

        responseContrast = distractor.Contrast;
        reactionTime = Epoch.Time - trialStartTime;
    }

    /// <summary>
    /// Waits 1 s, or 3 s before StaticDrop's first trial, then resets the per-trial response
    /// fields, picks the target container and derives appearContrast; for example, 0.2 / 8 gives
    /// 0.025.
    /// </summary>
    private IEnumerator SpawnGabors()
    {
        if (currentPhase == Phase.StaticDrop && trial == 0)
        {
            yield return new WaitForSeconds(2.0f);
        }

        yield return new WaitForSeconds(1.0f);

        trialStartTime = Epoch.Time;
        reactionTime = -1;
        responseContrast = -1f;
        responsePosition = -1;
        targetPosition = Random.Range(0, gaborContainers.Length);
        appearContrast = currentContrast / fadeFactor;

        for (int i = 0; i < gaborContainers.Length; i++)
        {
            AddGabor(gaborContainers[i], i == targetPosition);
        }

        // Set only after every stimulus exists, so taps during spawning are ignored.
        ongoingTrial = true;
    }

    /// <summary>
    /// Closes the run: clears sub-logs, advances RunNumber, resets static ids, shows the end screen
    /// with a fanfare, and then leaves after a delay.
    /// </summary>
    private void TaskComplete()
    {
        ContrastLogger.ClearSubLogs();
        GameModeCoordinator.RunNumber++;

        StaticIdManager.Reset();

        endContainer.SetActive(true);

        feedbackPlayer.PlayStream(Fanfare.LevelCompleteFanfare().stream);

        StartCoroutine(ProgressAfterDelay());
    }

    /// <summary>
    /// After 2 s, study mode advances to the next level; otherwise the window state is popped.
    /// </summary>
    private IEnumerator ProgressAfterDelay()
    {
        yield return new WaitForSeconds(2.0f);

        if (GameModeCoordinator.StudyMode)
        {
            GameModeCoordinator.AdvanceLevel();
        }
        else
        {
            menuManager.PopWindowState();
        }
    }

    /// <summary>
    /// Returns true once every raw frequency has been used. Otherwise it switches
    /// currentSpatialFrequency to the next one and updates the example with a fresh offset. The
    /// count check comes before GetRawFrequency, so the index passed to it stays below
    /// RawFrequencyCount.
    /// </summary>
    private bool NextFrequency()
    {
        if (++frequencyIndex == ContrastGameCoordinator.RawFrequencyCount)
        {
            return true;
        }

        CyclesPerDegree = ContrastGameCoordinator.GetRawFrequency(frequencyIndex);
        exampleGabor.SpatialFrequency = currentSpatialFrequency;
        exampleGabor.Offset = DefaultOffset;
        return false;
    }

    /// <summary>
    /// Called when a phase completes, and returns true only when the task should end. After Initial
    /// or StaticScan it logs the frequency result (skipped for Initial), moves to the next
    /// frequency and restarts at DynamicLimit; after any other phase it advances one phase. The
    /// switch then sets the new phase's starting contrast and buffers.
    /// </summary>
    private bool NextPhase()
    {
        if (GetFrequencyComplete())
        {
            if (currentPhase != Phase.Initial)
            {
                ContrastLogger.LogOrientationMatchEnd(
                    frequencyIndex, currentSpatialFrequency,
                    staticLastHitContrast.GeometricMean(),
                    staticLastHitStep.Max() - staticLastHitStep.Min());
            }
            
            if (NextFrequency())
            {
                return true;
            }

            staticLastHitContrast.Clear();
            staticLastHitStep.Clear();

            ContrastLogger.LogOrientationMatchStart(frequencyIndex, currentSpatialFrequency);
            currentPhase = Phase.DynamicLimit;
        }
        else
        {
            currentPhase++;
        }

        switch (currentPhase)
        {
            case Phase.DynamicLimit:
                currentContrast = 0.500f;
                responses = new RingBuffer<bool>(3);
                fastResponses = new RingBuffer<bool>(2);
                fixationCross.SetActive(false);
                break;
            case Phase.StaticDrop:
                // Example: a final DynamicLimit contrast of 0.1 gives startingStaticContrast 0.1 ×
                // 1.0869565³ ≈ 0.128 and startingStaticDropContrast ≈ 0.128 × 3.49 ≈ 0.449. Both
                // are capped at 0.5.
                startingStaticContrast = System.Math.Min(0.500f, (float)(currentContrast * System.Math.Pow(StaticStepUpFactor, 3)));
                startingStaticDropContrast = System.Math.Min(0.500f, (float)(startingStaticContrast * System.Math.Pow(StaticStepUpFactor, 15)));
                currentContrast = startingStaticDropContrast;
                responses = new RingBuffer<bool>(3);
                fastResponses = new RingBuffer<bool>(2 * 3);
                fixationCross.SetActive(true);
                startingStep = 0;
                staticLastHitContrast.Clear();
                staticLastHitStep.Clear();
                // Each static phase and block starts with an entry pairing its starting contrast
                // with step startingStep − 1, so the logged mean and spread have values even
                // without a hit.
                staticLastHitContrast.Add(startingStaticContrast);
                staticLastHitStep.Add(startingStep - 1);
                break;
            case Phase.StaticScan:
                // StaticScan restarts from startingStaticContrast and discards StaticDrop's hit
                // records.
                currentContrast = startingStaticContrast;
                startingStep = 0;
                responses.Clear();
                fastResponses.Clear();
                staticLastHitContrast.Clear();
                staticLastHitStep.Clear();
                staticLastHitContrast.Add(startingStaticContrast);
                staticLastHitStep.Add(startingStep - 1);
                break;
            default:
                Debug.LogError(string.Format("Unexpected Phase: {0}", currentPhase));
                break;
        }

        return false;
    }

    /// <summary>
    /// Called when a block completes, and returns true only when the task should end. If the phase
    /// is also complete it hands over to NextPhase and resets block and hitCount; otherwise it
    /// starts another block of the same phase from a new contrast.
    /// </summary>
    private bool NextBlock()
    {
        if (GetPhaseComplete())
        {
            if (NextPhase())
            {
                return true;
            }

            block = 0;
            hitCount = 0;
        }
        else
        {
            block++;
            responses.Clear();

            switch (currentPhase)
            {
                case Phase.DynamicLimit:
                    // Reached only after a DynamicLimit block that ended with two hits, so
                    // reactionContrast holds two entries here. Example: currentContrast 0.5 with
                    // hits at 0.30 and 0.20 gives min(0.475, 0.30) = 0.30.
                    float max = System.Math.Max(reactionContrast[0], reactionContrast[1]);
                    currentContrast = System.Math.Min(currentContrast * DynamicStepDownFactor, max);
                    break;
                case Phase.StaticScan:
                    // Block 1 starts half a step below startingStaticContrast and block 2 half a
                    // step above; with 0.128 these are about 0.123 and 0.134.
                    startingStep = block == 1 ? 0.5f : -0.5f;
                    currentContrast = startingStaticContrast * (float)System.Math.Pow(StaticStepDownFactor, startingStep);
                    staticLastHitContrast.Add(currentContrast);
                    staticLastHitStep.Add(startingStep - 1);
                    break;
                default:
                    Debug.LogError(string.Format("Unexpected Phase: {0}", currentPhase));
                    break;
            }

            reactionContrast.Clear();
        }

        return false;
    }

    /// <summary>
    /// Runs when a trial's last stimulus is gone. It logs the finished trial first, while block,
    /// trial and currentContrast still describe it. Then it ends the block, and possibly the phase,
    /// frequency or task, or steps the contrast for the next trial, and finally spawns that trial.
    /// </summary>
    private void NextTrial()
    {
        if (currentPhase > Phase.Initial)
        {
            ContrastLogger.LogOrientationMatchTrial(
                frequencyIndex, currentPhase, block, trial, currentSpatialFrequency,
                TargetOrientation, targetPosition, responsePosition,
                responses[0], responseContrast, currentContrast, reactionTime);
        }

        if (GetBlockComplete())
        {
            if (NextBlock())
            {
                TaskComplete();
                return;
            }
            trial = 0;
        }
        else
        {
            trial++;

            switch (currentPhase)
            {
                // DynamicLimit keeps the same target contrast for every trial of a block.
                case Phase.DynamicLimit:
                    break;
                case Phase.StaticDrop:
                    // With 0.449 and 0.128 this gives about 0.296 on trial 1 and 0.195 on trial 2.
                    // The block ends after trial 2, so startingStaticContrast itself is never
                    // shown in StaticDrop.
                    currentContrast = startingStaticDropContrast * (float)System.Math.Pow(startingStaticContrast / startingStaticDropContrast, trial / 3.0);
                    break;
                case Phase.StaticScan:
                    currentContrast *= StaticStepDownFactor;
                    break;
                default:
                    Debug.LogError(string.Format("Unexpected Phase: {0}", currentPhase));
                    break;
            }
        }

        StartCoroutine(SpawnGabors());
    }

    /// <summary>
    /// A DynamicLimit block ends at two misses or two hits, so after two or three trials.
    /// StaticDrop ends after trial 2, and StaticScan ends once the three-slot buffer holds two
    /// misses.
    /// </summary>
    private bool GetBlockComplete()
    {
        switch (currentPhase)
        {
            case Phase.Initial:
                return true;
            case Phase.DynamicLimit:
                return (responses.CountElement(false) == 2 || responses.CountElement(true) == 2);
            case Phase.StaticDrop:
                return trial == 2;
            case Phase.StaticScan:
                return responses.CountElement(false) == 2;
            default:
                Debug.LogError(string.Format("Unexpected Phase: {0}", currentPhase));
                return true;
        }
    }

    /// <summary>
    /// True for Initial, so the first frequency gets set up, and for StaticScan, the last phase of
    /// each frequency.
    /// </summary>
    private bool GetFrequencyComplete()
    {
        switch (currentPhase)
        {
            case Phase.Initial:
                return true;
            case Phase.DynamicLimit:
                return false;
            case Phase.StaticDrop:
                return false;
            case Phase.StaticScan:
                return true;
            default:
                Debug.LogError(string.Format("Unexpected Phase: {0}", currentPhase));
                return true;
        }
    }

    /// <summary>
    /// DynamicLimit ends at a block with two misses, or from block 3 onward once the last two
    /// target hits were both slow. StaticDrop lasts one block. StaticScan ends after block 1 if the
    /// recorded steps span less than 2, and otherwise after block 2.
    /// </summary>
    private bool GetPhaseComplete()
    {
        switch (currentPhase)
        {
            case Phase.Initial:
                return true;
            case Phase.DynamicLimit:
                return (responses.CountElement(false) == 2 || 
                        (fastResponses.CountElement(false) == 2 && block >= 3));
            case Phase.StaticDrop:
                return true;
            case Phase.StaticScan:
                return block == 2 || 
                       (block == 1 && staticLastHitStep.Max() - staticLastHitStep.Min() < 2);
            default:
                Debug.LogError(string.Format("Unexpected Phase: {0}", currentPhase));
                return true;
        }
    }

    /// <summary>
    /// Registers the quit handler once for the component's lifetime, since FocusAcquired can run
    /// many times.
    /// </summary>
    private void Awake()
    {
        quitButton.onClick.AddListener(Quit);
    }

    /// <summary>
    /// Asks for confirmation. On Yes or Confirm it stops coroutines, leaves the screen, logs the
    /// frequency end with -1 in place of the contrast mean and step spread, clears sub-logs and
    /// advances RunNumber as TaskComplete does; Cancel leaves the task running.
    /// </summary>
    private void Quit()
    {
        ModalDialog.ShowSimpleModal(
            ModalDialog.Mode.YesNo,
            "Quit Task",
            "Are you sure want to quit the task?",
            (response) => 
            {
                switch (response)
                {
                    case ModalDialog.Response.Confirm:
                    case ModalDialog.Response.Yes:
                        StopAllCoroutines();
                        menuManager.PopWindowState();
                        ContrastLogger.LogOrientationMatchEnd(frequencyIndex, currentSpatialFrequency, -1, -1);
                        ContrastLogger.ClearSubLogs();
                        GameModeCoordinator.RunNumber++;
                        break;
                    case ModalDialog.Response.Cancel:
                        break;
                    default:
                        Debug.LogError(string.Format("Unexpected ModalDialog.Response: {0}", response));
                        break;
                }
            });
    }
}
