using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The score screen at the end of a game mode: the mode's medal and its medal counts.
/// </summary>
public class EndModeScoreUI : MonoBehaviour
{
    [SerializeField] private Text titleText = null;
    [SerializeField] private Text medalText = null;
    [SerializeField] private Text scoreText = null;

    public void PrepareScoreScreen(string title, Medal medal, int[] scores)
    {
        titleText.text = title;
        medalText.text = medal.ToString();
        scoreText.text = MidModeScoreUI.MedalCounts(scores);
    }
}
