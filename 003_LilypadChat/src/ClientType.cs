namespace LilypadChat
{
    /// <summary>
    /// The kinds of client window: main, room, and private chat.
    /// </summary>
    public enum ClientType
    {
        Main,
        Room,
        Private
    }
}
