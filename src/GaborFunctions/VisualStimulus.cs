using BGC.MonoUtility.Interpolation;
using UnityEngine;

namespace GaborFunctions
{
    /// <summary>
    /// A stimulus on screen: what it is (target or distractor), its contrast, and the channels that
    /// take its clicks and change its contrast over time. Nothing is drawn.
    /// </summary>
    public abstract class VisualStimulus : MonoBehaviour
    {
        public int Id { get; protected set; }

        public ObjectType ObjectType { get; protected set; }

        public float Contrast { get; set; }

        public RectTransform RectTransform
        {
            get { return (RectTransform)transform; }
        }

        /// <summary>
        /// The logging click handler every stimulus is spawned with.
        /// </summary>
        public VisualStimulusClickEvent ClickHandler { get; protected set; }

        public LerpChannel<VisualStimulus> LerpHandler { get; protected set; }

        public abstract void SetFeatures(float contrast, float orientation, float offset, float spatialFrequency);

        /// <summary>
        /// Write this stimulus's spawn line to the contrast spawn log.
        /// </summary>
        public abstract void LogSpawn(int block, int trial);
    }

    public class Gabor : VisualStimulus
    {
        public float Orientation { get; set; }

        public float SpatialFrequency { get; set; }

        public float Offset { get; set; }

        /// <summary>
        /// A new gabor under the parent, with the next id, a logging click handler and a lerp
        /// channel.
        /// </summary>
        public static Gabor Spawn(Transform parent, ObjectType type)
        {
            GameObject gameObject = new GameObject("Gabor");
            gameObject.transform.SetParent(parent, false);

            Gabor gabor = gameObject.AddComponent<Gabor>();
            gabor.Id = StaticIdManager.GetNextId();
            gabor.ObjectType = type;
            gabor.ClickHandler = gameObject.AddComponent<LoggingStimulusClickEvent>();
            gabor.LerpHandler = gameObject.AddComponent<LerpChannel<VisualStimulus>>();

            return gabor;
        }

        public override void SetFeatures(float contrast, float orientation, float offset, float spatialFrequency)
        {
            Contrast = contrast;
            Orientation = orientation;
            Offset = offset;
            SpatialFrequency = spatialFrequency;
        }

        public override void LogSpawn(int block, int trial)
        {
            Vector3 position = transform.position;
            ContrastLogger.SpawnLog.LogSpawnedGabor(Id, block, trial, ObjectType, position.x, position.y, SpatialFrequency, Contrast, Orientation, Offset);
        }
    }

    public static class Distractor
    {
        /// <summary>
        /// A distractor of the given type under the parent. Only BroadGabor, a gabor marked as a
        /// distractor, is part of this project.
        /// </summary>
        public static VisualStimulus SpawnDistractor(DistractorType distractorType, Transform parent)
        {
            switch (distractorType)
            {
                case DistractorType.BroadGabor:
                    return Gabor.Spawn(parent, ObjectType.Distractor);

                default:
                    Debug.LogError(string.Format("Unsupported DistractorType: {0}", distractorType));
                    return null;
            }
        }
    }

    /// <summary>
    /// Hands out stimulus ids in order, from 0 after each Reset.
    /// </summary>
    public static class StaticIdManager
    {
        private static int nextId;

        public static int GetNextId()
        {
            return nextId++;
        }

        public static void Reset()
        {
            nextId = 0;
        }
    }

    /// <summary>
    /// Moves a stimulus's contrast linearly to the target, from its contrast at the start, or from
    /// start when start is a number.
    /// </summary>
    public class LerpStimulusContrast : ILerpAction<VisualStimulus>
    {
        private readonly float target;
        private readonly float start;
        private float initial;
        private VisualStimulus stimulus;

        public LerpStimulusContrast(float target, float start = float.NaN)
        {
            this.target = target;
            this.start = start;
        }

        public void Initialize(VisualStimulus stimulus)
        {
            this.stimulus = stimulus;
            initial = float.IsNaN(start) ? stimulus.Contrast : start;
        }

        public void CallAction(float t)
        {
            stimulus.Contrast = initial + (target - initial) * t;
        }
    }

    /// <summary>
    /// Moves a stimulus's contrast geometrically from its contrast at the start to the target, so
    /// equal times give equal ratios.
    /// </summary>
    public class ExerpStimulusContrast : ILerpAction<VisualStimulus>
    {
        private readonly float target;
        private float initial;
        private VisualStimulus stimulus;

        public ExerpStimulusContrast(float target)
        {
            this.target = target;
        }

        public void Initialize(VisualStimulus stimulus)
        {
            this.stimulus = stimulus;
            initial = stimulus.Contrast;
        }

        public void CallAction(float t)
        {
            stimulus.Contrast = initial * (float)System.Math.Pow(target / initial, t);
        }
    }
}
