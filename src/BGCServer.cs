using UnityEngine;

/// <summary>
/// This is our only true constant. Everything else should be set dynamically 
/// after the participant is signed in, based on their Org and Study setting.
/// </summary>
public static class BGCServer
{
    /// <summary>
    /// The name of the game (for the database to categorize based on)
    /// </summary>
    public const string GameName = "VisionGame";
}
