/*
 * Control for managing a room's user credentials: adding, editing, removing and reordering them,
 * with each change sent to the server through the ServerClientCtrl's service client. The room's
 * creds list is sorted once and bound to the user list. Selecting a user loads its fields and a
 * copy of its rights into the form; that copy, held in tempRights, is what Add and Apply store. If
 * a server call throws, the connection is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Threading;

namespace LilypadChat
{
    /// <summary>
    /// Interaction logic for UsersView.xaml
    /// </summary>
    public partial class UsersView : UserControl
    {
        public ChatRoomClient service;
        public ServerClientCtrl serviceCtrl;
        public ObservableCollection<Right> _tempRights;
        public UsersView(ChatRoomClient service, ServerClientCtrl serviceCtrl)
        {
            InitializeComponent();
            this.service = service;
            // Sorts with Credential's own comparison and puts a new collection back into
            // service.creds, so the room and this list share the sorted one.
            List<Credential> sortedCreds =  service.creds.ToList<Credential>();
            sortedCreds.Sort();
            service.creds = new ObservableCollection<Credential>(sortedCreds);
            userList.ItemsSource = service.creds;
            this.serviceCtrl = serviceCtrl;
            if (service.creds.Count > 0)
            {
                userList.SelectedIndex = 0;
            }
        }

        public ObservableCollection<Right> tempRights
        {
            get => _tempRights;
            set
            {
                // Setting the property also rebinds the rights view to the new collection.
                _tempRights = value;
                rightsView.ItemsSource = _tempRights;
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // order = creds.Count places the new user last: with three users it gets 3. tempRights
            // is set only after a user has been selected; before that the new user gets no rights.
            Credential newCred = new Credential(UsernameTxt.Text, PasswordTxt.Password, AnonousCbx.IsChecked.GetValueOrDefault(), (tempRights ?? new ObservableCollection<Right>()).ToList<Right>(), displayCharTxt.Text, service.creds.Count);
            service.creds.Add(newCred);
            userList.SelectedIndex = service.creds.Count - 1;
            try
            {
                serviceCtrl.serviceClient.setManageRoomCred(UpdateOp.Create, service.rname, newCred);
            }
            catch
            {
                serviceCtrl.doDisconnect();
            }
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            Credential cred = (Credential)userList.SelectedItem;
            if (cred != null)
            {
                try
                {
                    // The server is told first; the user is removed from the local list even when
                    // that call fails and the link is dropped.
                    serviceCtrl.serviceClient.setManageRoomCred(UpdateOp.Remove, service.rname, cred);
                }
                catch
                {
                    serviceCtrl.doDisconnect();
                }
                service.creds.Remove(cred);
            }
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            Credential cred = userList.SelectedItem as Credential;
            if (cred != null)
            {
                // The old name is kept in prevName before it is overwritten, so the Update sent
                // below carries both the old and the new name.
                cred.prevName = cred.username;
                cred.username = UsernameTxt.Text;
                cred.password = PasswordTxt.Password;
                // The rights come from tempRights, the editable copy made when the user was
                // selected.
                cred.rights = tempRights.ToList<Right>();
                cred.isAnonymous = AnonousCbx.IsChecked.GetValueOrDefault();
                cred.displayChar = displayCharTxt.Text;
                try
                {
                    serviceCtrl.serviceClient.setManageRoomCred(UpdateOp.Update, service.rname, cred);
                }
                catch
                {
                    serviceCtrl.doDisconnect();
                }
            }
        }

        private void UserList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handles only events whose original source is a ListView, and reads the selection
            // from that source.
            ListView uList = e.OriginalSource as ListView;
            if (uList != null)
            {
                Credential cred = uList.SelectedItem as Credential;
                if (cred != null)
                {
                    // Works on a copy so that ticking rights changes nothing on the credential
                    // until Apply or Add.
                    tempRights = copyRights(cred.rights);
                    rightsView.ItemsSource = tempRights;
                    UsernameTxt.Text = cred.username;
                    PasswordTxt.Password = cred.password;
                    displayCharTxt.Text = cred.displayChar;
                    AnonousCbx.IsChecked = cred.isAnonymous;
                }
            }
        }

        private ObservableCollection<Right> copyRights(List<Right> source)
        {
            ObservableCollection<Right> newRights = new ObservableCollection<Right>();
            // Each Right is rebuilt from its name and enabled flag, so the copy shares no Right
            // objects with the source.
            foreach(Right r in source)
            {
                newRights.Add(new Right(r.name, r.enabled));
            }
            return newRights;
        }

        private void UpBtn_Click(object sender, RoutedEventArgs e)
        {
            int index = userList.SelectedIndex;
            // Moves the selected user up by swapping order values with the user above: if they
            // hold 1 and 2, the selected user gets 1 and the other gets 2. The room's full order
            // list from getOrder is then sent to the server.
            if (service.creds.Count > 0 && index > 0)
            {
                Credential next = (Credential)userList.Items[index - 1];
                Credential cur = (Credential)userList.Items[index];
                int temp = next.order;
                next.order = cur.order;
                cur.order = temp;

                try
                {
                    serviceCtrl.serviceClient.setRoomOrder(service.rname, service.getOrder().ToArray());
                }
                catch
                {
                    serviceCtrl.doDisconnect();
                }
                // The swap changes only fields, not positions, so the view is sorted by order and
                // then by nickname to move the rows.
                CollectionView myView = (CollectionView)CollectionViewSource.GetDefaultView(userList.ItemsSource);
                myView.SortDescriptions.Add(new SortDescription("order", ListSortDirection.Ascending));
                myView.SortDescriptions.Add(new SortDescription("nickname", ListSortDirection.Ascending));
            }
        }

        private void DwnBtn_Click(object sender, RoutedEventArgs e)
        {
            int index = userList.SelectedIndex;
            // The last user cannot move down; otherwise the swap with the user below works as in
            // UpBtn_Click.
            if (service.creds.Count > 0 && index >= 0 && index < userList.Items.Count - 1)
            {
                Credential next = (Credential)userList.Items[index + 1];
                Credential cur = (Credential)userList.Items[index];
                int temp = next.order;
                next.order = cur.order;
                cur.order = temp;
                List<KeyValuePair<string, int>> order = service.getOrder();
                try
                {
                    serviceCtrl.serviceClient.setRoomOrder(service.rname, order.ToArray());
                }
                catch
                {
                    serviceCtrl.doDisconnect();
                }
                CollectionView myView = (CollectionView)CollectionViewSource.GetDefaultView(userList.ItemsSource);
                myView.SortDescriptions.Add(new SortDescription("order", ListSortDirection.Ascending));
                myView.SortDescriptions.Add(new SortDescription("nickname", ListSortDirection.Ascending));
            }
        }
    }
}
