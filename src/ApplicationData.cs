/// <summary>
/// Holds the application's display name and version string as static fields that can be reassigned.
/// </summary>
public static class ApplicationData
{
    public static string Name = "Vision Game";
    public static string Version = "0.7.8";
}
