using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The score screen shown when a contrast element's time runs out, before its final sets.
/// </summary>
public class MidModeScoreUI : MonoBehaviour
{
    [SerializeField] private Text bodyText = null;
    [SerializeField] private Text scoreText = null;

    public void PrepareMidScoreScreen(string body, int[] scores)
    {
        bodyText.text = body;
        scoreText.text = MedalCounts(scores);
    }

    /// <summary>
    /// The medal counts of scores ordered miss, bronze, silver, gold, best first.
    /// </summary>
    public static string MedalCounts(int[] scores)
    {
        return string.Format("Gold: {0}  Silver: {1}  Bronze: {2}  Miss: {3}", scores[3], scores[2], scores[1], scores[0]);
    }
}
