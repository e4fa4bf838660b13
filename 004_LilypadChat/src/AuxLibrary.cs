/*
 * Defines the data-contract types that pass between the chat client and service, plus the
 * credential and right model that rooms keep. Members marked DataMember are serialized whether
 * they are fields or properties, so the backing fields of Login and Ban travel only through their
 * DataMember properties. Message supplies the result flag that reply types such as
 * ManageRoomMessage and RoomSearchResultsMessage inherit. A Credential pairs a login with a list
 * of Right entries, and Room.validOp checks those entries by name before it allows an operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace LilypadChat
{
    [DataContract]
    public class Message
    {
        /// <summary>
        /// True when the request behind this reply was granted; getManageRoom leaves it false when
        /// the room is missing or the caller lacks the needed right.
        /// </summary>
        [DataMember]
        public bool result;
        public Message() { }
    }
    [DataContract]
    public class UserStatus
    {
        [DataMember]
        public bool isNew;
        [DataMember]
        public string nickname;
        [DataMember]
        public User user;
    }
    /// <summary>
    /// Holds one entry per member of a joined room, including the joining user, with result
    /// reporting whether the join was admitted.
    /// </summary>
    [DataContract]
    public class UserRoomStatus : List<UserStatus>
    {
        [DataMember]
        public bool result;
        public UserRoomStatus() : base() { }
    }
    // This type will hold message information for creating new rooms.
    [DataContract]
    public class CreateRoomMessage
    {
        [DataMember]
        public string roomName;
        [DataMember]
        public string username;
        [DataMember]
        public string password;
    }

    // This type will hold message information for joining existing rooms.
    [DataContract]
    public class JoinRoomMessage
    {
        [DataMember]
        public string roomName;
        [DataMember]
        public string username;
        [DataMember]
        public string password;
        [DataMember]
        public bool isAnonymous;
    }
    [DataContract]
    public class ChatRoomTextMessage
    {
        [DataMember]
        public string nickname;
        [DataMember]
        public string message;
        [DataMember]
        public string fontFamily;
        [DataMember]
        public double fontSize;
    }
    [DataContract]
    public class ChatPrivateTextMessage
    {
        [DataMember]
        public string destNickname;
        [DataMember]
        public string nickname;
        [DataMember]
        public string message;
        [DataMember]
        public string fontFamily;
        [DataMember]
        public double fontSize;
    }
    [DataContract]
    public class DisplayRoomControlMessage
    {
        [DataMember]
        public string roomName;
        [DataMember]
        public bool isManage;
        [DataMember]
        public bool canKick;
        [DataMember]
        public bool canBan;
    }
    [DataContract]
    public class RemoveUserMessage
    {
        [DataMember]
        public string roomName;
        [DataMember]
        public string nickname;
    }
    [DataContract]
    public class ManageRoomMessage : Message
    {
        [DataMember]
        public string roomName;
        [DataMember]
        public List<Credential> credentials;
        [DataMember]
        public List<Ban> bans;
        /// <summary>
        /// Starts with empty lists and an empty name, so a refusal reply carries no null
        /// collections.
        /// </summary>
        public ManageRoomMessage()
        {
            credentials = new List<Credential>();
            bans = new List<Ban>();
            roomName = "";
            result = false;
        }
        /// <summary>
        /// Stores the given lists by reference; Room.getRoomManageMsg passes new lists built from
        /// the room's collections, so the reply does not share them.
        /// </summary>
        public ManageRoomMessage(string rname, List<Credential> creds, List<Ban> bans, bool result) : base()
        {
            roomName = rname;
            credentials = creds;
            this.bans = bans;
            this.result = result;
        }
    }
    [DataContract]
    public class Login
    {
        private string _username;
        private bool _isAnonymous;

        [DataMember]
        public string username { get => _username; set => _username = value; }
        [DataMember]
        public string password { get; set; }
        [DataMember]
        public bool isAnonymous { get => _isAnonymous; set => _isAnonymous = value; }

        public Login() { }
        public Login(string username, string password, bool isAnonymous)
        {
            this.username = username;
            this.password = password;
            this.isAnonymous = isAnonymous;
        }
    }

    [DataContract]
    public class ChatLogin : Login
    {
        [DataMember]
        public string nickname { get; set; }
        public ChatLogin() : base() { }
        public ChatLogin(string username, string password, string nickname, bool isAnonymous) : base(username, password, isAnonymous)
        {
            this.nickname = nickname;
        }
    }
    [DataContract]
    public class Credential : Login
    {
        [DataMember]
        public List<Right> rights { get; set; }
        public Credential() : base() { rights = new List<Right>(); }
        /// <summary>
        /// The base constructor and the body both assign username and password; isAnonymous is set
        /// only through the base, and the rights list is kept by reference, not copied.
        /// </summary>
        public Credential(string username, string password, bool isAnonymous, List<Right> rights) : base(username, password, isAnonymous)
        {
            this.username = username;
            this.password = password;
            this.rights = rights;
        }
        /// <summary>
        /// Returns the first right whose name matches exactly and case-sensitively, or null when
        /// none does; for example a list built by RoomManager.anonymousRights yields a Kick entry
        /// with enabled false, which validOp refuses just like a missing right.
        /// </summary>
        public Right findRight(String name) {
            var query = from rs in rights where rs.name == name select rs;
            if ((query != null) && (query.Count() >= 1)) {
                return query.ElementAt(0);
            }
            return null;
        }
    }
    [DataContract]
    public class Right
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public Boolean enabled { get; set; }
        public Right() {}
        /// <summary>
        /// A right created with only a name starts enabled.
        /// </summary>
        public Right(string _name) : this(_name, true) {}
        public Right(string _name, Boolean _enabled) { name=_name; enabled = _enabled; }

    }
    [DataContract]
    public class Ban
    {
        public string _address;
        public string _reason;
        [DataMember]
        public string address { get=>_address; set=>_address=value; }
        [DataMember]
        public string reason { get => _reason; set => _reason =value; }
        public Ban() {}
    }
    // This enum holds options for an attempt to create or enterr a room.
    [DataContract]
    public enum RoomOp
    {
        Create,
        Join,
    };
    [DataContract]
    public class RoomSearchResultsMessage: Message
    {
        /// <summary>
        /// The constructor does not set this, so it stays null until filled.
        /// </summary>
        [DataMember]
        public List<RoomSearchResult> stats;
        public RoomSearchResultsMessage():base() { }
    }
    [DataContract]
    public class RoomSearchResult
    {
        [DataMember]
        public string roomName;
        [DataMember]
        public int userCount;
        public RoomSearchResult() { }
    }
}
