namespace IOTClient.Controls.Metro
{
    /// <summary>
    /// A notification for the main window: a title, a line of text and its kind.
    /// </summary>
    public class NotifiactionModel
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public EnumPromptType NotifiactionType { get; set; }
    }
}
