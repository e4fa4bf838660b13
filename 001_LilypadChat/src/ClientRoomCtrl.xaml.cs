/*
 * Shows one chat room or direct-message conversation: it keeps a sorted list of the users present,
 * renders each incoming message into a rich text box with clickable web links, and sends typed
 * text through serverClientCtrl.serviceClient. clientType picks the send path: 1 sends a room chat
 * message and 2 sends a direct message. Each call made through serviceClient is wrapped so that an
 * exception calls serverClientCtrl.doDisconnect. The scroll handler keeps isBottom current, and
 * every appended paragraph consults it so the view follows new text only when the reader was
 * already at the end. The color pickers store their choice in curTxtColor and curBGTxtColor, which
 * each key press applies to the typed text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using Xceed.Wpf.Toolkit;


namespace LilypadChat
{
    public partial class ClientRoomCtrl : UserControl, IChatClient<ClientRoomCtrl>, ITextDisplayable, IUserListable
    {
        /// <summary>
        /// ChatRoomClient for this view; displayAdminView writes the credential and ban lists onto
        /// it before handing it to the admin window.
        /// </summary>
        public ChatRoomClient service { get; set; }

        public ServerClientCtrl serverClientCtrl;
        public String name;
        public bool isManage { get; set; }
        public bool canKick { get; set; }
        public bool canBan { get; set; }
        /// <summary>
        /// doSendText sends a room message for 1 and a direct message for 2; any other value sends
        /// nothing but still clears the input box.
        /// </summary>
        public int clientType;
        public String remoteUser;
        public ObservableCollection<DisplayUser> userCollection;
        public MainWindow mainWnd;
        /// <summary>
        /// Starts true so the first messages shown scroll the view to the end.
        /// </summary>
        private bool isBottom = true;

        /// <summary>
        /// Color names or codes as the picker reports them, parsed with ColorConverter on each key
        /// press in sendText_PreviewKeyDown.
        /// </summary>
        public string curTxtColor = "Black";
        public string curBGTxtColor = "White";

        /// <summary>
        /// Only builds the XAML tree; fields such as userCollection and serverClientCtrl stay
        /// unset, so the user-list and send methods depend on the full constructor.
        /// </summary>
        public ClientRoomCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the connection context, then removes the Kick and Ban menu entries the user has
        /// no right to use; the removal must come after InitializeComponent because the menu items
        /// exist only from then on.
        /// </summary>
        public ClientRoomCtrl(
            bool isRoot, 
            bool isManage, 
            bool canKick, 
            bool canBan, 
            ChatRoomClient service, 
            ServerClientCtrl serverClientCtrl, 
            String name,
            int clientType,
            String remoteUser,
            MainWindow mainWnd)
        {
            this.mainWnd = mainWnd;
            this.serverClientCtrl = serverClientCtrl;
            this.service = service;
            this.name = name;
            this.isManage = isManage;
            this.canKick = canKick;
            this.canBan = canBan;
            this.clientType = clientType;
            this.remoteUser = remoteUser;


            InitializeComponent();
            if (!canKick)
            {
                RoomOpsContext.Items.Remove(KickBtn);
            }
            if (!canBan)
            {
                RoomOpsContext.Items.Remove(BanBtn);
            }


            
            // Binding the list to an ObservableCollection makes adds and removes show in the list
            // without further calls.
            userCollection = new ObservableCollection<DisplayUser>();
            userListing.ItemsSource = userCollection;

            // The initial picker colors match the Black-on-White defaults of curTxtColor and
            // curBGTxtColor.
            ColorPicker1.SelectedColor = Colors.Black;
            ColorBGPicker1.SelectedColor = Colors.White;
        }

        public void toggleConnButtons(bool isConnected, bool isDisconnected)
        {
        }
   
        /// <summary>
        /// Linear, case-sensitive search by nickname; returns the index of the first match in
        /// userCollection's own order, not the sorted display order, or -1, which removeUser treats
        /// as absent.
        /// </summary>
        public int findUserIdx(String nickname)
        {
            for (int i = 0; i < userCollection.Count; i++)
            {
                if (userCollection.ElementAt(i).nickname == nickname)
                {
                    return i;
                }
            }
            return -1; // Not found/Invalid.
        }
    
        /// <summary>
        /// Appends the user, then sorts the list by order ascending and breaks ties by nickname, so
        /// order 0 "zed" is listed above order 1 "amy".
        /// </summary>
        public void addUser(String nickname, string credname, string displayChar, int order)
        {
            userCollection.Add(new DisplayUser(nickname, credname, displayChar, order));

            // The default view is shared by everything bound to this collection, so sorting it
            // reorders the displayed list while userCollection keeps insertion order.
            CollectionView seniorityView = (CollectionView)CollectionViewSource.GetDefaultView(userListing.ItemsSource);

            seniorityView.SortDescriptions.Add(new SortDescription("order", ListSortDirection.Ascending));
            seniorityView.SortDescriptions.Add(new SortDescription("nickname", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Sets the display character on every listed user whose credname equals credName; users
        /// under other credentials are left untouched.
        /// </summary>
        public void applyCredUpdate(String credName, Credential cred)
        {
            
            // The snapshot has the same length as userCollection because nothing is added or
            // removed during the loop, so using Count as the bound stays in range.
            DisplayUser[] userList = userCollection.ToArray();
            for (int i = 0; i < userCollection.Count; i++)
            {
                var displayUser = userList[i];
                if (displayUser.credname == credName)
                {
                    displayUser.userChar = cred.displayChar;
                }
            }

            CollectionView seniorityView = (CollectionView)CollectionViewSource.GetDefaultView(userListing.ItemsSource);

            seniorityView.SortDescriptions.Add(new SortDescription("order", ListSortDirection.Ascending));
            seniorityView.SortDescriptions.Add(new SortDescription("nickname", ListSortDirection.Ascending));
        }

        /// <summary>
        /// For each user, scans all pairs and copies the value of any pair whose key equals the
        /// user's credname; when two pairs share a key the later one wins, and users with no
        /// matching key keep their old order. Example: [("admin", 0), ("guest", 5)] gives admin
        /// users order 0 and guests order 5.
        /// </summary>
        public void applyCredOrder(List<KeyValuePair<string, int>> order)
        {
            DisplayUser[] userList = userCollection.ToArray();
            for (int i=0; i<userCollection.Count; i++)
            {
                DisplayUser displayUser = userList[i];
                foreach (var entry in order)
                {

                    if (entry.Key == displayUser.credname)
                    {
                        displayUser.order = entry.Value;
                    }
                }
            }

            CollectionView seniorityView = (CollectionView)CollectionViewSource.GetDefaultView(userListing.ItemsSource);

            seniorityView.SortDescriptions.Add(new SortDescription("order", ListSortDirection.Ascending));
            seniorityView.SortDescriptions.Add(new SortDescription("nickname", ListSortDirection.Ascending));
            
        }

        /// <summary>
        /// Copies the lists into ObservableCollections on the service so the admin window can bind
        /// to them, then blocks in ShowDialog until that window closes; owning it by mainWnd keeps
        /// it above the main window.
        /// </summary>
        public void displayAdminView(String name, List<Credential> creds, List<Ban> bans)
        {
            service.creds = new ObservableCollection<Credential>(creds);
            service.bans = new ObservableCollection<Ban>(bans);
            AdminRoom adminWnd = new AdminRoom(service, serverClientCtrl) { Owner = this.mainWnd };
            adminWnd.ShowDialog();
        }
        
        /// <summary>
        /// A nickname that is not listed leaves the collection unchanged.
        /// </summary>
        public void removeUser(String nickname)
        {
            int idx = findUserIdx(nickname);
            if (idx >= 0)
            {
                userCollection.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Appends the text as a plain paragraph in the box's default formatting, with the same
        /// LineHeight as user message paragraphs.
        /// </summary>
        public void statusText(String text)
        {
            var text_par = new Paragraph(new Run(String.Format("{0}", text)));
            text_par.LineHeight = 5;
            textDisplayBox.Document.Blocks.Add(text_par);
            conditionScrollBottom();
        }

        /// <summary>
        /// Builds a single paragraph: an optional "&lt;nickname&gt; " prefix, then the text split
        /// into styled runs and link elements, then appends it and scrolls if the reader was at the
        /// end.
        /// </summary>
        public void userText(
            string rname, 
            String nickname, 
            String text, 
            string fontFamily, 
            double fontSize,
            bool isStatusMsg,
            int clientType,
            string fontColor,
            string backColor)
        {

            // Matches text starting with http, https, ftp or ftps followed by "://" and non-space
            // characters, ignoring case; each match becomes a candidate link below.
            Regex regex = new Regex(@"(ht|f)tp(s?)\:\/\/(?<user>\S+:?)(?<passwd>\S+@?)[0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*(:(0-9)*)*(\/?)([a-zA-Z0-9\-\.\?\,\'\/\\\+&amp;%\$#_]*)?", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // End of the text already consumed; the gaps between matches become styled runs.
            int lastCheckedPos = 0;

            Paragraph Paragraph = new Paragraph();
            Paragraph.LineHeight = 5;

            // For nickname "ann" this is "<ann> ".
            string nicknameStr = String.Format("<{0}> ", nickname);

            // Status messages skip the nickname prefix; the prefix is added as a plain string, so
            // it takes the paragraph's default formatting rather than the sender's font and
            // colors.
            if (!isStatusMsg) {
                Run non_hlink_fragment = new Run();
                non_hlink_fragment.FontFamily = new FontFamily("Arial");
                non_hlink_fragment.FontSize = 16;
                non_hlink_fragment.Foreground = new SolidColorBrush(Colors.White);
                non_hlink_fragment.Background = new SolidColorBrush(Colors.Black);
                Paragraph.Inlines.Add(nicknameStr);
            }

            foreach (Match match in regex.Matches(text))
            {
                // Example: if the first match spans indices 4 to 13, characters 0 to 3 become a
                // styled run here and lastCheckedPos then becomes 14.
                if (match.Index != lastCheckedPos)
                {
                    // Add the preceding non-link text.
                    Run non_hlink_fragment = new Run(text.Substring(lastCheckedPos, match.Index - lastCheckedPos));
                    non_hlink_fragment.FontFamily = new FontFamily(fontFamily);
                    non_hlink_fragment.FontSize = fontSize;
                    // A color string ColorConverter cannot parse throws here, outside the try
                    // below, so the exception leaves userText before the paragraph is added.
                    non_hlink_fragment.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(fontColor));
                    non_hlink_fragment.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(backColor));
                    Paragraph.Inlines.Add(non_hlink_fragment);
                }

                //Match the http/ftp link and add it.
                try
                {
                    // Add hyperlink
                    var linkUri = new Uri(match.ToString(), UriKind.Absolute);
                    // Only web schemes become clickable; a match that fails to parse as an
                    // absolute URI lands in the catch and is shown as plain text, with no styling.
                    if (IsWebLinkScheme(linkUri))
                    {
                        var hlink = new Hyperlink(new Run(match.ToString()))
                        {
                            NavigateUri = linkUri
                        };
                        // Capturing the absolute URI as a local string ties each handler to its
                        // own link; clicking opens it through the shell with Process.Start.
                        string target = linkUri.AbsoluteUri;
                        hlink.RequestNavigate += (sender, args) => Process.Start(target);
                        Paragraph.Inlines.Add(hlink);
                    }
                    else
                    {
                        Paragraph.Inlines.Add(match.ToString());
                    }
                }
                catch (Exception)
                {
                    Paragraph.Inlines.Add(match.ToString());
                }
                

                // Update last checked position. (adding the length of the match gives us the end of the link).
                lastCheckedPos = match.Index + match.Length;
            }

            // Add the remaining non-hyperlink text (to the end).
            if (lastCheckedPos < text.Length)
            {
                Run non_hlink_fragment = new Run(text.Substring(lastCheckedPos));
                non_hlink_fragment.FontFamily = new FontFamily(fontFamily);
                non_hlink_fragment.FontSize = fontSize;
                non_hlink_fragment.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(fontColor));
                non_hlink_fragment.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(backColor));
                Paragraph.Inlines.Add(non_hlink_fragment);
            }

            // The paragraph is added before the scroll check so ScrollToEnd reaches the new text.
            textDisplayBox.Document.Blocks.Add(Paragraph);            
            conditionScrollBottom();
        }

        private static bool IsWebLinkScheme(Uri uri)
        {
            return uri.IsAbsoluteUri
                && (uri.Scheme == Uri.UriSchemeHttp
                    || uri.Scheme == Uri.UriSchemeHttps
                    || uri.Scheme == Uri.UriSchemeFtp
                    || uri.Scheme == "ftps");
        }

        /// <summary>
        /// Sends the whole input box as plain text and clears it only after the server call
        /// returns; on failure it disconnects and keeps the typed text.
        /// </summary>
        public void doSendText()
        {
            // A TextRange over the full document ends with the paragraph break, which TrimEnd
            // removes together with any trailing spaces.
            var sendStr = new TextRange(sendText.Document.ContentStart,sendText.Document.ContentEnd).Text.TrimEnd();

            // Input that is empty or only whitespace sends nothing and leaves the box as it is.
            if (sendStr.Length <= 0)
            {
                return;
            }
            
            if (this.clientType == 1)
            {
                string fontColor = "Black";
                // Room messages fall back to Black on White when a picker has no color text; the
                // direct-message branch below passes the picker text unchanged.
                if (this.ColorPicker1 != null && this.ColorPicker1.SelectedColorText != null)
                {
                    fontColor = this.ColorPicker1.SelectedColorText;
                }
                string backColor = "White";
                if (this.ColorBGPicker1 != null && this.ColorBGPicker1.SelectedColorText != null)
                {
                    backColor = this.ColorBGPicker1.SelectedColorText;
                }
                try
                {
                    serverClientCtrl.serviceClient.sendChatMsg(
                        this.name, 
                        serverClientCtrl.clientInfo.nickname, 
                        sendStr, 
                        sendText.FontFamily.ToString(), 
                        sendText.FontSize, 
                        fontColor,
                        backColor
                        );
                }
                catch
                {
                    this.serverClientCtrl.doDisconnect();
                    return;
                }
            }
            else if (this.clientType == 2)
            {
                try
                {
                    serverClientCtrl.serviceClient.sendDirectMsg(
                        this.name,
                        serverClientCtrl.clientInfo.nickname,
                        sendStr,
                        sendText.FontFamily.ToString(),
                        sendText.FontSize,
                        ColorPicker1.SelectedColorText,
                        ColorBGPicker1.SelectedColorText
                        );
                }
                catch
                {
                    this.serverClientCtrl.doDisconnect();
                    return;
                }
            }
            
            // Reached only after a successful send or an unrecognized clientType; the error paths
            // return before this point.
            sendText.SelectAll();
            sendText.Selection.Text = "";
        }

        private void textDisplayBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            conditionScrollBottom();
        }

        /// <summary>
        /// Scrolls to the end only while the reader is at the bottom, so someone reading older
        /// messages is not pulled down by new ones.
        /// </summary>
        private void conditionScrollBottom()
        {
            if (isBottom)
            {
                textDisplayBox.ScrollToEnd();
            }
        }

        private void SendMessageBtn_Click(object sender, RoutedEventArgs e)
        {
            doSendText();
        }

        /// <summary>
        /// Returns false after triggering a disconnect when the server call throws, true otherwise.
        /// </summary>
        public bool leaveRoom()
        {
            try
            {
                serverClientCtrl.serviceClient.leaveRoom(name);
            }
            catch (Exception)
            {
                serverClientCtrl.doDisconnect();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Recomputes isBottom on every scroll change, including those caused by ScrollToEnd and by
        /// new content growing the extent.
        /// </summary>
        private void TextDisplayBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var vertical = textDisplayBox.VerticalOffset;
            var viewport = textDisplayBox.ViewportHeight;
            var extent = textDisplayBox.ExtentHeight;

            // At the top of the document the offset is zero, so the view counts as at the bottom
            // only when all content fits in the viewport. Less than a pixel short of the end counts
            // as the bottom, since layout can leave a fractional offset.
            if (vertical != 0)
            {
                // Example: extent 500, viewport 200 and offset 299.5 leave 0.5 below the view,
                // which counts as the bottom.
                if (extent - (vertical + viewport) < 1)
                {
                    isBottom = true;
                }
                else
                {
                    isBottom = false;
                }
            }
            else
            {
                if (viewport == extent)
                {
                    isBottom = true;
                }
                else
                {
                    isBottom = false;
                }
            }
        }

        /// <summary>
        /// Seeds the font dialog from the input box and copies the choice back only when the dialog
        /// returns true; doSendText later reads the font family and size from sendText.
        /// </summary>
        private void FontBtn_Click(object sender, RoutedEventArgs e)
        {
            FontChooser fontDialog = new FontChooser();
            fontDialog.Owner = this.serverClientCtrl.mainWindow;
            fontDialog.SetPropertiesFromObject(sendText);

            if (fontDialog.ShowDialog() == true)
            { 
                fontDialog.ApplyPropertiesToObject(sendText);
            }

            sendText.Focus();
        }

        /// <summary>
        /// Kicks the selected user without banning (last argument false); with nothing selected it
        /// does nothing.
        /// </summary>
        private void KickBtn_Click(object sender, RoutedEventArgs e)
        {
            if (userListing.SelectedItem != null)
            {
                try
                {
                    serverClientCtrl.serviceClient.kickBanRoomUser(this.name, ((DisplayUser)userListing.SelectedItem).nickname, false);
                }
                catch
                {
                    this.serverClientCtrl.doDisconnect();
                    return;
                }
            }
        }

        /// <summary>
        /// Same server call as kicking, with the ban flag set to true.
        /// </summary>
        private void BanBtn_Click(object sender, RoutedEventArgs e)
        {
            if (userListing.SelectedItem == null)
            {
                return;
            }
            try
            {
                serverClientCtrl.serviceClient.kickBanRoomUser(this.name, ((DisplayUser)userListing.SelectedItem).nickname, true);
            }
            catch
            {
                this.serverClientCtrl.doDisconnect();
                return;
            }
        }


        /// <summary>
        /// Opens a direct-message view named after the selected user, unless the user is yourself
        /// or getRoom already finds a direct room (type 2) for that nickname.
        /// </summary>
        private void UserListing_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if(userListing.SelectedItem != null)
            {
                string selectedUser = ((DisplayUser)userListing.SelectedItem).nickname;
                // First, check if we are already in a DM with this user.
                var dmRoom = serverClientCtrl.service.getRoom(selectedUser, 2);
                // Only if not do we create a DM.
                if (serverClientCtrl.clientInfo.nickname != selectedUser && dmRoom == null)
                {
                    // Cannot DM yourself
                    // Add the DM
                    serverClientCtrl.addRoomView(selectedUser, "", false, false, false, serverClientCtrl.service, 2, selectedUser);
                }
            }
        }

        private void ColorPicker1_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            // Recolor the text being typed and make subsequent messages use that color.
            TextRange seltxtrange = new TextRange(sendText.Document.ContentStart, sendText.Document.ContentEnd);
            seltxtrange.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(ColorPicker1.SelectedColor.Value));
            // Kept as picker text so the key handler can parse it again with ColorConverter.
            curTxtColor = ColorPicker1.SelectedColorText;
        }

        /// <summary>
        /// Enter sends and marks the key handled so no line break is inserted; this holds for any
        /// modifier, since only the key is checked. On every key press the stored colors are then
        /// applied to the current selection, so the next typed characters take them.
        /// </summary>
        private void sendText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                doSendText();
                e.Handled = true;
            }
            var foregroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(curTxtColor));
            this.Foreground = foregroundBrush;
            sendText.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, foregroundBrush);
            sendText.Selection.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString(curBGTxtColor)) as System.Windows.Media.Brush);
        }

        private void ColorBGPicker1_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            // Recolor the background of the text being typed and make subsequent messages use that color.
            TextRange seltxtrange = new TextRange(sendText.Document.ContentStart, sendText.Document.ContentEnd);
            seltxtrange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(ColorBGPicker1.SelectedColor.Value));
            curBGTxtColor = ColorBGPicker1.SelectedColorText;
        }
    }

    /// <summary>
    /// List item for the user list; the sort descriptions refer to "order" and "nickname" by name,
    /// so renaming those properties breaks the sorting.
    /// </summary>
    public class DisplayUser
    {
        public DisplayUser(string nickname, string credname, string userChar, int order)
        {
            this.nickname = nickname;
            this.credname = credname;
            this.userChar = userChar;
            this.order = order;
        }

        public string userChar { get; set; }
        public string credname { get; set; }
        public string nickname { get; set; }
        public int order { get; set; }
    }

    /// <summary>
    /// Groups a sequence of Service objects by their type into anonymous objects with Type and
    /// Items, ready for a grouped binding; a bound value that is not an IEnumerable&lt;Service&gt;
    /// makes the cast throw.
    /// </summary>
    public class FolderConverter
    : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return from item in (IEnumerable<Service>)value
                   group item by item.type into g
                   select new { Type = g.Key, Items = g };
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter: converting back is not supported.
            throw new NotSupportedException();
        }
    }
}
