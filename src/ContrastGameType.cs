/*
 * Enumerates the contrast game variants, with MAX as the last member.
 */
using BGC.Study;

public enum ContrastGameType
{
    Static,
    Dynamic,
    DynamicThresholdTest,
    MAX
}
