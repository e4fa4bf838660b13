namespace LilypadChat
{
    /// <summary>
    /// The kinds of client window: server, room, and direct chat.
    /// </summary>
    public enum ClientType
    {
        SERVER,
        ROOM,
        DIRECT
    }
}
