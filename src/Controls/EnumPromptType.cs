namespace IOTClient.Controls
{
    /// <summary>
    /// Kind of a notification shown by the main window.
    /// </summary>
    public enum EnumPromptType
    {
        Success,
        Error
    }
}
