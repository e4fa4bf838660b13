/*
 * Defines the data-contract message types exchanged when users join, create, chat in and manage
 * rooms. Message carries a result flag, and RoomOrder and ManageRoomMessage inherit it.
 * UserRoomStatus is itself a list of UserStatus entries, plus the join outcome and the caller's
 * control flags. ManageRoomMessage packages a room's credentials and bans, and
 * Room.getRoomManageMsg fills it from copies of those collections.
 */
namespace LilypadChat
{
using System.Runtime.Serialization;
using System.Collections.Generic;

[DataContract]
public class RoomOrder : Message
{
    /// <summary>
    /// Pairs of credential username and order value, in the same shape that Room.getOrder builds
    /// and Room.applyOrder consumes.
    /// </summary>
    [DataMember]
    public List<KeyValuePair<string, int>> order;
    public RoomOrder()
    {}
}

[DataContract]
public class Message
{
    /// <summary>
    /// Outcome flag. RoomManager.searchRooms sets it to true, and getRoomManageMsg passes true.
    /// </summary>
    [DataMember]
    public bool result;
    public Message()
    {

    }
}

/// <summary>
/// One room member as reported back on join. joinRoom builds one per present user from that user's
/// room credential, copying its username, display character and order.
/// </summary>
[DataContract]
public class UserStatus
{
    [DataMember]
    public User user;
    [DataMember]
    public string credname;
    [DataMember]
    public string displChar;
    [DataMember]
    public int order;
    public UserStatus(User user, string credname, string displChar, int order)
    {
        this.user = user;
        this.credname = credname;
        this.displChar = displChar;
        this.order = order;
    }

}

/// <summary>
/// Result of RoomManager.joinRoom. The list holds the members present after a successful join and
/// result reports success. The three permission flags take the values validUser reports, which are
/// true only when both the user's server credential and room credential have the matching right
/// enabled.
/// </summary>
[DataContract]
public class UserRoomStatus : List<UserStatus>
{
    [DataMember]
    public bool result;
    [DataMember]
    public string topic;
    [DataMember]
    public bool isManageable;
    [DataMember]
    public bool isKickable;
    [DataMember]
    public bool isBannable;

    public UserRoomStatus()
    { }
}

[DataContract]
public class CreateRoomMessage
{
    [DataMember]
    public string roomName;
    [DataMember]
    public string username;
    [DataMember]
    public string password;

    public CreateRoomMessage()
    { }
}

[DataContract]
public class JoinRoomMessage
{
    [DataMember]
    public string roomName;
    [DataMember]
    public string username;
    [DataMember]
    public string password;
    /// <summary>
    /// When true, validUser ignores username and password and uses the room's first anonymous
    /// credential.
    /// </summary>
    [DataMember]
    public bool isAnonymous;

    public JoinRoomMessage()
    { }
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

    public ChatRoomTextMessage()
    { }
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
    
    public ChatPrivateTextMessage()
    { }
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

    public DisplayRoomControlMessage()
    { }
}

[DataContract]
public class RemoveUserMessage
{
    [DataMember]
    public string roomName;
    [DataMember]
    public string nickname;

    public RemoveUserMessage()
    { }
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
    /// Starts with empty lists and an empty name, so a message created without arguments has no
    /// null collections.
    /// </summary>
    public ManageRoomMessage()
    {
        this.credentials = new List<Credential>();
        this.bans = new List<Ban>();
        this.roomName = "";
        this.result = false;
    }

    /// <summary>
    /// Keeps the given list references. getRoomManageMsg passes fresh ToList copies, so the lists
    /// are separate from the room's collections, though the Credential and Ban objects in them are
    /// shared.
    /// </summary>
    public ManageRoomMessage(string rname, List<Credential> creds, List<Ban> bans, bool result)
    {
        this.roomName = rname;
        this.bans = bans;
        this.result = result;
        this.credentials = creds;
    }
}
}
