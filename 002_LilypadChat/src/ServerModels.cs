/*
 * Holds the server-side model: connected users, rooms with their credentials and bans, and the
 * RoomManager that acts as the server object and owns the chat rooms. A Room whose rname is empty
 * is treated as the server object and any other name as a chat room. validUser stores the matched
 * credential on the user accordingly, and validOp checks rights the same way. Sign-on runs through
 * RoomManager.login against the server's own credentials; joinRoom then creates or finds a room,
 * validates the user against it and lists the current members. Rooms are saved as XML files under
 * RoomFolder and loaded back by deserialize.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace LilypadChat
{
/// <summary>
/// A connected client. sessionId keys it in the users dictionaries, srvrCredential holds the
/// credential granted at server login, and roomCreds maps each joined room's name to the credential
/// granted there.
/// </summary>
public class User
{
    public String nickname {get;set;}
    public String uname {get;set;}
    public String pwd {get;set;}
    public String sessionId;
    public String host {get; set;}
    public Credential srvrCredential;
    public IClient callback;
    public ObservableConcurrentDictionary<String, Credential> roomCreds {get; set;}

    public User()
    {
        this.roomCreds = new ObservableConcurrentDictionary<String, Credential>();
    }

    //These constructors should only be used in situtations that have already been shown to return true on userIsBanned
    public User(string _sessionId, string _nickname, string _uname, string _pwd, string _host, IClient _callback)
    {
        this.sessionId = _sessionId;
        this.nickname = _nickname;
        this.uname = _uname;
        this.pwd = _pwd;
        this.host = _host;
        this.callback = _callback;
        // roomCreds starts empty; validUser adds an entry when the user joins a room.
        this.roomCreds = new ObservableConcurrentDictionary<String, Credential>();
    }
}

/// <summary>
/// Base for the server object and for each chat room. XmlSerializer needs the public parameterless
/// constructor below. users and rooms are marked XmlIgnore, so a saved room file keeps credentials,
/// bans and roomOrder but no connected users or nested rooms.
/// </summary>
[Serializable()]
public class Room : Service
{
    [XmlIgnore()]
    public ObservableConcurrentDictionary<string, User> users {get; set;}
    public ObservableCollection<Credential> creds {get; set;}
    /// <summary>
    /// Static, so one lock is shared by every Room instance rather than one per room.
    /// </summary>
    private static readonly object userLocker = new object();
    public ObservableCollection<Ban> bans {get; set;}
    [XmlIgnore()]
    public ObservableCollection<Room> rooms {get; set;}
    public List<KeyValuePair<string, int>> roomOrder;

    public Room() : base("","",false,false)
    {
        this.users = new ObservableConcurrentDictionary<string, User>();
        this.creds = new ObservableCollection<Credential>();
        this.bans = new ObservableCollection<Ban>();
        this.rooms = new ObservableCollection<Room>();
        this.roomOrder = new List<KeyValuePair<string, int>>();;
    }

    public Room(string _rname, string _title, bool isServer, bool isRoot) : base(_rname,_title,isServer,isRoot)
    {
        this.users = new ObservableConcurrentDictionary<string, User>();
        this.creds = new ObservableCollection<Credential>();
        this.bans = new ObservableCollection<Ban>();
        this.rooms = new ObservableCollection<Room>();
        this.roomOrder = new List<KeyValuePair<string, int>>();;
    }

    public ManageRoomMessage getRoomManageMsg()
    {
        // The lists are new copies of creds and bans, but the Credential and Ban objects inside
        // are the same instances.
        ManageRoomMessage msg = new ManageRoomMessage(rname, creds.ToList(), bans.ToList(), true);
        return msg;
    }

    [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
    public Room getRoom(string rname, int type)
    {
        // Linear scan with an exact, case-sensitive name match. Callers in this file pass 1, the
        // type joinRoom gives new rooms.
        foreach(Room room in rooms)
        {
            if (room.rname.Equals(rname) && room.type == type)
            {
                return room;
            }
        }
        return null;
    }

    public void addCred(Credential cred)
    {
        this.creds.Add(cred);
    }

    public List<KeyValuePair<string, int>> getOrder()
    {
        List<KeyValuePair<string, int>> order = new List<KeyValuePair<string, int>>();
        // Follows the current sequence of creds, so entries come out in insertion order, not
        // sorted by order value.
        for(int i=0; i < creds.Count(); i++)
        {
            order.Add(new KeyValuePair<string, int>(creds[i].username, creds[i].order));
        } 
        return order;
    }

    public void setRoomManageCred(UpdateOp op, Credential msg)
    {
        switch(op)
        {
            case UpdateOp.Create:
                // New credentials are stored with the password hashed twice through HashText.
                msg.password = RoomManager.HashText(RoomManager.HashText(msg.password));
                this.creds.Add(msg);
                break;
            case UpdateOp.Update:
                // Finds the stored credential by the old name held in prevName, so a renamed
                // credential is still located. Its order is not updated, because applyCred leaves
                // order alone.
                foreach(Credential cred in this.creds)
                {
                    if (cred.username == msg.prevName)
                    {
                        // Joins compare the doubly hashed password; the admin view sends the stored one back when it is unchanged.
                        if (msg.password != cred.password)
                            msg.password = RoomManager.HashText(RoomManager.HashText(msg.password));
                        cred.applyCred(msg);
                        break;
                    }
                }
                break;
            case UpdateOp.Remove:
                foreach(Credential cred in this.creds)
                {
                    if (cred.username == msg.username)
                    {
                        // Breaking right after Remove is required, since continuing the foreach
                        // over a modified collection would throw. Remove matches by
                        // Credential.Equals, which compares order numbers only.
                        this.creds.Remove(cred);
                        break;
                    }
                }
                break;
        }
    }

    public void setRoomManageBan(List<Ban> msg)
    {
        // Replaces the whole ban list with the given one rather than merging.
        this.bans.Clear();
        foreach(var ban in msg)
        {
            this.bans.Add(ban);
        }
    }

    //This should be called after any call to login
    //Because login will assign credentials to the user, but not
    //add the user to the room, this function will add the User
    //but it needs to happen after other functions (like server login which requires user validation first)
    //that's why this returns bool instead of void.
    public bool addRoomUser(string sessionId, User user, Credential cred)
    {
        // The check and the insert happen under one lock. Of two calls through this method with
        // the same sessionId, only the first adds and the later one returns false.
        lock(userLocker)
        {
            if (this.users.ContainsKey(sessionId))
            {
                return false;
            }
            this.users[sessionId] = user;
        }
        return true;
    }

    //This is used to remove normal users from service or rooms
    //It should be called from the complex removal functions
    public void removeUser(string _id)
    {
        // Clears the user's credential for this room before removing the user; an unknown id does
        // nothing.
        if (this.users.ContainsKey(_id))
        {
            this.users[_id].roomCreds.Remove(this.rname);
            this.users.Remove(_id);
        }
    }

    //This is used to check whether a user should be
    //accepted into a service or room.
    //Because the address is the banned property, we just
    //need the address, and then we don't need to build a
    //special user for a banned join request
    public bool userIsBanned(string ipaddress)
    {
        // Exact, case-sensitive comparison of each stored address against the given host.
        var query = from ban in this.bans
        where ban.address.Equals(ipaddress)
        select ban;

        if (query != null && query.Count() >= 1)
            return true;
        return false;
    }

    public User getUser(string nickname)
    {
        foreach(KeyValuePair<string,User> user in this.users)
        {
            // Returns the first user with that nickname in dictionary enumeration order. login
            // uses a non-null result to reject a duplicate nickname.
            if (user.Value.nickname.Equals(nickname))
                return user.Value;
        }
        return null;
    }

    public Credential findAnonymous()
    {
        var query = from cred in this.creds
        where cred.isAnonymous
        select cred;
        // First anonymous credential in creds order, or null when the room has none.
        var qlist = query.ToList();
        if (qlist.Count() > 0)
            return qlist[0];
        return null;
    }

    public Credential findCredential(string username, string password)
    {
        foreach(Credential cred in this.creds)
        {
            // The password is compared as given, so callers must pass it in the form it was
            // stored; joinRoom hashes the typed password with HashText first.
            if (cred.username.Equals(username) && cred.password.Equals(password))
            {
                return cred;
            }
        }
        return null;
    }

    public Credential findCredential(string username)
    {
        foreach(Credential cred in this.creds)
        {
            if (cred.username.Equals(username))
            {
                return cred;
            }
        }
        return null;
    }


    //This will check the credentials, and 
    //return true if the user is allowed in
    //return false if the credentials were invalid
    //
    //Beware that this function will add the user to 
    //the room if it returns true!
    public bool validUser(String id, User user, String username, String password, out bool isManage, out bool isKickable, out bool isBannable, bool isAnon)
    {
        // The out flags start false and stay false on every failure path and for the server
        // object.
        isManage = false;
        isKickable = false;
        isBannable = false;

        // A banned host is refused before any credential lookup.
        if(userIsBanned(user.host))
            return false;

        Credential cred = null;
        if (!isAnon)
        {
            cred = findCredential(username, password);
        }
        else
        {
            cred = findAnonymous();
        }
        if (cred != null)
        {
            bool added = false;
            // An empty rname marks the server object, and the credential becomes the user's server
            // credential. Any other name records it in roomCreds under this room's name.
            if (this.rname != "") //This is a room object
            {
                added = true;
                user.roomCreds.Add(this.rname, cred);
            }
            else if (this.rname == "") //This is a server object
            {
                user.srvrCredential = cred;
            }

            if(added)
            {
                // Room rights need both credentials, so the server credential set at login must
                // already be on the user. Example: with Kick enabled on the server credential but
                // disabled on the room credential, isKickable stays false.
                if(user.srvrCredential.rightValid("Manage Room") && cred.rightValid("Manage Room"))
                {
                    isManage = true;
                }
                if(user.srvrCredential.rightValid("Kick") && cred.rightValid("Kick"))
                {
                    isKickable = true;
                }
                if(user.srvrCredential.rightValid("Ban") && cred.rightValid("Ban"))
                {
                    isBannable = true;
                }
            }

            // The user joins this object's users only after a credential matched; a failed lookup
            // returns false without adding.
            this.users.Add(id, user);
            return true;
        }
        return false;
        
    }
    
    /// <summary>
    /// Usernames with no credential in this room are skipped.
    /// </summary>
    public void applyOrder(List<KeyValuePair<string, int>> order)
    {
        foreach(var item in order)
        {
            Credential cred = findCredential(item.Key);
            if (cred != null)
            {
                cred.order = item.Value;
            }
        }
    }


    //This function checks to ensure a command is valid.
    //This function assumes that the user associated with
    //the command is registered with both the server object,
    //or the room they are making the request from.
    public bool validOp(string id, string right)
    {
        // Unknown session ids are refused before any right is checked.
        if (!this.users.ContainsKey(id))
            return false;

        User user = this.users[id];
        Credential roomCred = null;

        // On the server object only the server credential is checked. In a room, both the server
        // credential and the room credential must have the right enabled. Example: with Chat Text
        // enabled on the server credential but disabled on the room credential, the result is
        // false.
        if(this.rname == "") //This is a server operation
        {
            roomCred = user.srvrCredential;
            if (!roomCred.rightValid(right))
            {
                return false;
            }
            
        }
        else if (user.roomCreds.ContainsKey(this.rname))
        {

            roomCred = user.roomCreds[this.rname];
            if (roomCred == null)
            {
                return false;
            }

            if (!(user.srvrCredential.rightValid(right) && roomCred.rightValid(right)))
            {
                return false;
            }

        }
        else
        {
            return false;
        }
        return true;
    }
}

[Serializable()]
public class RoomManager : Room
{
    /// <summary>
    /// Appended to every input before hashing, so changing it makes every stored digest stop
    /// matching.
    /// </summary>
    private static string salt = "SALT_PLACEHOLDER";
    /// <summary>
    /// Hides Room's lock. login locks on this object, so it does not exclude Room.addRoomUser,
    /// which locks on the other one.
    /// </summary>
    private static readonly object userLocker = new object();
    /// <summary>
    /// Relative path, resolved against the process's current directory by roomFilePath and
    /// deserialize.
    /// </summary>
    public static string RoomFolder = "./RoomData/";
    public ushort port {get;set;}
    public bool autoConn {get;set;}
    [XmlIgnore()]
    public ObservableCollection<Right> defaultAdminRights = new ObservableCollection<Right>
    {new Right("Login"), new Right("Manage Room"), new Right("Create Room"), new Right("Chat Text"),
    new Right("Remove User"), new Right("Kick"), new Right("Ban"), new Right("Private Text"), new Right("Room Search")};
    /// <summary>
    /// Guest rights match the admin list, except that Manage Room, Kick and Ban are disabled.
    /// </summary>
    [XmlIgnore()]
    public ObservableCollection<Right> defaultGuestRights = new ObservableCollection<Right>
    {new Right("Login"), new Right("Manage Room", false), new Right("Create Room"), new Right("Chat Text"),
    new Right("Remove User"), new Right("Kick", false), new Right("Ban", false), new Right("Private Text"), new Right("Room Search")};

    [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
    public static string HashText(string text)
    {
        SHA256Managed sha = new SHA256Managed();

        // SHA-256 over the UTF-8 bytes of the text followed by the salt, returned as Base64, so
        // the 32-byte digest always encodes to 44 characters. Calling it twice, as
        // setRoomManageCred does, hashes the Base64 text of the first digest.
        byte[] bytes = Encoding.UTF8.GetBytes(text + salt);
        byte[] bHash = sha.ComputeHash(bytes);

        sha.Clear();

        return Convert.ToBase64String(bHash);
    }

    public RoomManager() : base("","", true, true)
    {}

    public RoomManager(string _rname, string _topic, bool isServer, bool isRoot) : base(_rname, _topic, true, isRoot)
    {}

    //this will take search strings and find rooms with both
    //topics with the search, and room names with the seach
    public RoomSearchResultsMessage searchRooms(string search, int min, int max, bool topic)
    {
        List<RoomSearchResult> result = new List<RoomSearchResult>();
        foreach(Room room in this.rooms)
        {
            // A null room or a null users set ends the loop, so rooms listed after it are not
            // examined.
            if (room == null)
            {
                break;
            }

            if (room.users == null)
            {
                break;
            }

            // Only rooms whose user count lies within min..max inclusive are considered. The name
            // always matches as a case-insensitive substring, and the topic only when topic is
            // true. Example: search "chat", min 1, max 5, topic false returns a room named
            // "MyChat" with 3 users but not one with 6.
            if (room.users.Count() >= min && room.users.Count() <= max)
            {
                if (room.rname.ToLower().Contains(search.ToLower()) || (topic && room.topic.ToLower().Contains(search.ToLower())))
                {
                    result.Add(new RoomSearchResult(room.rname, room.topic, room.users.Keys.Count()));
                }
            }

        }

        return new RoomSearchResultsMessage(result){result = true};
    }

    //login : Called to perform sign on operations for the main registration
    //        with the serviceHost and the user.
    public LoginResult login(string sessionId, string nickname, string username, string pwd, string host, IClient callback, bool isAnon)
    {
        lock(userLocker)
        {
            // Runs under RoomManager's lock. A session id already present fails, a nickname
            // already taken gives BadNick, and an unknown username gives InValid before any
            // password check.
            if (this.users.ContainsKey(sessionId))
            {
                return LoginResult.Failure;
            }

            User testUser = getUser(nickname);

            if (testUser != null)
            {
                return LoginResult.BadNick;
            }

            Credential testCred = null;
            if (isAnon)
            {
                testCred = this.findAnonymous();
            }
            else
            {
                // The lookup is by username only; validUser checks the password.
                testCred = this.findCredential(username);
            }

            if(testCred == null)
            {
                return LoginResult.InValid;
            }

            User user = new User(sessionId, nickname, testCred.username, pwd, host, callback);

            bool isManage = false;
            bool isKickable = false;
            bool isBannable = false;

            // On success validUser adds the user to this object's users and, when rname is empty,
            // sets srvrCredential. The three flags it returns are not used here.
            if (this.validUser(sessionId, user, testCred.username, pwd, out isManage, out isKickable, out isBannable, isAnon))
            {
                return LoginResult.Success;
            }
            else
            {
                return LoginResult.InValid;
            }
            
        }
    }

    //This remove function is for users leaving a room, but still connected to the service
    //or it is otherwise used to manually remove an individual from a room
    public void removeRoomUser(string _id, string _rname)
    {
        Room roomObj = this.getRoom(_rname, 1);
        if (roomObj == null)
        {return;}

        if (!roomObj.users.ContainsKey(_id))
        {return;}

        User user = roomObj.users[_id];
        // Notifies every current member, including the departing one, before the removal. A
        // callback that throws is ignored, so the rest are still notified.
        foreach(User roomUser in roomObj.users.Values)
        {
            try
            {
                roomUser.callback.removeRoomUser(_rname, user.nickname);
            }
            catch (Exception e)
            {}
        }

        roomObj.removeUser(_id);
    }

    public void deleteRoom(string _rname)
    {
        Room roomObj = this.getRoom(_rname, 1);
        if (roomObj == null)
        {
            return;
        }

        // The room is dropped from memory before its file is deleted. A file-system failure is
        // swallowed, which leaves the room removed in memory only.
        this.rooms.Remove(roomObj);
        try
        {
            string path = roomFilePath(_rname);
            if (path != null)
            {
                File.Delete(path);
            }
        }
        catch (Exception e)
        {}
    }

    private static string roomFilePath(string name)
    {
        string baseDir = Path.GetFullPath(string.IsNullOrEmpty(RoomFolder) ? "." : RoomFolder);
        // Ensures a trailing separator, so a sibling folder such as RoomData2 does not pass the
        // prefix test.
        string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
        // Builds <RoomFolder>/<name>.rdata as a full path and returns null if it resolves outside
        // the folder. Example: with RoomFolder "./RoomData/", "lobby" gives
        // "<cwd>/RoomData/lobby.rdata". "../lobby" resolves to "<cwd>/lobby.rdata", fails the
        // prefix check and yields null.
        string full = Path.GetFullPath(Path.Combine(baseDir, name + ".rdata"));
        if (!full.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        return full;
    }

    //This will disconnect and clear all users from the server service
    public void closeService()
    {
        foreach(User user in this.users.Values)
        {
            try
            {
               // Each client gets disconnectServer. A callback failure is ignored, so the rest are
               // still told.
               user.callback.disconnectServer();
            }
            catch (Exception e)
            {}
        }
    }

    public void serialize(Room room)
    {
        string path = roomFilePath(room.rname);
        if (path == null)
        {
            return;
        }
        XmlSerializer ser = new XmlSerializer(typeof(Room));
        // File.Create overwrites any existing file for this room, so the file holds the room's
        // current credentials, bans and order.
        using (FileStream myFileStream = File.Create(path))
        {
            ser.Serialize(myFileStream, room);
        }
    }

    public void deserialize()
    {
        // Reads every file in the folder, whatever its extension. The listing is outside the try,
        // so a missing folder throws from here, while an unreadable file is only skipped.
        string[] fileArray = Directory.GetFiles(@RoomFolder);
        foreach(String file in fileArray)
        {
            XmlSerializer ser = new XmlSerializer(typeof(Room));
            try
            {
                using (StreamReader myFileStream = new StreamReader(@file))
                {
                    Room deserializedRoom = (Room)ser.Deserialize(myFileStream);

                    if (deserializedRoom != null)
                    {
                        this.rooms.Add(deserializedRoom);
                    }
                }
            }
            catch (Exception e) //A missing, unreadable or malformed file is skipped
            { continue; }
        }
    }

    public UserRoomStatus joinRoom(String _id, User user, String _rname2, String _uname, String _passwd, bool isAnon)
    {
        var stat = new UserRoomStatus();
        Room roomObj = getRoom(_rname2,1);
        if (roomObj == null)
        {
            // A missing room is created on first join. The joiner gets an admin credential with
            // display "@" and order 0, an anonymous guest credential with order 1 is added, and
            // the room is then saved.
            roomObj = new Room(_rname2, "", false, false);
            roomObj.parent = this;
            roomObj.type = 1;
            
            // The creator's password is stored hashed once, matching the single HashText applied
            // to _passwd in the validUser call below.
            var cred = new Credential(_uname, HashText(_passwd), false, defaultAdminRights.ToList(), "@", 0);
            
            // ToList copies the default lists, but the Right objects are shared with RoomManager's
            // defaults and with other rooms.
            var anon = new Credential("anonymous", "", true, defaultGuestRights.ToList(), "", 1);
            
            roomObj.addCred(cred);
            roomObj.addCred(anon);
            
            this.rooms.Add(roomObj);
            serialize(roomObj);

            stat.isManageable = true;
            stat.isKickable = true;
            stat.isBannable = true;
        }
        else
        {
            roomObj = getRoom(_rname2,1);
        }

        // A session already in the room is refused without revalidation.
        if (roomObj.users.ContainsKey(_id))
        {
            stat.isManageable = false;
            stat.result = false;
            return stat;
        }

        bool isManage = false;
        bool isKickable = false;
        bool isBannable = false;
        bool isValid = roomObj.validUser(_id, user, _uname, HashText(_passwd), out isManage, out isKickable, out isBannable, isAnon);

        stat.isManageable = isManage;
        stat.isKickable = isKickable;
        stat.isBannable = isBannable;
        if (!isValid)
        {
            stat.isManageable = false;
            stat.result = false;
            return stat;
        }

        // Builds the member list after validUser has added the joiner, so the joiner appears in it
        // too. Members without a credential for this room are left out.
        foreach (User ROuser in roomObj.users.Values)
        {
            if (ROuser.roomCreds.ContainsKey(_rname2))
            {
                Credential roomCred = (Credential)ROuser.roomCreds[_rname2];
                var status = new UserStatus(ROuser, roomCred.username, roomCred.displayChar, roomCred.order);
                stat.Add(status);
            }
        }
        stat.result = true;
        return stat;
    }

    public List<KeyValuePair<string, int>> getOrder(Room room)
    {
        return room.getOrder();
    }

    public List<String> searchRooms(String search)
    {
        List<String> roomMatches = new List<String>();
        return roomMatches.FindAll(r => r.Contains(search.ToLower()));
    }


    public void removeUser(User user)
    {
        // For each room the user joined, all its members are notified and the user is removed
        // there. Finally the user leaves the server object's users.
        foreach (var roomAssoc in user.roomCreds.Keys)
        {
            Room roomObj = this.getRoom(roomAssoc, 1);
            if (roomObj != null)
            {
                foreach(User ROuser in roomObj.users.Values)
                {
                    try
                    {
                        ROuser.callback.removeRoomUser(roomObj.rname, user.nickname);
                    }
                    catch (Exception e)
                    {}
                }
                roomObj.removeUser(user.sessionId);
            }
        }
        this.removeUser(user.sessionId);
    }
}
}
