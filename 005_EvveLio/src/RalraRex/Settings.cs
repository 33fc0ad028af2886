namespace RalraRex
{
    /// <summary>
    /// The name the service and the windows use for the one settings store.
    /// </summary>
    public class Settings : SharedStack.GlobalSettings.Settings
    {
    }

    public enum SettingsConsumer { Client, MAIN_APP }
}
