/*
 * Each test builds its clients through connect, which registers them so that Dispose aborts every
 * proxy before the host closes. createRoom gives the usual starting state: server admin alice owns
 * a room that guests have joined. Callback checks wait through ChatUser.waitFor. Checks of server
 * state read LPService.rm directly, sometimes after a searchRooms round trip on the same session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Xunit;

namespace LilypadChat.Tests
{
    /// <summary>
    /// Drives LPService through the client's proxy. Each test starts from the shipped server
    /// settings; LPService.rm is static, so these tests run one at a time. Each test hosts the
    /// service as the server's start does, on a loopback port of its own: mono's listener keeps
    /// the channels of aborted clients, and now and then loses the next client that connects.
    /// </summary>
    [Collection("service")]
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// It is static and only ever incremented, so each test instance in the run gets its own
        /// port: 18000, 18001, and so on.
        /// </summary>
        private static ushort nextPort = 18000;
        /// <summary>
        /// Taken from nextPort when xUnit creates the instance, which it does once per test.
        /// </summary>
        private readonly ushort port = nextPort++;
        private readonly ServiceHost serviceHost;
        private readonly List<ChatUser> users = new List<ChatUser>();

        public ServiceTests()
        {
            // Only the settings are loaded; deserialize is not called, so rooms that earlier tests
            // saved to the shared folder do not come back into rm.
            LPService.rm = Program.loadSettings(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Program.settingsFileName));
            serviceHost = Program.openHost(port);
        }

        public void Dispose()
        {
            foreach (ChatUser user in users)
                user.Dispose();
            serviceHost.Close();
        }

        private ChatUser connect(string nickname, string uname, string passwd, bool isAnon, string host = "localhost")
        {
            ChatUser user = new ChatUser(host, port, nickname, uname, passwd, isAnon);
            users.Add(user);
            return user;
        }

        private ChatUser admin(string nickname)
        {
            // Logs in with the admin/admin server credential from the shipped settings.
            return connect(nickname, "admin", "admin", false);
        }

        private ChatUser guest(string nickname)
        {
            return connect(nickname, "", "", true, "127.0.0.1");
        }

        private Room room(string rname)
        {
            // Reads the room straight from the server's RoomManager instead of through the proxy.
            return LPService.rm.getRoom(rname, 1);
        }

        /// <summary>
        /// alice (server admin) creates the room with the credential owner/secret; each guest
        /// joins it anonymously.
        /// </summary>
        private ChatUser createRoom(string rname, params ChatUser[] guests)
        {
            ChatUser alice = admin("alice");
            alice.proxy.joinRoom(true, rname, "owner", "secret", false);
            // Each join waits for its addRoomCtrl before the next one starts, so members enter in
            // a fixed order and their positions in later callbacks are predictable.
            alice.waitFor("addRoomCtrl " + rname);
            foreach (ChatUser g in guests)
            {
                g.proxy.joinRoom(false, rname, "", "", true);
                g.waitFor("addRoomCtrl " + rname);
            }
            return alice;
        }

        [Fact]
        public void LoginAnswersByCredentialNicknameAndAddress()
        {
            ChatUser alice = admin("alice");
            Assert.Equal(LoginResult.Success, alice.login);
            Assert.Equal(LoginResult.Success, guest("bob").login);
            Assert.Equal(LoginResult.InValid, connect("carol", "admin", "wrong", false).login);
            // A nickname that is already in use gives BadNick even for an anonymous login.
            Assert.Equal(LoginResult.BadNick, connect("alice", "", "", true).login);

            LPService.rm.bans.Add(new Ban("127.0.0.1", ""));
            Assert.Equal(LoginResult.Banned, connect("dave", "", "", true, "127.0.0.1").login);

            // alice's session still answers after the refused logins.
            alice.proxy.noOp("");
            Assert.True(alice.proxy.searchRooms("", 0, 10, false).result);
        }

        [Fact]
        public void CreatorGetsAdminRightsAndMembersAreListed()
        {
            ChatUser bob = guest("bob");
            ChatUser alice = createRoom("lobby");
            // The creator's addRoomCtrl flags for manage, kick and ban are all True; a plain guest
            // gets all False.
            Assert.Equal("addRoomCtrl lobby True True True", alice.waitFor("addRoomCtrl"));

            bob.proxy.joinRoom(false, "lobby", "", "", true);
            Assert.Equal("addRoomCtrl lobby False False False", bob.waitFor("addRoomCtrl"));
            // Existing members are sent to the joiner with isNew False, and the last field follows
            // join order, alice 0 and bob 1. "@" is the owner credential's display character,
            // while anonymous has none.
            bob.waitFor("postChatUserMsg lobby alice owner False '@' 0");
            bob.waitFor("postChatUserMsg lobby bob anonymous False '' 1");
            // alice, already inside, gets bob with isNew True.
            alice.waitFor("postChatUserMsg lobby bob anonymous True '' 1");
        }

        [Fact]
        public void RoomChatReachesEveryMemberWithTheDisplayCharacter()
        {
            ChatUser bob = guest("bob");
            ChatUser alice = createRoom("lobby", bob);

            // One at a time: mono's service can lose one of the first two calls of an operation
            // that arrive together.
            alice.proxy.sendChatMsg("lobby", "alice", "hello", "Arial", 12, "Black", "White");
            foreach (ChatUser member in new[] { alice, bob })
                member.waitFor("postChatMsg lobby @alice: hello Arial 12 Black White");

            // The message carries the sender's own nickname, not the one the call names.
            bob.proxy.sendChatMsg("lobby", "alice", "hi", "Arial", 14, "Red", "#FF00FF00");
            foreach (ChatUser member in new[] { alice, bob })
                member.waitFor("postChatMsg lobby bob: hi Arial 14 Red #FF00FF00");
        }

        [Fact]
        public void DirectMessageReachesBothEndsOrSaysTheUserIsAbsent()
        {
            ChatUser alice = admin("alice");
            ChatUser bob = guest("bob");

            bob.proxy.sendDirectMsg("alice", "bob", "psst", "Arial", 12, "Black", "White");
            // The first field names the other end from each receiver's side: alice's copy names
            // bob and bob's copy names alice. The second field names the sender.
            alice.waitFor("postDirectMsg bob bob: psst");
            bob.waitFor("postDirectMsg alice bob: psst");

            bob.proxy.sendDirectMsg("nobody", "bob", "psst", "Arial", 12, "Black", "White");
            // When the recipient is absent, only the sender gets a reply, sent from System.
            bob.waitFor("postDirectMsg nobody System: The Remote User is not connected");
        }

        [Fact]
        public void SearchRoomsMatchesNameTopicAndUserCount()
        {
            ChatUser alice = createRoom("lobby");
            alice.proxy.joinRoom(true, "garden", "owner", "secret", false);
            alice.waitFor("addRoomCtrl garden");
            // The topic is set directly on the server's room for the searches below.
            room("garden").topic = "Lily Pads";

            // The match ignores case, so "LOB" finds lobby.
            Assert.Equal(new[] { "lobby" }, alice.proxy.searchRooms("LOB", 0, 10, false).rooms.Select(r => r.room_name));
            // The last argument widens the search to topics: "pads" matches garden's topic "Lily
            // Pads" only when it is true.
            Assert.Equal(new[] { "garden" }, alice.proxy.searchRooms("pads", 0, 10, true).rooms.Select(r => r.room_name));
            Assert.Empty(alice.proxy.searchRooms("pads", 0, 10, false).rooms);
            // The second argument filters by user count: a count of 2 excludes lobby, which holds
            // only alice.
            Assert.Empty(alice.proxy.searchRooms("lobby", 2, 10, false).rooms);
        }

        [Fact]
        public void OnlyTheManageRoomRightGetsTheRoomsCredentialsAndBans()
        {
            ChatUser bob = guest("bob");
            ChatUser alice = createRoom("lobby", bob);

            ManageRoomMessage msg = alice.proxy.getManageRoom("lobby");
            Assert.True(msg.result);
            Assert.Equal(new[] { "owner", "anonymous" }, msg.credentials.Select(c => c.username));
            Assert.Empty(msg.bans);

            // bob holds only guest rights, so his request fails instead of returning the lists.
            Assert.False(bob.proxy.getManageRoom("lobby").result);
        }

        [Fact]
        public void RoomCredentialsAreCreatedUpdatedAndRemoved()
        {
            ChatUser bob = guest("bob");
            ChatUser alice = createRoom("lobby", bob);
            string roomFile = Path.Combine(RoomManager.RoomFolder, "lobby.rdata");
            List<Right> rights = LPService.rm.defaultGuestRights.ToList();

            alice.proxy.setManageRoomCred(UpdateOp.Create, "lobby", new Credential("friend", "pw", false, rights, "+", 2));
            // Create sends bob, a member, updateRoomCred with an empty previous name, and the new
            // credential is in lobby.rdata at once.
            bob.waitFor("updateRoomCred lobby  friend");
            Assert.Contains("friend", alice.proxy.getManageRoom("lobby").credentials.Select(c => c.username));
            Assert.Contains("<username>friend</username>", File.ReadAllText(roomFile));

            // Update finds the credential by prevName and renames it; members get both names,
            // friend then buddy.
            Credential update = new Credential("buddy", "pw", false, rights, "%", 2) { prevName = "friend" };
            alice.proxy.setManageRoomCred(UpdateOp.Update, "lobby", update);
            bob.waitFor("updateRoomCred lobby friend buddy");
            Credential buddy = alice.proxy.getManageRoom("lobby").credentials.Single(c => c.username == "buddy");
            Assert.Equal("%", buddy.displayChar);

            alice.proxy.setManageRoomCred(UpdateOp.Remove, "lobby", update);
            // After Remove only the two starting credentials are listed, and the saved file no
            // longer mentions buddy.
            Assert.Equal(new[] { "owner", "anonymous" }, alice.proxy.getManageRoom("lobby").credentials.Select(c => c.username));
            Assert.DoesNotContain("buddy", File.ReadAllText(roomFile));
        }

        [Fact]
        public void RoomOrderIsAppliedToCredentialsAndSentToMembers()
        {
            ChatUser bob = guest("bob");
            ChatUser alice = createRoom("lobby", bob);

            alice.proxy.setRoomOrder("lobby", new[] { new KeyValuePair<string, int>("owner", 1), new KeyValuePair<string, int>("anonymous", 0) });
            // Members receive the pairs in the order sent, each credential's order field takes its
            // number, and getRoomOrder returns owner before anonymous as well.
            bob.waitFor("setRoomCredOrder lobby owner=1,anonymous=0");
            Assert.Equal(1, room("lobby").findCredential("owner").order);
            Assert.Equal(0, room("lobby").findCredential("anonymous").order);
            Assert.Equal(new[] { "owner=1", "anonymous=0" }, alice.proxy.getRoomOrder("lobby").order.Select(o => o.Key + "=" + o.Value));
        }

        private bool joinsAs(string nickname, string uname, string passwd)
        {
            ChatUser user = guest(nickname);
            // With create and isAnon both false, the guest tries the named room credential.
            user.proxy.joinRoom(false, "lobby", uname, passwd, false);
            // The searchRooms round trip on the same session comes before the room is read; its
            // answer is ignored.
            user.proxy.searchRooms("", 0, 10, false);
            // True when the room lists the nickname afterwards.
            return room("lobby").getUser(nickname) != null;
        }

        [Fact]
        public void CredentialsSetFromTheAdminViewLetTheirUsersJoin()
        {
            ChatUser alice = createRoom("lobby");
            alice.proxy.setManageRoomCred(UpdateOp.Create, "lobby", new Credential("friend", "pw", false, LPService.rm.defaultGuestRights.ToList(), "+", 2));
            Assert.True(joinsAs("dave", "friend", "pw"));

            Credential kept = alice.proxy.getManageRoom("lobby").credentials.Single(c => c.username == "friend");
            // Update looks the credential up by prevName, so the fetched copy is given its own
            // name before it is sent back.
            kept.prevName = kept.username;
            kept.displayChar = "%";
            // Sending back the credential as getManageRoom returned it, with only the display
            // character changed, keeps its password working: erin still joins with pw.
            alice.proxy.setManageRoomCred(UpdateOp.Update, "lobby", kept);
            Assert.True(joinsAs("erin", "friend", "pw"));

            // After a password change only the new password lets a user join: frank with "new"
            // succeeds and gina with "pw" fails.
            kept.password = "new";
            alice.proxy.setManageRoomCred(UpdateOp.Update, "lobby", kept);
            Assert.True(joinsAs("frank", "friend", "new"));
            Assert.False(joinsAs("gina", "friend", "pw"));
        }

        [Fact]
        public void BannedAddressCannotJoinTheRoom()
        {
            ChatUser bob = guest("bob");
            ChatUser alice = createRoom("lobby");

            // A ban set through the admin view applies to bob, whose client dials 127.0.0.1.
            alice.proxy.setManageRoomBans("lobby", new[] { new Ban("127.0.0.1", "spam") });
            Assert.Equal("127.0.0.1", alice.proxy.getManageRoom("lobby").bans.Single().address);

            bob.proxy.joinRoom(false, "lobby", "", "", true);
            bob.proxy.searchRooms("", 0, 10, false);
            Assert.Null(room("lobby").getUser("bob"));
            // The refused join leaves bob out of the room and sends him no addRoomCtrl.
            Assert.Null(bob.received("addRoomCtrl"));
        }

        [Fact]
        public void KickAndBanNotifyMembersAndRemoveTheMember()
        {
            ChatUser bob = guest("bob");
            ChatUser carol = guest("carol");
            ChatUser alice = createRoom("lobby", bob, carol);

            alice.proxy.kickBanRoomUser("lobby", "bob", false);
            // A kick notifies every member, including the one kicked.
            foreach (ChatUser member in new[] { alice, bob, carol })
                member.waitFor("kickUserNotify lobby bob");

            alice.proxy.kickBanRoomUser("lobby", "carol", true);
            // bob is already gone by the time of the ban, so only alice and carol are expected to
            // be notified.
            foreach (ChatUser member in new[] { alice, carol })
                member.waitFor("banUserNotify lobby carol");

            ManageRoomMessage msg = alice.proxy.getManageRoom("lobby");
            Assert.Equal("127.0.0.1", msg.bans.Single().address);
            Assert.Contains("<address>127.0.0.1</address>", File.ReadAllText(Path.Combine(RoomManager.RoomFolder, "lobby.rdata")));
            // Both the kicked member and the banned member are gone, leaving alice.
            Assert.Equal(new[] { "alice" }, room("lobby").users.Values.Select(u => u.nickname));
        }

        [Fact]
        public void LeavingTheRoomNotifiesMembers()
        {
            ChatUser bob = guest("bob");
            ChatUser alice = createRoom("lobby", bob);

            bob.proxy.leaveRoom("lobby");
            // Leaving sends removeRoomUser to the remaining members and drops bob from the room's
            // users.
            alice.waitFor("removeRoomUser lobby bob");
            Assert.Equal(new[] { "alice" }, room("lobby").users.Values.Select(u => u.nickname));
        }

        /// <summary>
        /// This exists only to call LPService's Logout from the test. A new instance works because
        /// the state Logout changes lives in the static LPService.rm.
        /// </summary>
        private class DroppedConnection : LPService
        {
            public void drop(string sessionId)
            {
                Logout(sessionId);
            }
        }

        [Fact]
        public void LogoutRemovesTheUserFromTheServerAndItsRooms()
        {
            ChatUser bob = guest("bob");
            ChatUser alice = createRoom("lobby", bob);

            // bob's session id is read from the server's user record and dropped as a lost
            // connection would be.
            new DroppedConnection().drop(LPService.rm.getUser("bob").sessionId);
            alice.waitFor("removeRoomUser lobby bob");
            Assert.Null(LPService.rm.getUser("bob"));
            Assert.Equal(new[] { "alice" }, room("lobby").users.Values.Select(u => u.nickname));
        }

        [Fact]
        public void RemovingAUserTakesItOffTheServerAndItsRooms()
        {
            ChatUser bob = guest("bob");
            ChatUser alice = createRoom("lobby", bob);

            // Calling removeUser on the manager has the same visible effect as Logout through the
            // service.
            LPService.rm.removeUser(LPService.rm.getUser("bob"));
            alice.waitFor("removeRoomUser lobby bob");
            Assert.Null(LPService.rm.getUser("bob"));
            Assert.Equal(new[] { "alice" }, room("lobby").users.Values.Select(u => u.nickname));
        }

        [Fact]
        public void CloseServiceDisconnectsEveryUser()
        {
            ChatUser alice = admin("alice");
            ChatUser bob = guest("bob");

            // closeService, which the server calls at shutdown, sends disconnectServer to each
            // connected client.
            LPService.rm.closeService();
            alice.waitFor("disconnectServer");
            bob.waitFor("disconnectServer");
        }
    }
}
