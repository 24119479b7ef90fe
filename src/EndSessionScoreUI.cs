using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The score screen at the end of a session: one line per game mode played, with its medal and the
/// level and score the player started the session with.
/// </summary>
public class EndSessionScoreUI : MonoBehaviour
{
    [SerializeField] private Text scoreText = null;

    public void PrepareScoreScreen(string[] modes, Medal[] medals, float[] levels, int[] scores)
    {
        var lines = new StringBuilder();
        for (int i = 0; i < modes.Length; i++)
        {
            lines.AppendLine(string.Format("{0}: {1}  Level {2}  Score {3}", modes[i], medals[i], levels[i], scores[i]));
        }
        scoreText.text = lines.ToString();
    }

    /// <summary>
    /// The score a medal adds: its rank, Miss 0 up to Gold 3.
    /// </summary>
    public static int GetScoreValue(Medal medal)
    {
        if (medal < Medal.Miss || medal >= Medal.MAX)
        {
            Debug.LogError(string.Format("Unexpected Medal: {0}", medal));
            return 0;
        }

        return (int)medal;
    }

    /// <summary>
    /// The levels a medal adds: its rank, as for the score.
    /// </summary>
    public static float GetLevelValue(Medal medal)
    {
        return GetScoreValue(medal);
    }
}
