using System.Collections.Generic;
using BGC.UI.Panels;
using UnityEngine;

/// <summary>
/// Shows one window at a time and keeps the states it passed through, so PopWindowState goes back.
/// A window loses focus and is hidden when it is left, and is shown and gains focus when it is set.
/// States whose window is not part of this project only change the state.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public enum WindowState
    {
        Title,
        Message,
        ContrastTutorial,
        ContrastTask,
        SFLimitTask,
        AltContrastTask,
        DynamicThresholdTask,
        ContourTutorial,
        SimpleContourTask,
        MidModeScoreScreen,
        EndModeScoreScreen,
        EndSessionScoreScreen,
        MAX
    }

    //-------------------
    #region Engine References

    [Header("Windows")]
    [SerializeField] private GaborTask altContrastTask = null;
    #endregion

    private readonly Stack<WindowState> windowStates = new Stack<WindowState>();

    /// <summary>
    /// The window shown now; Title before any other is set.
    /// </summary>
    public WindowState CurrentState
    {
        get { return windowStates.Count > 0 ? windowStates.Peek() : WindowState.Title; }
    }

    public void SetWindowState(WindowState state, ShowPanelMode mode)
    {
        WindowState previous = CurrentState;
        windowStates.Push(state);
        ChangeWindow(previous, state);
    }

    public void PopWindowState()
    {
        if (windowStates.Count == 0)
        {
            Debug.LogError("No window state to return from.");
            return;
        }

        WindowState previous = windowStates.Pop();
        ChangeWindow(previous, CurrentState);
    }

    private void ChangeWindow(WindowState previous, WindowState next)
    {
        Debug.Log(string.Format("Window: {0}", next));

        GaborTask previousWindow = GetWindow(previous);
        if (previousWindow != null)
        {
            previousWindow.FocusLost();
            previousWindow.gameObject.SetActive(false);
        }

        GaborTask nextWindow = GetWindow(next);
        if (nextWindow != null)
        {
            nextWindow.gameObject.SetActive(true);
            nextWindow.FocusAcquired();
        }
    }

    private GaborTask GetWindow(WindowState state)
    {
        return state == WindowState.AltContrastTask ? altContrastTask : null;
    }
}
