/*
 * Enumerates distractor kinds, single and combined; None is the ContrastSet default and is left
 * out of its JSON.
 */
using System;
using BGC.Study;

[Serializable]
public enum DistractorType
{
    None,
    Shape_All,
    Shape_A,
    Shape_B,
    Gaussian,
    ScratchyNoise,
    ScratchyNoise_Matched,
    Noise,
    TunedNoise,
    Gaussian_AND_Shape,
    Noise_AND_Shape,
    TunedNoise_AND_Gaussian,
    TunedNoise_AND_ScratchyNoise_Matched,
    Gabor,
    BroadGabor,
    Random,
    MAX
}
