/*
 * Declares the duplex WCF contract: IService holds the calls a client makes, and IClient holds the
 * callbacks the service pushes back over the same session. SessionMode.Required gives each
 * connection a session id, which the service uses to identify the caller. For that reason
 * loginSrvr has to run before the operations that look the caller up.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace LilypadChat
{
    public interface IClient
    {
        /// <summary>
        /// Every callback is one-way, so the service does not wait for the client to process it.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void addRoomCtrl(string rname);
        [OperationContract(IsOneWay = true)]
        void postChatMsg(string rname, string nickname, String text, string fontFamily, double fontSize);
        [OperationContract(IsOneWay = true)]
        void postChatUserMsg(string rname, string _nickname, String text, Boolean isNew);
        [OperationContract(IsOneWay = true)]
        void removeRoomUser(string rname, string uname);
    }

    [ServiceContract(SessionMode = SessionMode.Required,
        CallbackContract = typeof(IClient))]
    public interface IService
    {
        
        [OperationContract]
        void loginSrvr(string nickname, string uname, string passwd);
        [OperationContract(IsOneWay = true)]
        void sendChatMsg(string rname, string uname, string text, string fontFamily, double fontSize);
        [OperationContract(IsOneWay = true)]
        void joinRoom(Boolean isCreate, string rname, string uname, string passwd);

        [OperationContract]
        ManageRoomMessage getManageRoom(string _rname);
        [OperationContract]
        Boolean setManageRoom(string _rname, ManageRoomMessage _msg);
        [OperationContract]
        void kickRoomUser(string _rname, String _uname);
        [OperationContract]
        void banRoomUser(string _rname, String _uname);
        [OperationContract(IsOneWay = true)]
        void leaveRoom(String _rname);
        [OperationContract]
        List<String> searchRooms(String search);
    }
    
}
