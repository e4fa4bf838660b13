using System.Linq;
using Xunit;

namespace LilypadChat.Tests
{
    public class LoginTests
    {
        private static RoomManager serverWithCredentials()
        {
            RoomManager rm = new RoomManager("", "", false, true);
            rm.addCred(new Credential("admin", RoomManager.HashText("admin"), false, rm.defaultAdminRights.ToList(), "@", 0));
            rm.addCred(new Credential("anonymous", "", true, rm.defaultGuestRights.ToList(), "", 1));
            return rm;
        }

        [Fact]
        public void LoginAnswersByCredentialAndNickname()
        {
            RoomManager rm = serverWithCredentials();

            Assert.Equal(LoginResult.Success, rm.login("s1", "alice", "admin", RoomManager.HashText("admin"), "127.0.0.1", null, false));
            Assert.Equal(LoginResult.Success, rm.login("s2", "bob", "", RoomManager.HashText(""), "127.0.0.1", null, true));
            Assert.Equal(LoginResult.InValid, rm.login("s3", "carol", "admin", RoomManager.HashText("wrong"), "127.0.0.1", null, false));
            Assert.Equal(LoginResult.BadNick, rm.login("s4", "alice", "admin", RoomManager.HashText("admin"), "127.0.0.1", null, false));
        }
    }
}
