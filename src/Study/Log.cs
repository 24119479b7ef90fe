using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Study
{
/// <summary>
/// Kinds of session element recorded in the logs; MAX is one past the last real kind, so it works
/// as a count and must stay last.
/// </summary>
public enum SessionElementType
    {
        Contrast,
        Contour,
        Message,
        End,     // Game end
        MAX
    }
}



/// <summary>
/// Stimulus kinds written to the log; keep MAX last so it equals the number of kinds.
/// </summary>
public enum StimulusLogType
    {
        Gabor,
        Shape,
		Gaussian,
		Noise,
        ScratchyNoise,
        MAX
    }


// The subset of KeyValue words that we store in the logs

public static class SessionKeys
{
    public const string Level = "Level";
    public const string SessionNumber = "SessionNumber";
    public const string ReactionTime = "ReactionTime";
    
}
