/*
 * Models one node in a tree of chat connection entries: server host, port, credentials, nickname
 * and connect flags, with child nodes in an ObservableCollection. Each public property writes its
 * backing field and then raises PropertyChanged with its own name. The tree links down through
 * children and up through parentFolder, and only the downward link goes into XML. The copy
 * constructor builds a new object, while apply overwrites this one in place; both share the
 * source's children collection instead of copying it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LilypadChat
{
    public enum SiteItemType
    {
        Main,
        Folder,
        Site
    }

    public class ChatProxy : INotifyPropertyChanged
    {
        public int _type;
        public string _name;
        public string _username;
        public string _password;
        public string _host;
        public ushort _port;
        public bool _isAnonymous;
        public string _nickname;
        public bool _autoConnect;

        /// <summary>
        /// XmlIgnore keeps this back reference to the parent out of XML, so serializing a node
        /// walks only down through children and never loops back up to the parent.
        /// </summary>
        [XmlIgnore]
        public ChatProxy _parentFolder;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills name with the calling property, so setting host raises
        /// PropertyChanged with "host"; the event is raised on every set, whether or not the value
        /// changed.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public int type
        {
            get { return this._type; }
            set { this._type = value; OnPropertyChanged(); }
        }

        public string name
        {
            get { return this._name; }
            set { this._name = value; OnPropertyChanged(); }
        }

        public string username
        {
            get { return this._username; }
            set { this._username = value; OnPropertyChanged(); }
        }

        public string password
        {
            get { return this._password; }
            set { this._password = value; OnPropertyChanged(); }
        }

        public string host
        {
            get { return this._host; }
            set { this._host = value; OnPropertyChanged(); }
        }

        public ushort port
        {
            get { return this._port; }
            set { this._port = value; OnPropertyChanged(); }
        }

        public bool isAnonymous
        {
            get { return this._isAnonymous; }
            set { this._isAnonymous = value; OnPropertyChanged(); }
        }

        public string nickname
        {
            get { return this._nickname; }
            set { this._nickname = value; OnPropertyChanged(); }
        }

        public bool autoConnect
        {
            get { return this._autoConnect; }
            set { this._autoConnect = value; OnPropertyChanged(); }
        }

        [XmlIgnore]
        public ChatProxy parentFolder
        {
            get { return this._parentFolder; }
            set { this._parentFolder = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// This is a plain auto-property, so replacing the collection raises no PropertyChanged,
        /// unlike the other properties.
        /// </summary>
        public ObservableCollection<ChatProxy> children { get; set; }

        /// <summary>
        /// Leaves every field at its default, including children as null, so children must be
        /// assigned before anything is added to it.
        /// </summary>
        public ChatProxy() { }

        public ChatProxy(string name, int type)
        {
            this.name = name;
            this.type = type;

            children = new ObservableCollection<ChatProxy>();
        }

        /// <summary>
        /// Copies cp's values through the property setters; children becomes the same collection
        /// object as cp's, so a child added through either node shows in both.
        /// </summary>
        public ChatProxy(ChatProxy cp)
        {
            this.parentFolder = cp.parentFolder;
            this.name = cp.name;
            this.type = cp.type;
            this.host = cp.host;
            this.port = cp.port;
            this.username = cp.username;
            this.password = cp.password;
            this.nickname = cp.nickname;
            this.isAnonymous = cp.isAnonymous;
            this.autoConnect = cp.autoConnect;
            this.children = cp.children;
        }

        /// <summary>
        /// Makes the same assignments as the copy constructor but onto this existing instance, so
        /// listeners already attached to it get one PropertyChanged per property.
        /// </summary>
        public void apply(ChatProxy cp)
        {
            this.parentFolder = cp.parentFolder;
            this.name = cp.name;
            this.type = cp.type;
            this.host = cp.host;
            this.port = cp.port;
            this.username = cp.username;
            this.password = cp.password;
            this.nickname = cp.nickname;
            this.isAnonymous = cp.isAnonymous;
            this.autoConnect = cp.autoConnect;
            this.children = cp.children;
        }
        /// <summary>
        /// Unlike the copy constructor, this gives the new node its own empty children collection.
        /// </summary>
        public ChatProxy(ChatProxy parentFolder, int type, string name, string username, string password, string host, ushort port, string nickname, bool isAnonymous, bool autoConnect)
        {
            this.name = name;
            this.username = username;
            this.password = password;
            this.host = host;
            this.port = port;
            this.isAnonymous = isAnonymous;
            this.type = type;
            this.parentFolder = parentFolder;
            this.nickname = nickname;
            this.autoConnect = autoConnect;

            this.children = new ObservableCollection<ChatProxy>();
        }
    }
}
