/// <summary>
/// Declares two enums; each ends with MAX, whose value equals the count of the members before it.
/// </summary>
public enum Medal
{
    Miss,
    Bronze,
    Silver,
    Gold,
    MAX
}

public enum NoteProgression
{
    Chromatic,
    Scale,
    Arpeggio,
    MAX
}
