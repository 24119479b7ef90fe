using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The feedback sound for an answer: a chord on the note the progression gives for the step, major
/// for a right answer and diminished for a wrong one, fading out. The samples are in stream (mono,
/// SAMPLE_RATE per second).
/// </summary>
public class FeedbackChords
{
    public const int SAMPLE_RATE = 44100;

    private const double BASE_FREQUENCY = 261.63; // middle C
    private const double DURATION = 0.25;
    private const double DECAY = 8.0;

    private static readonly int[] scaleSteps = { 0, 2, 4, 5, 7, 9, 11 };
    private static readonly int[] arpeggioSteps = { 0, 4, 7 };
    private static readonly int[] rightChord = { 0, 4, 7, 12 };
    private static readonly int[] wrongChord = { 0, 3, 6, 9 };

    public readonly float[] stream;

    /// <param name="correct">Whether the answer was right.</param>
    /// <param name="step">The position along the progression; higher steps give higher notes.</param>
    /// <param name="progression">How steps map to notes.</param>
    /// <param name="octave">Octaves above middle C.</param>
    /// <param name="noteCount">Notes in the chord, at most four.</param>
    public FeedbackChords(bool correct, int step, NoteProgression progression, int octave, int noteCount)
    {
        int root = 12 * octave + GetSemitone(step, progression);
        int[] chord = correct ? rightChord : wrongChord;
        int notes = System.Math.Min(noteCount, chord.Length);

        stream = new float[(int)(DURATION * SAMPLE_RATE)];
        for (int note = 0; note < notes; note++)
        {
            double frequency = BASE_FREQUENCY * System.Math.Pow(2.0, (root + chord[note]) / 12.0);
            for (int i = 0; i < stream.Length; i++)
            {
                double t = i / (double)SAMPLE_RATE;
                stream[i] += (float)(System.Math.Sin(2.0 * System.Math.PI * frequency * t) * System.Math.Exp(-DECAY * t) / notes);
            }
        }
    }

    private static int GetSemitone(int step, NoteProgression progression)
    {
        switch (progression)
        {
            case NoteProgression.Chromatic:
                return step;
            case NoteProgression.Scale:
                return 12 * (step / scaleSteps.Length) + scaleSteps[step % scaleSteps.Length];
            case NoteProgression.Arpeggio:
                return 12 * (step / arpeggioSteps.Length) + arpeggioSteps[step % arpeggioSteps.Length];
            default:
                Debug.LogError(string.Format("Unexpected NoteProgression: {0}", progression));
                return 0;
        }
    }
}

/// <summary>
/// The sound played when a level is complete: right-answer chords rising along an arpeggio.
/// </summary>
public class Fanfare
{
    private const int CHORD_COUNT = 4;

    public readonly float[] stream;

    private Fanfare(float[] stream)
    {
        this.stream = stream;
    }

    public static Fanfare LevelCompleteFanfare()
    {
        var samples = new List<float>();
        for (int step = 0; step < CHORD_COUNT; step++)
        {
            samples.AddRange(new FeedbackChords(true, step, NoteProgression.Arpeggio, 0, 3).stream);
        }
        return new Fanfare(samples.ToArray());
    }
}
