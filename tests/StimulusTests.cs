/*
 * Checks contrast actions on a spawned Gabor. Halfway from 0.1 toward 0.5 the linear lerp gives
 * 0.3. A lerp given a start of 0.3 begins there. Halfway from 0.1 toward 0.4 the geometric one
 * gives 0.2, the square root of 0.1 × 0.4.
 */
using GaborFunctions;
using UnityEngine;
using Xunit;

public class StimulusTests
{
    [Fact]
    public void ContrastMovesLinearlyFromItsStartOrGeometricallyToTheTarget()
    {
        World.Start();
        Gabor gabor = Gabor.Spawn(new GameObject().transform, ObjectType.Target);

        gabor.Contrast = 0.1f;
        var lerp = new LerpStimulusContrast(0.5f);
        lerp.Initialize(gabor);
        lerp.CallAction(0.5f);
        Assert.Equal(0.3f, gabor.Contrast, 5);

        var fromStart = new LerpStimulusContrast(0.5f, 0.3f);
        fromStart.Initialize(gabor);
        fromStart.CallAction(0f);
        Assert.Equal(0.3f, gabor.Contrast, 5);

        gabor.Contrast = 0.1f;
        var exerp = new ExerpStimulusContrast(0.4f);
        exerp.Initialize(gabor);
        exerp.CallAction(0.5f);
        Assert.Equal(0.2f, gabor.Contrast, 5);
    }
}
