/*
 * Enumerates the adaptive algorithm kinds; Unspecified is the default value zero.
 */
using System;
using BGC.Study;

[Serializable]
public enum AlgorithmType
{
    Unspecified,
    SimpleLinearStaircase,
    LayeredLinearStaircase,
    LogStaircase,
    MAX
}
