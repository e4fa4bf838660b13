/*
 * Implements the service operations on top of the shared RoomManager. Each call identifies the
 * caller by its WCF session id and finds the room by name. It then checks membership or a right
 * through Room.validOp, and only after that changes room state or pushes callbacks to members. The
 * service runs as a single instance, so every client shares the static rm. A client calls
 * loginSrvr first, because joinRoom reads the caller from rm.users.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Collections.Concurrent;

namespace LilypadChat
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class LPService : IService
    {
        // Make this static so this information is preserved for all instances of this code
        // running on the service.
        public static RoomManager rm = new RoomManager("Home", false, true);
        public void loginSrvr(string nickname, string uname, string passwd)
        {
            Console.WriteLine("login msg");
            // The remote address stored here becomes the user's host; banRoomUser copies it into a
            // Ban, and validUser checks it on later joins.
            RemoteEndpointMessageProperty endpoint = OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
            IClient myCallback = OperationContext.Current.GetCallbackChannel<IClient>();
            rm.login(OperationContext.Current.SessionId, nickname, uname, passwd, endpoint.Address, myCallback);
        }

        private IClient Callback
        {
            get { return OperationContext.Current.GetCallbackChannel<IClient>(); }
        }
        public void sendChatMsg(string rname, string nickname, string text, string fontFamily, double fontSize)
        {
            Room r = rm.getRoom(rname);
            if ((r == null) || (text.Length == 0))
            {
                Console.WriteLine("failed finding rname: " + rname);
                return;
            }
            User sender;
            // The nickname shown comes from the caller's entry in the room, not from the nickname
            // argument, and a session that is not a member sends nothing.
            if (!r.users.TryGetValue(OperationContext.Current.SessionId, out sender) || sender == null)
            {
                return;
            }
            string senderNickname = sender.nickname;
            // The message goes to every member, the sender included, and a failing callback is
            // skipped so the rest still receive it.
            foreach (var u in r.users)
            {
                try
                { u.Value.callback.postChatMsg(rname, senderNickname, text, fontFamily, fontSize); }
                catch (Exception) { }
            }
        }

        public ManageRoomMessage getManageRoom(string _rname)
        {
            string _id = OperationContext.Current.SessionId;
            ManageRoomMessage msg = new ManageRoomMessage();
            Room r = rm.getRoom(_rname);
            // A refusal returns result false with empty lists, so a missing room and a missing
            // right look the same to the client.
            if ((r == null) || (!rm.users.ContainsKey(_id)))
            {
                msg.result = false;
                return msg;
            }
            // if you're not an op, you can't see ban or right information.
            if (!Room.validOp(_id, r, "Manage Room"))
            {
                msg.result = false;
                return msg;
            }
            msg = r.getRoomManageMsg();
            return msg;
        }
        public Boolean setManageRoom(string _rname, ManageRoomMessage _msg)
        {
            Room r = rm.getRoom(_rname);
            if (Room.validOp(OperationContext.Current.SessionId, r, "Manage Room"))
            {
                r.setRoomManageMsg(_msg);
                return true;
            }
            return false;
        }
        public void leaveRoom(String _rname)
        {
            string _id = OperationContext.Current.SessionId;
            Room r = rm.getRoom(_rname);

            if (r == null)
            {
                return;
            }
            if (!r.users.ContainsKey(_id))
            {
                return;
            }
            User u = r.users[_id];
            // Every member, the leaver included, is told before the removal, so the leaver's own
            // client also receives its removal.
            foreach (var ru in r.users.Values)
            {
                try
                { ru.callback.removeRoomUser(_rname, u.nickname); }
                catch (Exception) { }
            }
            r.removeUser(_id);
        }
        //Kick
        public void kickRoomUser(string _rname, string _uname)
        {
            
            Room r = rm.getRoom(_rname);

            // Unlike leaveRoom, no member is notified here; the target simply stops being in
            // users.
            if (Room.validOp(OperationContext.Current.SessionId, r, "Kick"))
            {
                User u = r.getUser(_uname);
                if (u != null)
                    r.removeUser(u.sessionId);
            }
        }
        //Ban
        public void banRoomUser(string _rname, string _uname)
        {
            Room r = rm.getRoom(_rname);

            if (Room.validOp(OperationContext.Current.SessionId, r, "Ban"))
            {
                User u = r.getUser(_uname);
                if (u != null)
                {
                    // The host is recorded before the removal, so later joins from the same
                    // address are refused by validUser even under another nickname.
                    r.bans.Add(new Ban { address = u.host, reason = "" });
                    r.removeUser(u.sessionId);
                }
            }
        }

        public List<string> searchRooms(String search)
        {
            return rm.searchRooms(search);
        }

        public void joinRoom(bool isCreate, string rname, string uname, string passwd)
        {
            UserRoomStatus urs;
            string sessionId = OperationContext.Current.SessionId;
            // The indexer throws for a session that never called loginSrvr.
            User u = rm.users[sessionId];
            // The anonymous flag is passed as true here; admission still depends on the room's
            // credentials as checked in validUser.
            urs = rm.joinRoom(sessionId, u, rname, uname, passwd, true);

            if ((urs != null))
            {
                if (urs.result == true)
                {
                    u.callback.addRoomCtrl(rname);

                    // Each existing member learns about the newcomer, and the newcomer gets one
                    // entry per member, itself included, with isNew false; only the calls to other
                    // members are guarded against failure.
                    foreach (UserStatus us in urs)
                    {
                        if (us.user.nickname != u.nickname)
                        {
                            try
                            { us.user.callback.postChatUserMsg(rname, u.nickname, "", true); }
                            catch (Exception) { }
                        }
                        u.callback.postChatUserMsg(rname, us.user.nickname, "", false);
                    }
                
                }
            }

            
        }
    }
}
