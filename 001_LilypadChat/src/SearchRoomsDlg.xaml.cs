/*
 * A dialog that searches server rooms by text, a min/max range and a topic flag, and lists the
 * results. From a selected result the user can join the room, by the Join button or a
 * double-click, or add it to the saved room list in the main window's settings. Any exception from
 * a server call ends in a disconnect.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LilypadChat
{
    /// <summary>
    /// SearchRoomsDlg.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SearchRoomsDlg : Window
    {
        private ServerClientCtrl serviceCtrl;

        /// <summary>
        /// Replaced as a whole by setResults; the empty collection made in the constructor is never
        /// bound to the list.
        /// </summary>
        private ObservableCollection<RoomSearchResult> results;

        public SearchRoomsDlg(ServerClientCtrl serviceCtrl)
        {
            results = new ObservableCollection<RoomSearchResult>();
            this.serviceCtrl = serviceCtrl;
            InitializeComponent();
        }

        public void setResults(List<RoomSearchResult> _result)
        {
            // Builds a new collection from the list and rebinds ItemsSource, so each search fully
            // replaces the shown rooms.
            results = new ObservableCollection<RoomSearchResult>(_result);
            searchResultsList.ItemsSource = results;
        }

        private void SearchResultsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            doJoin();
        }

        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            // Defaults used when a box is not an integer; a negative min is ignored, but max takes
            // any integer. For example min "-5" and max "abc" search with 0 and 99999.
            int min = 0;
            int max = 99999;

            if (int.TryParse(minTxt.Text, out int itemp))
            {
                if (itemp >= 0)
                {
                    min = itemp;
                }
            }

            if (int.TryParse(maxTxt.Text, out int jtemp))
            {
                max = jtemp;
            }


            try
            {
                // This local results shadows the field; only setResults updates the field.
                var results = serviceCtrl.serviceClient.searchRooms(searchTxt.Text, min, max, topicCbx.IsChecked.GetValueOrDefault());
                // A null response, a false result flag or null rooms leave the previous list as it
                // was.
                if (results == null)
                {
                    return;
                }

                if (!results.result)
                {
                    return;
                }
                if (results.rooms == null)
                {
                    return;
                }
                setResults(results.rooms);
            }
            catch
            {
                serviceCtrl.doDisconnect();
            }
        }

        private void AddRoomBtn_Click(object sender, RoutedEventArgs e)
        {
            var selectedRoom = this.searchResultsList.SelectedItem as RoomSearchResult;
            if (selectedRoom != null)
            {
                // Nothing happens without a selection.
                serviceCtrl.mainWindow.settings.rooms.Add(new RoomItem(selectedRoom.room_name, "anonymous", "", true, false));
            }
        }

        private void JoinRoomBtn_Click(object sender, RoutedEventArgs e)
        {
            doJoin();
        }


        /// <summary>
        /// Shared by the double-click and Join handlers; with no selection it does nothing.
        /// </summary>
        private void doJoin()
        {
            var selectedRoom = this.searchResultsList.SelectedItem as RoomSearchResult;
            if (selectedRoom != null)
            {
                try
                {
                    serviceCtrl.serviceClient.joinRoom(true, selectedRoom.room_name, "", "", true);
                }
                catch
                {
                    serviceCtrl.doDisconnect();
                }
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
