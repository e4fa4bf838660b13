/*
 * Implements the chat service as one shared object whose state lives in the static RoomManager,
 * with users keyed by WCF session id. Login checks the caller's IP against bans, registers the
 * caller with its callback channel, and hooks channel Faulted and Closed to Logout. Other
 * operations read the session id from OperationContext, look up the User and Room, and check a
 * named right with validOp. They then change the room, persist it with rm.serialize, and fan out
 * callbacks to each member. Each callback is wrapped in its own try, so one unreachable client
 * does not stop delivery to the rest.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text.RegularExpressions;
using System;

namespace LilypadChat
{
    /// <summary>
    /// Single instance mode means one LPService object serves every client. With the default
    /// ConcurrencyMode.Single, WCF runs its calls one at a time.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class LPService : IService
    {
        static public RoomManager rm = new RoomManager("", "", false, true);

        /// <summary>
        /// OperationContext.Current exists only during an incoming call, so this property works
        /// only inside a service operation.
        /// </summary>
        private IClient Callback
        {
            get { return
                    OperationContext.Current.GetCallbackChannel<IClient>(); }
        }
        
        /**********************
         Main public interface functions
        ***********************/

        public LoginResult loginSrvr(string nickname, string uname, string passwd, bool isAnon)
        {
            // Faulted and Closed share one handler, so either way a channel ends logs the user
            // out. If both fire, the second Logout finds no session and returns.
            OperationContext.Current.Channel.Faulted += new EventHandler(Channel_Faulted);
            OperationContext.Current.Channel.Closed += new EventHandler(Channel_Faulted);
            // The client's address is used both for the ban check below and as the host stored by
            // rm.login.
            RemoteEndpointMessageProperty endpointProperty = OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
            // Mono's net.tcp channel sets no endpoint property; its remote address holds the client's IP.
            string address = endpointProperty != null ? endpointProperty.Address : OperationContext.Current.Channel.RemoteAddress.Uri.Host;
            // Taken now because OperationContext is gone once the call ends. rm.login keeps it so
            // later operations can push to this client.
            IClient callback = OperationContext.Current.GetCallbackChannel<IClient>();
            if (rm.userIsBanned(address))
            {
                return LoginResult.Banned;
            }
            // Only the hash of the password reaches RoomManager. The session id becomes the key
            // for all later lookups of this caller.
            return rm.login(OperationContext.Current.SessionId, nickname, uname, RoomManager.HashText(passwd), address, callback, isAnon);
        }

        /// <summary>
        /// The sender is the channel that faulted or closed, and its SessionId is the one used at
        /// login.
        /// </summary>
        private void Channel_Faulted(object sender, EventArgs e)
        {
            if (sender != null)
            {
                IContextChannel c = (IContextChannel)sender;
                Logout(c.SessionId);
            }
        }

        /// <summary>
        /// Removes the user from every room named in its roomCreds. Each other member is told
        /// first, and the user is dropped from rm.users last. A repeat call for the same session
        /// exits at the first check.
        /// </summary>
        protected void Logout(string sessionId)
        {
            if (!rm.users.ContainsKey(sessionId))
                return;
            User u = rm.users[sessionId];
            if (u == null || u.roomCreds == null) return;
            foreach (string roomname in u.roomCreds.Keys)
            {
                Room r = rm.getRoom(roomname, 1);
                if (r == null) continue;
                foreach (User u2 in r.users.Values)
                {
                    if (u2.nickname != u.nickname)
                    {
                        // Failures are swallowed per member, so one dead peer does not stop the
                        // loop and leave the user in later rooms.
                        try
                        { u2.callback.removeRoomUser(r.rname, u.nickname);}
                        catch (Exception) { }
                    }
                }
                r.users.Remove(sessionId);
            }
            rm.users.Remove(sessionId);
        }


        /// <summary>
        /// Needs an existing room, a logged-in caller, non-empty text, the "Chat Text" right and a
        /// credential for this room. Any failed check drops the message silently.
        /// </summary>
        public void sendChatMsg(string rname, string nickname,
            string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName)
        {
            Room r = rm.getRoom(rname, 1);
            string SessionId = OperationContext.Current.SessionId;
            if (r == null || !rm.users.ContainsKey(SessionId) || text.Length == 0)
                return;
            if (!r.validOp(SessionId, "Chat Text"))
                return;
            if (!rm.users[SessionId].roomCreds.ContainsKey(rname))
                return;
            string t_nickname = rm.users[SessionId].roomCreds[rname].displayChar;
            // The display character is prefixed to the nickname, with a single space meaning no
            // prefix. For example, "@" with "bob" gives "@bob", and " " gives "bob".
            t_nickname = t_nickname == " " ? "" : t_nickname; 
            // Sent to every member including the sender, so the sender sees its own message
            // through the callback.
            foreach (KeyValuePair<string, User> u in r.users)
            {
                try
                { u.Value.callback.postChatMsg(rname, t_nickname + rm.users[SessionId].nickname, text, fontFamily, fontSize, fontColorName, backgrndColorName);}
                catch (Exception) { }
            }
        }

        /// <summary>
        /// The first parameter names the recipient. The second is replaced below by the nickname
        /// registered for the session, so the sender shown is never the one the client supplied.
        /// The right is checked on the server-wide credential, not a room one.
        /// </summary>
        public void sendDirectMsg(string remote_nick, string local_nick,
            string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName)
        {
            string sessionId = OperationContext.Current.SessionId;

            if (!rm.users.ContainsKey(sessionId) || text.Length == 0)
                return;
            if (!rm.users[sessionId].srvrCredential.rightValid("Chat Text"))
                return;
            User remoteUser = rm.getUser(remote_nick);
            User local_user = rm.users[sessionId];
            if (local_user == null)
                return;
            local_nick = local_user.nickname;
            if (remoteUser == null)
            {
                local_user.callback.postDirectMsg(remote_nick, "System", "The Remote User is not connected",
                    "Arial", 14, fontColorName, backgrndColorName);
                return;
            }
            try
            {
                // The first argument names the other party from the receiver's side, and the
                // second names the author. Alice writing to bob sends bob ("alice","alice") and
                // alice ("bob","alice").
                remoteUser.callback.postDirectMsg(local_nick, local_nick, text, fontFamily, fontSize, fontColorName, backgrndColorName);
            }
            catch (Exception) { }
            try
            {
                local_user.callback.postDirectMsg(remote_nick, local_nick, text, fontFamily, fontSize, fontColorName, backgrndColorName);
            }
            catch (Exception) { }
        }

        public void joinRoom(bool isCreate, string rname, string uname,
            string passwd, bool isAnon)
        {
            string sessionId = OperationContext.Current.SessionId;
            if (!rm.users.ContainsKey(sessionId))
                return;
            // Names must be non-empty and contain only word characters, hyphens and spaces.
            // "My-Room 1" passes, while "a.b" is silently ignored.
            string regex = @"^[\w\- ]+$";
            if (!Regex.IsMatch(rname, regex))
                return;
            User user = rm.users[sessionId];
            // The password is hashed here, as at login, before RoomManager compares it.
            UserRoomStatus uRet = rm.joinRoom(sessionId, user, rname, uname, RoomManager.HashText(passwd), isAnon);
            if (uRet != null && uRet.result)
            {
                try
                {
                    Room r = rm.getRoom(rname, 1);
                    // If the room is missing after a successful join, the method returns before
                    // any member list is exchanged.
                    if (r == null)
                        return;
                    user.callback.addRoomCtrl(rname, uRet.topic, uRet.isManageable, uRet.isKickable, uRet.isBannable);
                }
                catch (Exception) { }
                // For each entry, other members learn of the joiner with isNew true, and the
                // joiner receives every entry with isNew false.
                foreach (UserStatus uss in uRet)
                {
                    if (uss.user.nickname != user.nickname)
                    {
                        try
                        {
                            // If the joiner has no credential for this room, the lookup exception
                            // is swallowed and that member is not told.
                            Credential c = user.roomCreds[rname];
                            uss.user.callback.postChatUserMsg(rname, user.nickname, c.username, true, c.displayChar, c.order);
                        }
                        catch (Exception) { }
                    }
                    try
                    { user.callback.postChatUserMsg(rname, uss.user.nickname, uss.credname, false, uss.displChar, uss.order); }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Returns result false when the room is missing, the caller is not logged in, or it lacks
        /// "Manage Room". Otherwise it returns the room's own message.
        /// </summary>
        public ManageRoomMessage getManageRoom(string _rname)
        {
            string sessionId = OperationContext.Current.SessionId;
            ManageRoomMessage retVal = new ManageRoomMessage();
            Room r = rm.getRoom(_rname, 1);
            if (r == null || !rm.users.ContainsKey(sessionId))
            {
                retVal.result = false;
                return retVal;
            }
            if (!r.validOp(sessionId, "Manage Room"))
            {
                retVal.result = false;
                return retVal;
            }
            retVal = r.getRoomManageMsg();
            return retVal;
        }

        /// <summary>
        /// The change is applied and persisted before the same credential is pushed to every
        /// current member.
        /// </summary>
        public void setManageRoomCred(UpdateOp op, string _rname, Credential cred)
        {
            Room r = rm.getRoom(_rname, 1);
            if (r != null && r.validOp(OperationContext.Current.SessionId, "Manage Room"))
            { 
                r.setRoomManageCred(op, cred);
                rm.serialize(r);

                foreach (User user in r.users.Values)
                {
                    try
                    {
                        user.callback.updateRoomCred(_rname, cred);
                    }
                    catch (Exception) { }
                }
            }
           
        }

        /// <summary>
        /// The bans are persisted but no member is notified.
        /// </summary>
        public void setManageRoomBans(string _rname, List<Ban> bans)
        {
            Room r = rm.getRoom(_rname, 1);
            if (r != null && r.validOp(OperationContext.Current.SessionId,"Manage Room"))
            {
                r.setRoomManageBan(bans);
                rm.serialize(r);
            }
        }

        public void leaveRoom(string _rname)
        {
            string sessionId = OperationContext.Current.SessionId;
            rm.removeRoomUser(sessionId, _rname);
        }

        /// <summary>
        /// A kick needs the "Kick" right and a ban needs "Ban". The target is found by name and
        /// must be in this room.
        /// </summary>
        public void kickBanRoomUser(string _rname, string _uname, bool isBan)
        {
            string sessionId = OperationContext.Current.SessionId;
            Room r = rm.getRoom(_rname,1);
            if (r == null)
                return;
            if ( (!isBan && r.validOp(sessionId, "Kick")) || (isBan && r.validOp(sessionId, "Ban")) )
            {
                User kickUser = rm.getUser(_uname);
                if (kickUser != null && r.users.ContainsKey(kickUser.sessionId))
                {
                    User u = r.users[kickUser.sessionId];
                    if (isBan)
                    {
                        // The ban records the target's host address and is saved before anyone is
                        // notified.
                        r.bans.Add(new Ban(u.host, ""));
                        rm.serialize(r);
                    }
                    if (u != null)
                    {
                        // Every member, including the target, is notified before removal.
                        foreach (User user in r.users.Values)
                        {
                            try
                            {
                                if (isBan)
                                    user.callback.banUserNotify(_rname, _uname);
                                else
                                    user.callback.kickUserNotify(_rname, _uname);
                            }
                            catch (Exception) { }
                        }
                    }
                    // Removal comes last so the kicked or banned user still receives the notice.
                    r.removeUser(u.sessionId);
                }
            }
        }

        public void disconnect()
        {
        }

        /// <summary>
        /// Passes straight through to RoomManager without checking the caller's session.
        /// </summary>
        public RoomSearchResultsMessage searchRooms(string search, int min, int max, bool topic)
        {
           return  rm.searchRooms(search, min, max, topic);
        }

        public void setRoomOrder(string rname, List<KeyValuePair<string, int>> order)
        {
            string sessionId = OperationContext.Current.SessionId;
            RoomOrder retVal = new RoomOrder();
            Room r = rm.getRoom(rname, 1);
            if (r == null || !rm.users.ContainsKey(sessionId))
            {

                return;
            }
            if (!r.validOp(sessionId, "Manage Room"))
            {
                retVal.result = false;
                return;
            }
            // The order is applied and persisted, then the same list is sent to every member.
            r.applyOrder(order);
            rm.serialize(r);
            foreach (User user in r.users.Values)
            {
                try
                {
                    try
                    { user.callback.setRoomCredOrder(rname, order); }
                    catch (Exception) { }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Requires a logged-in caller and an existing room but no room right.
        /// </summary>
        public RoomOrder getRoomOrder(string rname)
        {
            string sessionId = OperationContext.Current.SessionId;
            RoomOrder retVal = new RoomOrder();
            Room r = rm.getRoom(rname, 1);
            if (r == null || !rm.users.ContainsKey(sessionId))
            {
                retVal.result = false;
                return retVal;
            }
            retVal.result = true;
            retVal.order = r.getOrder();
            return retVal;
        }

        /// <summary>
        /// Changes no server state. The call only travels over the session channel.
        /// </summary>
        public void noOp(string test)
        { }
    }
}
