/*
 * Holds the settings for one chat room: its name, credentials, anonymous and auto-join flags, and
 * font color, family and size.
 */
namespace LilypadChat
{
    public class RoomItem
    {
        public string roomname { get; set; }

        public string username { get; set; }

        public string password { get; set; }

        public bool isAnonymous { get; set; }

        public bool autoJoin { get; set; }

        public string fontColor { get; set; }

        public string fontFamily { get; set; }

        public int fontSize { get; set; }

        public RoomItem()
        {
        }

        /// <summary>
        /// Leaves the font properties unset, so fontColor and fontFamily stay null and fontSize
        /// stays 0.
        /// </summary>
        public RoomItem(string roomname, string username, string password, bool isAnonymous, bool autoJoin)
        {
            this.roomname = roomname;
            this.username = username;
            this.password = password;
            this.isAnonymous = isAnonymous;
            this.autoJoin = autoJoin;
        }
    }
}
