using BGC.Audio;
using GaborFunctions;
using UnityEngine;

/// <summary>
/// Base of the task windows that show gabors: the menu, the feedback sound and coins, and the focus
/// calls MenuManager makes when the window is shown or left.
/// </summary>
public abstract class GaborTask : MonoBehaviour
{
    [Header("Engine References")]
    [SerializeField] protected MenuManager menuManager = null;
    [SerializeField] protected SoundPlayer feedbackPlayer = null;
    [SerializeField] protected Transform feedbackContainer = null;

    [Header("Feedback")]
    [SerializeField] protected GameObject goldCoin = null;
    [SerializeField] protected GameObject silverCoin = null;
    [SerializeField] protected GameObject bronzeCoin = null;
    [SerializeField] protected GameObject xMark = null;

    /// <summary>
    /// The phase offset given to a new gabor.
    /// </summary>
    protected virtual float DefaultOffset
    {
        get { return 0f; }
    }

    /// <summary>
    /// A new target gabor under the parent.
    /// </summary>
    protected Gabor SpawnGabor(Transform parent)
    {
        return Gabor.Spawn(parent, ObjectType.Target);
    }

    public abstract void FocusAcquired();

    public abstract void FocusLost();
}
