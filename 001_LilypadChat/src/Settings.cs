/*
 * Serializable container for the saved site tree and the favorite rooms. The empty constructor
 * starts both lists empty, and the other constructor keeps the given collections themselves rather
 * than copies.
 */
using System;
using System.Collections.ObjectModel;

namespace LilypadChat
{
    [Serializable]
    public class Settings
    {
        public static string settingsFileName = "settings.xml";

        public ObservableCollection<ChatProxy> siteFolders { get; set; }
        public ObservableCollection<RoomItem> rooms { get; set; }

        public Settings()
        {
            rooms = new ObservableCollection<RoomItem>();
            siteFolders = new ObservableCollection<ChatProxy>();
        }
        public Settings(ObservableCollection<ChatProxy> sites, ObservableCollection<RoomItem> rooms)
        {
            siteFolders = sites;
            this.rooms = rooms;
        }
    }
}
