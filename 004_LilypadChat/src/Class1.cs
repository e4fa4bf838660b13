/*
 * Keeps the in-memory state of the chat server: logged-in users, rooms with their members,
 * credentials and bans, and the checks that decide who may enter a room and what a member may do.
 * RoomManager is itself a Room. Its users map holds every logged-in session by session id, while
 * each child room in its rooms map, keyed by lower-cased name, holds only its members. A member's
 * access rests on a Credential that is stored both in the room's creds list and in the User's
 * roomCreds under the room's lower-cased name, and removeUser and validOp depend on that pairing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LilypadChat
{
    public class Class1
    {
    }

    public class User
    {
        public string sessionId;
        public string nickname;
        public string uname;
        public string pwd;
        /// <summary>
        /// Remote address recorded at login; bans are matched against this exact string.
        /// </summary>
        public string host;
        public IClient callback;
        public Dictionary<string, Credential> roomCreds; // System.String = Room Name || Credential = Credentials for the rm
        public User(string _sessionId, string _nickname, string _uname, string _pwd, string _host, IClient _callback) {
            sessionId = _sessionId;
            nickname = _nickname;
            uname = _uname;
            pwd = _pwd;
            host = _host;
            callback = _callback;
            roomCreds = new Dictionary<string, Credential>();
        }

    }
    [Serializable]
    public class Room : Service
    {
        public System.Collections.Concurrent.ObservableConcurrentDictionary<string, User> users;
        public System.Collections.ObjectModel.ObservableCollection<Credential> creds;
        public System.Collections.ObjectModel.ObservableCollection<Ban> bans;
        public System.Collections.Concurrent.ObservableConcurrentDictionary<string, Room> rooms;
        /// <summary>
        /// Static, so one lock is shared by every Room instance; only addRoomUser takes it, and
        /// validUser adds members without it.
        /// </summary>
        private static readonly object userLocker = new object();
        public Room() : base("", false, false)
        {
            users = new System.Collections.Concurrent.ObservableConcurrentDictionary<string, User>();
            creds = new System.Collections.ObjectModel.ObservableCollection<Credential>();
            bans = new System.Collections.ObjectModel.ObservableCollection<Ban>();
            rooms = new System.Collections.Concurrent.ObservableConcurrentDictionary<string, Room>();
        }
        public Room(string _rname, bool isServer, bool isRoot) : base(_rname, isServer, isRoot)
        {
            rname = _rname;
            users = new System.Collections.Concurrent.ObservableConcurrentDictionary<string, User>();
            creds = new System.Collections.ObjectModel.ObservableCollection<Credential>();
            bans = new System.Collections.ObjectModel.ObservableCollection<Ban>();
            rooms = new System.Collections.Concurrent.ObservableConcurrentDictionary<string, Room>();
        }
        public ManageRoomMessage getRoomManageMsg()
        {
            return new ManageRoomMessage(rname, creds.ToList(), bans.ToList(), true);
        }
        /// <summary>
        /// Clears and refills the existing collections instead of assigning new ones, so the same
        /// ObservableCollection instances stay in place; a null bans or credentials list throws
        /// only after both have been cleared.
        /// </summary>
        public void setRoomManageMsg(ManageRoomMessage msg) {
            bans.Clear();
            creds.Clear();
            foreach (var ban in msg.bans)
            {
                bans.Add(ban);
            }
            foreach (var c in msg.credentials)
            {
                creds.Add(c);
            }
        }
        /// <summary>
        /// Adds the user under the session id unless that id is already a member, in which case it
        /// returns false; the cred argument is not stored.
        /// </summary>
        public Boolean addRoomUser(String sessionId, User user, Credential cred)
        {
                lock (userLocker)
                {
                    if (users.ContainsKey(sessionId))
                    {
                        return false;
                    }
                    users[sessionId] = user;
                }
            
            
            
            return true;
        }
        /// <summary>
        /// Drops this room's entry from the user's roomCreds before removing the member, so validOp
        /// finds neither afterward; an unknown id is ignored.
        /// </summary>
        public void removeUser(String _id) {
            if (!users.ContainsKey(_id)) {
                return;
            }
            users[_id].roomCreds.Remove(rname.ToLower());
            users.Remove(_id);
            
        }
        public Boolean userIsBanned(string ipaddress)
        {
            var query = from b in bans where b.address.Equals(ipaddress) select b;
            if ((query != null) && (query.Count() >= 1)) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Compares nicknames case-insensitively and returns the first match, or null when no
        /// member has that nickname.
        /// </summary>
        public User getUser(String nickname) {
            return (from u in users where (u.Value.nickname.ToLower() == nickname.ToLower()) select u.Value).Distinct().FirstOrDefault();
        }
        /// <summary>
        /// Returns the first credential marked anonymous, or null if there is none; joinRoom gives
        /// each new room one such credential.
        /// </summary>
        public Credential findAnonymous() {
            var query = from c in creds where c.isAnonymous select c;
            query = query.Distinct();
            if ((query!= null) && (query.Count() > 0))
            {
                return query.ElementAt(0);
            }
            return null;
        }
        public Credential findCredential(String username, String password) {
            return (from c in creds where ((c.username == username) && (c.password == password) ) select c).Distinct().FirstOrDefault();
        }
        /// <summary>
        /// Refuses a banned host first. Otherwise a matching username and password gives that
        /// credential, and failing that the room's anonymous credential is used if one exists. So a
        /// wrong password in a newly created room still gets in with anonymous rights. On success
        /// the credential goes into roomCreds under the lower-cased room name and the user is added
        /// to users.
        /// </summary>
        public Boolean validUser(String id, User user, String username, String password)
        {
            if (userIsBanned(user.host))
                return false;
            Credential c = findCredential(username, password);
            if (c != null)
            {
                // Dictionary.Add throws if the user already holds a credential under this room
                // name.
                user.roomCreds.Add(rname.ToLower(), c);
                users.Add(id, user);
                return true;
            }
            c = findAnonymous();
            if (c != null)
            {
                user.roomCreds.Add(rname.ToLower(), c);
                users.Add(id, user);
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Grants an operation only when the room exists, the session is a member, and its
        /// credential for this room has the named right enabled. A missing right makes findRight
        /// return null, and null does not equal true, so it is refused like a disabled one. The
        /// roomCreds indexer throws, rather than returning null, if the member has no entry for
        /// this room.
        /// </summary>
        public static Boolean validOp(String id, Room room, String right) {
            if ((room == null ) || (!room.users.ContainsKey(id))) { return false; }
            Credential c = room.users[id].roomCreds[(room.rname.ToLower())];
            if (c == null) {
                return false;
            }
            if (c.findRight(right)?.enabled != true)
            {
                return false;
            }
            return true;
        }

    
    }
    [Serializable]
    public class RoomManager : Room
    {
        public ushort port { get; set; }
        private static readonly object userLocker = new object();
        /// <summary>
        /// Rights given to a room's creator; all start enabled, and anonymousRights derives the
        /// guest set from them.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Right> Default_Rights;
        public RoomManager() : base("",true, true)
        {
            Default_Rights = new System.Collections.ObjectModel.ObservableCollection<Right>{
                new Right("Manage Room"),
                new Right("Create Room"),
                new Right("Join Room"),
                new Right("Chat Text"),
                new Right("Remove User"),
                new Right("Kick"),
                new Right("Ban"),
                new Right("Private Text"),
                new Right("Room Search")
            };
        }
        /// <summary>
        /// Passes true for isServer to the base, whatever value the argument has.
        /// </summary>
        public RoomManager(string _rname, bool isServer, bool isRoot) : base(_rname, true, isRoot) {

            Default_Rights = new System.Collections.ObjectModel.ObservableCollection<Right> {
                new Right("Manage Room"),
                new Right("Create Room"),
                new Right("Join Room"),
                new Right("Chat Text"),
                new Right("Remove User"),
                new Right("Kick"),
                new Right("Ban"),
                new Right("Private Text"),
                new Right("Room Search")
            };
        }
        /// <summary>
        /// Registers a session in the manager's own users map and returns false if that session is
        /// already logged in; room membership is handled separately by joinRoom.
        /// </summary>
        public Boolean login(string sessionId, string nickname, string username, String pwd, string host, IClient callback)
        {
            lock (userLocker)
            {
                if (users.ContainsKey(sessionId))
                {
                    return false;
                }
                users.Add(sessionId, new User(sessionId, nickname, username, pwd, host, callback));
            }
            return true;
        }
        
        /// <summary>
        /// Creates the room on first use under its lower-cased name and keeps the caller's spelling
        /// as its rname. A new room gets two credentials: the caller's username and password with
        /// every default right, and an anonymous one with the restricted set. Admission then goes
        /// through validUser, so the creator passes by matching the credential just made.
        /// </summary>
        public UserRoomStatus joinRoom(string _id, User user, string _rname2, string _uname, string _passwd, Boolean isAnon)
        {
            UserRoomStatus urs = new UserRoomStatus();
            Room r = null;
            string _rname = _rname2.ToLower();
            if (!rooms.ContainsKey(_rname)) {
                r = new Room(_rname2, false, false);
                r.parent = this;
                rooms.Add(_rname, r);
                // ToList makes a new list that holds the same Right objects as Default_Rights,
                // whereas anonymousRights builds new ones.
                Credential c = new Credential(_uname, _passwd, false, Default_Rights.ToList());
                Credential c2 = new Credential("anonymous", "", true, anonymousRights());
                r.creds = new System.Collections.ObjectModel.ObservableCollection<Credential> {c, c2 };

            }
            else {
                r = rooms[_rname];
            }
            if (!r.validUser(_id, user, _uname, _passwd)) {
                urs.result = false;
                return urs;
            }
            // validUser has already added the caller, so this list includes the joining user, who
            // is marked isNew by nickname equality.
            foreach (User u in r.users.Values) {
                UserStatus tmp = new UserStatus();
                tmp.nickname = u.nickname;
                tmp.user = u;
                if (user.nickname == u.nickname)
                {
                    tmp.isNew = true;
                }
                else
                {
                    tmp.isNew = false;
                }
                urs.Add(tmp);
            }
            Console.WriteLine("SHhh4");
            urs.result = true;
            return urs;
        }
        private List<Right> anonymousRights()
        {
            // Copies each default right but disables Manage Room, Remove User, Kick and Ban; for
            // example Chat Text stays enabled, while Kick comes out with enabled false.
            return Default_Rights.Select(d => new Right(d.name, d.enabled
                && d.name != "Manage Room" && d.name != "Remove User"
                && d.name != "Kick" && d.name != "Ban")).ToList();
        }
        public Room getRoom(String rname) {
            if (!rooms.ContainsKey(rname.ToLower())) { 
                return null; }
            return rooms[rname.ToLower()];
        }
        /// <summary>
        /// Matches case-insensitively against the stored keys, which are lower-cased, so the names
        /// returned are lower-case; for example a search for Lob finds lobby, and an empty search
        /// returns every room.
        /// </summary>
        public List<String> searchRooms(String search)
        {
            List<string> fromRoomsToMatchString = new List<string>(rooms.Keys);
            return fromRoomsToMatchString.FindAll((r) => r.ToLower().Contains(search.ToLower()));
        }
    }
}
