/*
 * Checks that feedback chord audio depends on right or wrong, on progression and on its two
 * numeric arguments, and that the level-complete fanfare is four chords long.
 */
using Xunit;

public class FeedbackTests
{
    [Fact]
    public void ChordsFollowTheProgressionAndDifferForRightAndWrong()
    {
        float[] right = new FeedbackChords(true, 1, NoteProgression.Scale, 0, 3).stream;

        Assert.Equal(right, new FeedbackChords(true, 2, NoteProgression.Chromatic, 0, 3).stream);
        // Scale with fourth argument 1 and second argument 1 must produce the same samples as
        // Scale with second argument 8 and fourth argument 0.
        Assert.Equal(new FeedbackChords(true, 1, NoteProgression.Scale, 1, 3).stream, new FeedbackChords(true, 8, NoteProgression.Scale, 0, 3).stream);
        Assert.NotEqual(right, new FeedbackChords(false, 1, NoteProgression.Scale, 0, 3).stream);
        Assert.NotEqual(right, new FeedbackChords(true, 1, NoteProgression.Arpeggio, 0, 3).stream);
        // The fanfare's sample count is four times that of one chord.
        Assert.Equal(4 * right.Length, Fanfare.LevelCompleteFanfare().stream.Length);
    }
}
