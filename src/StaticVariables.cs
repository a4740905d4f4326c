public class StaticVariables
{
    /// <summary>
    /// Static, so the value survives scene loads until the application quits.
    /// </summary>
    public static string menuState { get; set;} // enables tracking of bot/human setting
}
