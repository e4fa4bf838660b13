/*
 * Declares the WCF duplex contract for the chat service. IService lists the operations a client
 * calls on the server, and IClient lists the callbacks the server pushes back over the same
 * session. SessionMode.Required binds every call to one channel session, and the server uses that
 * session to identify the caller. One-way operations send no reply, so the caller cannot see
 * whether they succeeded. The enums are the values that travel with these calls.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace LilypadChat
{
    // Define a service contract.
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IClient))]
    public interface IService
    {
        /// <summary>
        /// Request-reply, so the client waits for the LoginResult. The server keys the caller's
        /// later state by the session that makes this call.
        /// </summary>
        [OperationContract]
        LoginResult loginSrvr(string nickname, string uname, string passwd, bool isAnon);

        /// <summary>
        /// One-way: the caller gets no reply, and the server reports a rejected message only
        /// through the callbacks it chooses to send.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void sendChatMsg(string rname,
           string uname, string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName);

        [OperationContract(IsOneWay = true)]
        void sendDirectMsg(string rname,
   string uname, string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName);

        [OperationContract(IsOneWay = true)]
        void joinRoom(bool isCreate, string rname, string uname,
            string passwd, bool isAnon);
 
        [OperationContract]
        ManageRoomMessage getManageRoom(string _rname);

        [OperationContract(IsOneWay = true)]
        void setManageRoomCred(UpdateOp op, string _rname, Credential cred);

        /// <summary>
        /// Each pair carries a string key and an int position, which the server applies to the room
        /// and passes on unchanged to every member.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void setRoomOrder(string rname, List<KeyValuePair<string, int>> order);

        [OperationContract]
        RoomOrder getRoomOrder(string rname);

        [OperationContract(IsOneWay = true)]
        void setManageRoomBans(string _rname, List<Ban> bans);

        [OperationContract(IsOneWay = true)]
        void kickBanRoomUser(string _rname, string _uname, bool isBan);

        [OperationContract(IsOneWay = true)]
        void leaveRoom(string _rname);

        /// <summary>
        /// Request-reply, so results come back directly rather than through a callback.
        /// </summary>
        [OperationContract] 
        RoomSearchResultsMessage searchRooms(string search, int min, int max, bool topic);

        [OperationContract(IsOneWay = true)]
        void noOp(string test);
        
    }


    /// <summary>
    /// Callback contract named by IService's CallbackContract. The server gets it per session
    /// through GetCallbackChannel. Every operation is one-way, so the server does not block waiting
    /// on a client.
    /// </summary>
    public interface IClient
    {
        [OperationContract(IsOneWay = true)]
        void addRoomCtrl(string rname, string title, bool isManageable, bool isKickable, bool isBannable);

        [OperationContract(IsOneWay = true)]
        void postChatMsg(string rname, string nickname,
            string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName);

        [OperationContract(IsOneWay = true)]
        void postDirectMsg(string local_nick, string remote_nick,
            string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName);

        [OperationContract(IsOneWay = true)]
        void postChatUserMsg(string rname, string _nickname, string text, bool isNew, string displChar, int order);

        [OperationContract(IsOneWay = true)]
        void setRoomCredOrder(string rname, List<KeyValuePair<string, int>> order);

        [OperationContract(IsOneWay = true)]
        void removeRoomUser(string rname, string uname);

        [OperationContract(IsOneWay = true)]
        void disconnectServer();

        [OperationContract(IsOneWay = true)]
        void kickUserNotify(string _rname, string _uname);

        [OperationContract(IsOneWay = true)]
        void banUserNotify(string _rname, string _uname);

        [OperationContract(IsOneWay = true)]
        void updateRoomCred(string _rname, Credential cred);

    }

    /// <summary>
    /// Result of loginSrvr. The server returns Banned itself when the caller's address is banned,
    /// before any login attempt.
    /// </summary>
    [DataContract]
    public enum LoginResult
    {
        [EnumMember]
        Success,
        [EnumMember]
        Banned,
        [EnumMember]
        BadNick,
        [EnumMember]
        InValid,
        [EnumMember]
        Failure
    }

    [DataContract]
    public enum RoomOp
    {
        [EnumMember]
        Create,
        [EnumMember]
        Join
    }

    [DataContract]
    public enum OpType
    {
        [EnumMember]
        Get,
        [EnumMember]
        Set
    }

    [DataContract]
    public enum CredDirection
    {
        [EnumMember]
        Up,
        [EnumMember]
        Down
    }

    /// <summary>
    /// Numbering starts at 1, so Update is 2 and Remove is 3, and the default value 0 matches no
    /// member. It has no DataContract attribute, so WCF serializes it as a plain enum by member
    /// name.
    /// </summary>
    public enum UpdateOp { Create = 1, Update, Remove }
   
}
