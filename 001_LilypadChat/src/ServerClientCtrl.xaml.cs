/*
 * Runs the client side of one chat server connection inside a tab. doConnect builds a net.tcp WCF
 * duplex client whose callback target is this control, logs in, starts a background thread that
 * pings the server every two seconds, and joins rooms marked for auto-join. Server callbacks look
 * up a room in service.rooms by name and type and pass the work to that room's ClientRoomCtrl.
 * Each open room has both an ActionTabItem in vmd.Tabs and a ChatRoomClient in service.rooms, and
 * closing a room removes both. ServiceTypeConverter groups the rooms by type for the navigation
 * tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Threading;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using LilypadChat.ServiceReference1;
using System.ServiceModel;

namespace LilypadChat
{
	/// <summary>
	/// Interaction logic for ServerClientCtrl.xaml
	/// </summary>
	public partial class ServerClientCtrl : UserControl, IChatClient<ClientRoomCtrl>, ITextDisplayable, IUserListable, LilypadChat.ServiceReference1.IServiceCallback, INotifyPropertyChanged
    {
        /// <summary>
        /// Owning window. Its settings.rooms list supplies favorites and auto-join entries, and its
        /// vmd and mainTabCtrl hold this control's own tab.
        /// </summary>
        public MainWindow mainWindow;
        /// <summary>
        /// Root entry of type SERVER. Its rooms list is what getRoom searches for every callback.
        /// It stays null until doConnect runs.
        /// </summary>
        public ChatRoomClient service;
        /// <summary>
        /// Active connection settings. doConnect creates it on first use and refills it from
        /// tempClientInfo on every connect.
        /// </summary>
        public ChatProxy clientInfo;
        /// <summary>
        /// Settings passed to the constructor and copied into clientInfo by each doConnect.
        /// </summary>
        public ChatProxy tempClientInfo;
        /// <summary>
        /// View model whose Tabs collection backs subTabCtrl, with one ActionTabItem per open room
        /// or direct chat.
        /// </summary>
        private ActionTabViewModel vmd;
        /// <summary>
        /// Source for navTree. doConnect replaces it with a new collection that holds only service.
        /// </summary>
        public ObservableCollection<ChatRoomClient> mTreeData;
        public SearchRoomsDlg searchRoomsDlg;
        /// <summary>
        /// Duplex proxy used for login, joins, admin queries and the liveness ping. doConnect
        /// assigns it.
        /// </summary>
        public ServiceClient serviceClient;
        /// <summary>
        /// Loop flag for isAliveThread. The UI thread writes it and the check thread reads it.
        /// </summary>
        bool isOnline = false;
        public Thread clientChkThread;
        public PopupWindow popup;

        private bool _isConnected;
        /// <summary>
        /// Raises PropertyChanged so that the buttons given this control as DataContext in the
        /// constructor update their bindings.
        /// </summary>
        public bool isConnected
        {
            get { return _isConnected; }
            set
            {
                _isConnected = value;
                OnPropertyChanged("isConnected");
            }
        }

        private bool _isManageable;
        public bool isManageable
        {
            get { return _isManageable; }
            set
            {
                _isManageable = value;
                OnPropertyChanged("isManageable");
            }
        }

        private bool _isKickable;
        public bool isKickable
        {
            get { return _isKickable; }
            set
            {
                _isKickable = value;
                OnPropertyChanged("isKickable");
            }
        }
        private bool _isBannable;
        public bool isBannable
        {
            get { return _isBannable; }
            set
            {
                _isBannable = value;
                OnPropertyChanged("isBannable");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Every setter above passes its name explicitly, so CallerMemberName only supplies a
            /// default.
            /// </summary>
            protected void OnPropertyChanged([CallerMemberName] string name = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }

        /// <summary>
        /// Only stores the settings and wires bindings. No network work happens until doConnect.
        /// </summary>
        public ServerClientCtrl(MainWindow mainWindow, ChatProxy clientInfo)
        {
            this.tempClientInfo = clientInfo;
            this.mainWindow = mainWindow;

            this.InitializeComponent();

            vmd = new ActionTabViewModel();
            subTabCtrl.DataContext = vmd;

            mTreeData = new ObservableCollection<ChatRoomClient>();

            connectBtn.DataContext = this;
            disconnectBtn.DataContext = this;
            adminRoomBtn.DataContext = this;
            roomSearchBtn.DataContext = this;
        }

        /// <summary>
        /// If the selection is lost while more than one tab exists, the first tab is selected. If
        /// the last tab is chosen, the index is set again from the position of SelectedContent
        /// within Items.
        /// </summary>
        private void SubTabCtrl_SelectionChanged1(object sender, SelectionChangedEventArgs e)
        {
            if (subTabCtrl.SelectedIndex == -1 && subTabCtrl.Items.Count>1)
            {
                subTabCtrl.SelectedIndex = 0;
            }
            else if (subTabCtrl.SelectedIndex == subTabCtrl.Items.Count-1)
            {
                int i = subTabCtrl.Items.IndexOf(subTabCtrl.SelectedContent);
                subTabCtrl.SelectedIndex = i;
            }
        }



        /// <summary>
        /// For ROOM the text is dropped when the room is not open. For DIRECT the first message
        /// opens a new tab named rname with no topic and no rights, and the text is shown there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public void userText(string rname, string nickname, string text,string fontFamily, double fontSize, bool isStatusMsg, int clientType, string fontColor, string backColor)
        {
            Room targetRoom = service.getRoom(rname, clientType);

            if (clientType == (int)ClientType.ROOM)
            {
                if (targetRoom == null) return;
                ChatRoomClient room = (ChatRoomClient)targetRoom;
                room.clientUI.userText(rname, nickname, text, fontFamily, fontSize, isStatusMsg, clientType, fontColor, backColor);
            }
            else if (clientType == (int)ClientType.DIRECT)
            {
                if (targetRoom == null)
                {
                    addRoomView(rname, "", false, false, false, service, clientType, rname);
                }
                // Looks the room up again because addRoomView registers the new DIRECT room in
                // service.rooms.
                targetRoom = service.getRoom(rname, clientType);
                if (targetRoom != null)
                {
                    ChatRoomClient room = (ChatRoomClient)targetRoom;
                    room.clientUI.userText(rname, nickname, text, fontFamily, fontSize, isStatusMsg, clientType, fontColor, backColor);
                }
            }
        }

        /// <summary>
        /// Does nothing if the room is not in service.rooms.
        /// </summary>
        public void addUser(string rname, string nickname,string credname, ClientType clientType, string displayChar,int order)
        {
            ChatRoomClient room = (ChatRoomClient)service.getRoom(rname, (int)clientType);
            if (room != null)
            {
                room.clientUI.addUser(nickname,credname, displayChar, order);
            }
        }

        public void removeUser(string rname, string nickname, ClientType clientType)
        {
            ChatRoomClient room = (ChatRoomClient)service.getRoom(rname, (int)clientType);
            if (room != null)
            {
                room.clientUI.removeUser(nickname);
            }
        }
        private void ConnectBtn_Click(object sender, RoutedEventArgs e)
        {
            doConnect();
        }
        private void DisconnectBtn_Click(object sender, RoutedEventArgs e)
        {
            doDisconnect();
        }
        /// <summary>
        /// The flags are set on the calling thread. The clearing runs through Dispatcher.Invoke,
        /// which waits for the UI thread, so this method can be called from background threads.
        /// </summary>
        public void disconnectUI()
        {
            isConnected = false;
            isManageable = false;
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (mTreeData != null)
                {
                    mTreeData.Clear();
                }
            if (vmd != null && vmd.Tabs != null)
            {
                vmd.Tabs.Clear();
            }
            resetNavTree();
            });
        }
        /// <summary>
        /// Stops the ping thread before tearing down the UI. Close can throw on a faulted channel,
        /// and Abort then releases it.
        /// </summary>
        public void doDisconnect()
        {
            stopAliveCheck();
            disconnectUI();
            try
            {
                serviceClient.Close();
            }
            catch
            {
                serviceClient?.Abort();
            }
        }

        /// <summary>
        /// Each pass calls noOp and then sleeps 2000 ms. The first failure schedules doDisconnect
        /// and ends the loop. After isOnline is cleared the loop exits within about one sleep.
        /// </summary>
        public void isAliveThread()
        {
            while (isOnline)
            {
                try
                {
                    serviceClient.noOp("");
                }
                catch
                {
                    // Disconnects on the UI thread, which may be joining this thread in stopAliveCheck.
                    Application.Current.Dispatcher.InvokeAsync(doDisconnect);
                    break;
                }
                Thread.Sleep(2000);
            }
        }
        /// <summary>
        /// Starts a new thread on each call. doConnect calls it only after a successful login.
        /// </summary>
        public void startAliveCheck()
        {
            isOnline = true;
            clientChkThread = new Thread(new ThreadStart(isAliveThread));
            clientChkThread.Start();
        }
        /// <summary>
        /// Join blocks the caller until the current sleep ends, up to about two seconds. The
        /// CurrentThread check stops a thread from joining itself.
        /// </summary>
        public void stopAliveCheck()
        {
            isOnline = false;
            if (clientChkThread != null && clientChkThread.IsAlive)
            {
                if (clientChkThread.IsAlive && clientChkThread != Thread.CurrentThread)
                {
                    clientChkThread.Join();
                }
            }
        }
        /// <summary>
        /// Opens the favorites dialog modally. It needs service, which exists only after doConnect.
        /// </summary>
        private void favoriteRoomsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (service == null)
            {
                Console.WriteLine("No Server Created.");
                return;
            }
            Favorites addNewUserDlg = new Favorites(this, mainWindow.settings.rooms, service);
            addNewUserDlg.Owner = mainWindow;
            addNewUserDlg.ShowDialog();
        }
        /// <summary>
        /// Asks the server for the manage data of the selected room. Any call failure disconnects
        /// the whole server, and a reply with result true opens the room's admin view.
        /// </summary>
        private void AdminRoomBtn_Click(object sender, RoutedEventArgs e)
        {
            ActionTabItem currentItem = this.subTabCtrl.SelectedItem as ActionTabItem;
            if (currentItem != null)
            {
                ClientRoomCtrl roomCtrl = currentItem.Content as ClientRoomCtrl;

                ManageRoomMessage msg;
                try
                {
                    msg = serviceClient.getManageRoom(roomCtrl.name);
                }
                catch
                {
                    doDisconnect();
                    return;
                }

                if (msg != null && msg.result == true)
                {
                    roomCtrl.displayAdminView(msg.roomName, msg.credentials, msg.bans);
                }
            }
        }

        /// <summary>
        /// Enables the admin button only when the selected tab holds a ClientRoomCtrl with isManage
        /// set. Opacity .3 dims the icon in every other case.
        /// </summary>
        private void SubTabCtrl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ActionTabItem currentItem = this.subTabCtrl.SelectedItem as ActionTabItem;
            if (currentItem != null)
            {
                ClientRoomCtrl roomCtrl = currentItem.Content as ClientRoomCtrl;

                if (roomCtrl != null && roomCtrl.isManage)
                {
                    adminRoomBtn.IsEnabled = true;
                    adminRoomBtnImg.Opacity = 1;
                }
                else
                {
                    adminRoomBtn.IsEnabled = false;
                    adminRoomBtnImg.Opacity = .3;
                }
            }
            else
            {
                adminRoomBtn.IsEnabled = false;
                adminRoomBtnImg.Opacity = .3;
            }
        }
        /// <summary>
        /// Selecting a room in the tree brings its tab forward, matched by name and type.
        /// </summary>
        private void NavTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ChatRoomClient item = this.navTree.SelectedItem as ChatRoomClient;
            if (item != null)
            {
                selectRoomTab(item.rname, item.type);
            }
        }

        /// <summary>
        /// Opens the search dialog modally and keeps it in searchRoomsDlg.
        /// </summary>
        private void RoomSearchBtn_Click(object sender, RoutedEventArgs e)
        {
            searchRoomsDlg = new SearchRoomsDlg(this);
            searchRoomsDlg.Owner = mainWindow;
            searchRoomsDlg.ShowDialog();
        }

        /// <summary>
        /// The close button's Tag holds its TabItem, whose DataContext is the ActionTabItem. The
        /// room entry and tab are removed only when leaveRoom returns true, and otherwise
        /// everything stays open.
        /// </summary>
        private void CloseRoomBtn_Click(object sender, RoutedEventArgs e)
        {
            Button closeBtn = sender as Button;
            if (closeBtn != null)
            {
                TabItem tItem = closeBtn.Tag as TabItem;
                if (tItem != null)
                {
                    ActionTabItem item = tItem.DataContext as ActionTabItem;
                    if (item != null)
                    {
                        ClientRoomCtrl ctrl = item.Content as ClientRoomCtrl;
                        if (ctrl != null)
                        {
                            if (ctrl.leaveRoom())
                            {
                                Room r = service.getRoom(ctrl.name, item.type);

                                service.rooms.Remove(r);
                                vmd.Tabs.Remove((ActionTabItem)tItem.DataContext);
                                resetNavTree();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the view and its ChatRoomClient and links them to each other through
        /// room.service. It then adds and selects the tab, and registers the room in client.rooms
        /// only for ROOM or DIRECT so that getRoom can find it.
        /// </summary>
        public void addRoomView(string name, string topic, bool isManage, bool canKick, bool canBan,
            ChatRoomClient client, int clientUiType, string remoteUser)
        {
            ClientRoomCtrl room = new ClientRoomCtrl(false, isManage, canKick, canBan, null, this, name, clientUiType, remoteUser, mainWindow);
            ChatRoomClient newRoom = new ChatRoomClient(client, name, topic, room, false, clientUiType, remoteUser, clientInfo.nickname);

            room.service = newRoom;

            ActionTabItem ati = new ActionTabItem(clientUiType, name, room);
            vmd.Tabs.Add(ati);
            subTabCtrl.SelectedItem = ati;
            if (clientUiType == (int)ClientType.ROOM || clientUiType == (int)ClientType.DIRECT)
            {
                client.rooms.Add(newRoom);
            }
            resetNavTree();
        }

        /// <summary>
        /// Scans every tab and compares type and name. If several match, the last one is selected.
        /// </summary>
        public void selectRoomTab(string rname, int clientType)
        {
            foreach (ActionTabItem ati in vmd.Tabs)
            {
                if (ati.type == clientType && ((ClientRoomCtrl)ati.Content).name.Equals(rname))
                {
                    subTabCtrl.SelectedItem = ati;
                }
            }
        }

        /// <summary>
        /// Setting ItemsSource to null and back makes the tree rebuild its items, so the converter
        /// runs again over the current rooms.
        /// </summary>
        public void resetNavTree()
        {
            navTree.ItemsSource = null;
            navTree.ItemsSource = mTreeData;
        }

        /// <summary>
        /// Looks the room up as type ROOM. The break is needed because removing from Tabs inside
        /// foreach would throw on the next step.
        /// </summary>
        public void closeRoomTab(ClientRoomCtrl chatItem)
        {
            foreach (ActionTabItem t in vmd.Tabs)
            {
                if (t.Content == chatItem)
                {
                    Room r = service.getRoom(chatItem.name, (int)ClientType.ROOM);

                    service.rooms.Remove(r);
                    vmd.Tabs.Remove(t);
                    break;
                }
            }
            resetNavTree();
        }

        /// <summary>
        /// Finds this control's tab in the main window and sets its header. Items.Refresh makes the
        /// tab strip show the new text, and the break ends the loop before it moves on.
        /// </summary>
        public void renameRoomTab(string sitename)
        {
            foreach (ActionTabItem t in mainWindow.vmd.Tabs)
            {
                if (t.Content == this)
                {
                    t.Header = sitename;
                    mainWindow.mainTabCtrl.Items.Refresh();
                    break;
                }
            }
            resetNavTree();
        }

        /// <summary>
        /// Each call starts a fresh room list and tree holding only the server entry before any
        /// network work. Connection failures at any step end in doDisconnect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public void doConnect()
        {
            if (clientInfo == null)
            {
                clientInfo = new ChatProxy();
            }
            clientInfo.apply(tempClientInfo);
            service = new ChatRoomClient(null, clientInfo.name, "", this, true, (int)ClientType.SERVER, "", clientInfo.nickname);
            renameRoomTab(clientInfo.name);

            mTreeData = new ObservableCollection<ChatRoomClient>();

            service.type = (int)ClientType.SERVER;
            mTreeData.Add(service);

            resetNavTree();

            NetTcpBinding binding = new NetTcpBinding();
            binding.Security.Mode = SecurityMode.None;
            EndpointAddress netTcpPoint = new EndpointAddress(new Uri(
                    string.Format("net.tcp://{0}:{1}/LPService1/chat", clientInfo.host, clientInfo.port))
                );

            // Passing this makes the control the receiver of the server's callbacks through
            // IServiceCallback.
            InstanceContext context = new InstanceContext(this);

            try
            {

                serviceClient = new ServiceClient(context, binding, netTcpPoint);

                LoginResult lr;
                // A throwing login call disconnects and returns before any result is read.
                try
                {
                    lr = serviceClient.loginSrvr(clientInfo.nickname, clientInfo.username, clientInfo.password,clientInfo.isAnonymous);
                }
                catch
                {
                    doDisconnect();
                    return;
                }

                // Success falls into the default case, but its message is never shown because of
                // the check below.
                string title = "Login unsuccessful";
                string msg = "";
                switch (lr)
                {
                    case LoginResult.Banned: msg = "Your address has been banned."; break;
                    case LoginResult.BadNick: msg = string.Format("The nickname {0}, is in use. Please change the nickname and try again.", clientInfo.nickname); break;
                    case LoginResult.InValid: msg = "Access not granted. Please change the credentials and try again."; break;
                    default: msg = "Unknown login problem."; break;
                }

                // A refused login shows a modal popup, closes the proxy and leaves isConnected
                // false.
                if (lr != LoginResult.Success)
                {
                    popup = new PopupWindow(title,msg,false);
                    popup.Owner = mainWindow;
                    popup.ShowDialog();
                    serviceClient.Close();
                    return;
                }
                isConnected = true;
                startAliveCheck();

                // Rooms marked autoJoin in settings are joined with their stored credentials. A
                // failed join calls doDisconnect.
                foreach (RoomItem item in mainWindow.settings.rooms)
                {
                    if (item.autoJoin)
                    {
                        try
                        {
                            serviceClient.joinRoom(true, item.roomname, item.username, item.password, item.isAnonymous);

                        }
                        catch
                        {
                            doDisconnect();
                        }
                    }
                }


            }
            catch (System.Exception)
            {
                // Catches errors outside the inner try, such as a failure to create the proxy.
                doDisconnect();
            }
        }

        public void postChatMsg(string rname, string nickname, string text, string fontFamily, double fontSize, string fontColor, string backColor)
        {
            userText(rname, nickname, text, fontFamily, fontSize, false, (int)ClientType.ROOM, fontColor, backColor);
        }

        /// <summary>
        /// The first argument becomes the room name for the direct chat, and remote_nick is shown
        /// as the sender.
        /// </summary>
        public void postDirectMsg(string local_nick, string remote_nick, string text, string fontFamily, double fontSize, string fontColor, string backColor)
        {
            userText(local_nick, remote_nick, text,fontFamily,fontSize, false, (int)ClientType.DIRECT, fontColor, backColor);
        }

        /// <summary>
        /// A new member gets a green joined notice before being listed. Otherwise the user is only
        /// added to the list.
        /// </summary>
        public void postChatUserMsg(string rname, string nickname, string credname,bool isNew, string displayChar,int order)
        {
            if (isNew)
            {
                userText(rname, nickname, nickname + " has joined.","Arial",12, true, (int)ClientType.ROOM, "Green", "White");
                addUser(rname, nickname, credname, ClientType.ROOM, displayChar,order);
            }
            else
            {
                addUser(rname, nickname, credname, ClientType.ROOM, displayChar,order);
            }
        }

        /// <summary>
        /// Server callback that opens a room tab under service with the rights the server granted.
        /// </summary>
        public void addRoomCtrl(string rname, string topic,bool isManageable,bool isKickable, bool isBannable)
        {
            addRoomView(rname, topic,isManageable,isKickable,isBannable, service, (int)ClientType.ROOM, "");
        }

        /// <summary>
        /// This member and the next two overloads take no action. Per-room lists are updated
        /// through the overloads that take rname.
        /// </summary>
        public void statusText(string text)
        {
        }
        public void addUser(string nickname, string displayChar,int order)
        {
        }
        public void removeUser(string nickname)
        {
        }
        /// <summary>
        /// Server-initiated disconnect that uses the same teardown as the button.
        /// </summary>
        public void disconnectServer()
        {
            doDisconnect();
        }

        /// <summary>
        /// If the leaving nickname is the local user's own, the whole tab closes. Otherwise the
        /// user is removed and a blue notice is shown.
        /// </summary>
        public void removeRoomUser(string _rname, string _nickname)
        {
            string nickname = _nickname;
            ChatRoomClient c = (ChatRoomClient)service.getRoom(_rname, (int)ClientType.ROOM);
            if (c != null)
            {
                if (nickname != clientInfo.nickname)
                {
                    c.clientUI.removeUser(nickname);

                    userText(_rname, _nickname, _nickname + " has left the room.", "Arial", 12, true, (int)ClientType.ROOM, "Blue", "White");
                }
                else
                {
                    closeRoomTab((ClientRoomCtrl)c.clientUI);
                }
            }
        }

        /// <summary>
        /// Same pattern as removeRoomUser, except the notice says the user was kicked.
        /// </summary>
        public void kickUserNotify(string _rname, string _nickname)
        {
            ChatRoomClient c = (ChatRoomClient)service.getRoom(_rname, (int)ClientType.ROOM);
            if (c != null)
            {
                if (_nickname != clientInfo.nickname)
                {
                    c.clientUI.removeUser(_nickname);
                    userText(_rname, _nickname, _nickname + " has been kicked from the room.", "Arial", 12, true, (int)ClientType.ROOM, "Blue", "White");
                }
                else
                {
                    closeRoomTab((ClientRoomCtrl)c.clientUI);
                }
            }
        }
        /// <summary>
        /// Same pattern again, except the notice says the user was banned.
        /// </summary>
        public void banUserNotify(string _rname, string _nickname)
        {
            ChatRoomClient c = (ChatRoomClient)service.getRoom(_rname, (int)ClientType.ROOM);
            if (c != null)
            {
                if (_nickname != clientInfo.nickname)
                {
                    c.clientUI.removeUser(_nickname);

                    userText(_rname, _nickname, _nickname + " has been banned from the room.", "Arial", 12, true, (int)ClientType.ROOM, "Blue", "White");
                }
                else
                {
                    closeRoomTab((ClientRoomCtrl)c.clientUI);
                }
            }
        }

        /// <summary>
        /// Copies the array into a list before handing it to the room view. A missing room is
        /// ignored.
        /// </summary>
        public void setRoomCredOrder(string rname,KeyValuePair<string, int>[] order)
        {
            ChatRoomClient c = (ChatRoomClient)service.getRoom(rname, (int)ClientType.ROOM);
            if (c != null)
            {
                ((ClientRoomCtrl)c.clientUI).applyCredOrder(new List<KeyValuePair<string,int>>(order));
            }
        }

        /// <summary>
        /// Passes cred.prevName so the room can find the credential under its old name before
        /// applying the update.
        /// </summary>
        public void updateRoomCred(string rname, Credential cred)
        {
            ChatRoomClient c = (ChatRoomClient)service.getRoom(rname, (int)ClientType.ROOM);
            if (c != null)
            {
                ((ClientRoomCtrl)c.clientUI).applyCredUpdate(cred.prevName,cred);
            }
        }

        /// <summary>
        /// Takes no action here.
        /// </summary>
        public void addUser(string nickname, string credname, string displayChar, int order)
        {
        }
    }
    /// <summary>
    /// Turns a ChatRoomClient into one group per room type for the tree. For example, two rooms and
    /// one direct chat give "Room" with 2 children and "Private" with 1.
    /// </summary>
    public class ServiceTypeConverter : IValueConverter
    {


        public object Convert(object value,
                              Type targetType,
                              object parameter,
                              System.Globalization.CultureInfo culture)
        {

            // Groups come out in the order each type first appears. Id is always 0, and Children
            // is the grouping itself.
            var query
              = from e in ((ChatRoomClient)value).rooms
                group e by e.type into g
                select new
                {
                    Name = convertType(g.Key),
                    Id = 0,
                    Children = g
                };

            return query;
        }

        /// <summary>
        /// One-way converter. Binding.DoNothing leaves the source unchanged.
        /// </summary>
        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        /// <summary>
        /// Maps ROOM to "Room" and DIRECT to "Private". SERVER and any other value give an empty
        /// name.
        /// </summary>
        public String convertType(int i)
        {
            switch (i)
            {
                case (int)ClientType.ROOM:
                    return "Room";
                case (int)ClientType.DIRECT:
                    return "Private";
                default:
                    return "";
            }
        }
    }
}
