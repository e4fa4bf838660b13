/*
 * Dialog for editing the favorite rooms list and joining one of them. It edits the caller's rooms
 * collection in place, so the owner sees every add, remove or replace, and each change is followed
 * by mainWindow.serialize() to save it. Selecting a room copies its password into the password box
 * by hand. Joining goes through the server client held by the ServerClientCtrl, and that
 * connection is dropped if the join call throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;


namespace LilypadChat
{
    /// <summary>
    /// Interaction logic for Favorites.xaml
    /// </summary>
    public partial class Favorites : Window
    {
        public ObservableCollection<RoomItem> rooms { get; set; }
        public ServerClientCtrl serviceClientCtrl;
        public ChatRoomClient chatRoomClient;

        public Favorites(ServerClientCtrl parent, ObservableCollection<RoomItem> rooms, ChatRoomClient chatRoomClient)
        {
            InitializeComponent();
            this.rooms = rooms;
            DataContext = this;
            this.serviceClientCtrl = parent;
            this.chatRoomClient = chatRoomClient;
            // Preselects the first room so the edit fields and the join buttons have an item to
            // act on.
            if(rooms.Count > 0)
            {
                roomListBox.SelectedIndex = 0;
            }
            PreviewKeyDown += new KeyEventHandler(HandleEsc);

        }
        private void HandleEsc(object sender, KeyEventArgs e)
        {
            // If Escape key was pressed, close the window.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            if (!validateRoomName(roomName.Text))
            {
                (new PopupWindow("Room Name Invalid", "Invalid Character in Room Name", false) { Owner = this }).ShowDialog();
                return;
            }
            // A null check box state counts as false.
            RoomItem item = new RoomItem(roomName.Text, username.Text, password.Password.ToString(), AnonousCbx.IsChecked.GetValueOrDefault(), AutoJoinCbx.IsChecked.GetValueOrDefault());
            rooms.Add(item);
            serviceClientCtrl.mainWindow.serialize();
            roomListBox.SelectedItem = item;
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            int lastIndex = roomListBox.SelectedIndex;
            
            if (lastIndex >= 0)
            {
                rooms.RemoveAt(lastIndex);
                serviceClientCtrl.mainWindow.serialize();
            }
            // Keeps the selection in range after a removal. With three rooms and index 2 removed,
            // 2 is now past the end, so index 1 is selected. With nothing selected, -1 is kept.
            roomListBox.SelectedIndex = (lastIndex >= roomListBox.Items.Count) ? lastIndex - 1 : lastIndex;
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            int index = roomListBox.SelectedIndex;
            if (index >= 0)
            {
                // The item is replaced rather than changed, so the collection raises a change and
                // the list shows the new values; the same index is then selected again.
                rooms[index] = new RoomItem(roomName.Text, username.Text, password.Password.ToString(), AnonousCbx.IsChecked.GetValueOrDefault(), AutoJoinCbx.IsChecked.GetValueOrDefault());
                roomListBox.SelectedIndex = index;
                serviceClientCtrl.mainWindow.serialize();
            }
        }

        private void JoinButton_Click(object sender, RoutedEventArgs e)
        {
            joinRoom();
        }
        
        private void RoomListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            joinRoom();  
        }

        public bool validateRoomName(string rname)
        {
            // The whole string must be one or more word characters, hyphens or spaces: "my-room 1"
            // passes, while "a.b" and the empty string fail.
            string rnPatter = @"^[\w\- ]+$";
            if (!Regex.IsMatch(rname, rnPatter))
            {
                return false;
            }
            return true;
        }

        private void joinRoom()
        {
            // The typed name is checked first, even though the join uses the selected list item,
            // whose own stored name is checked again below.
            if (!validateRoomName(roomName.Text))
            {
                (new PopupWindow("Room Name Invalid", "Invalid Character in Room Name", false) { Owner = this }).ShowDialog();
                return;
            }

            if (roomListBox.SelectedIndex >= 0)
            {
                RoomItem rm = roomListBox.SelectedItem as RoomItem;
                // Joins only when a room is selected, its stored name is valid and the server link
                // is connected; otherwise the click does nothing.
                if (rm != null && validateRoomName(rm.roomname) && serviceClientCtrl.isConnected)
                {
                    try
                    {
                        serviceClientCtrl.serviceClient.joinRoom(true, rm.roomname, rm.username, rm.password, rm.isAnonymous);
                    }
                    catch
                    {
                        // Any failure of the join call ends the server connection.
                        serviceClientCtrl.doDisconnect();
                    }
                }
            }
        }
        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            joinRoom();
        }

        private void roomName_TextChanged(object sender, TextChangedEventArgs e)
        {
            validateRoomName(roomName.Text);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void roomListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (roomListBox.SelectedIndex >= 0)
            {
                RoomItem rm = roomListBox.SelectedItem as RoomItem;
                if (rm != null)
                {
                    // A PasswordBox cannot be data bound, so it is filled here from the selected
                    // room and cleared when nothing is selected.
                    password.Password = rm.password;
                }
            }
            else
            {
                password.Password = "";
            }
        }
    }
}
