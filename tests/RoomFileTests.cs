/*
 * Round-trips a room through the room folder. A typed room with a credential and a ban is saved,
 * and a fresh RoomManager loads the folder despite a file that is not a room. Deleting the room
 * then drops it from the manager and removes its .rdata file.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace LilypadChat.Tests
{
    [Collection("service")]
    public class RoomFileTests
    {
        [Fact]
        public void SavedRoomComesBackPastAMalformedFileAndDeleteRoomRemovesItsFile()
        {
            RoomManager rm = new RoomManager("", "", false, true);
            Room archive = new Room("archive", "old talk", false, false) { type = 1 };
            archive.addCred(new Credential("owner", "hash", false, rm.defaultAdminRights.ToList(), "@", 0));
            archive.bans.Add(new Ban("127.0.0.2", "spam"));
            rm.serialize(archive);

            string broken = Path.Combine(RoomManager.RoomFolder, "broken.rdata");
            File.WriteAllText(broken, "not a room");
            RoomManager loaded = new RoomManager("", "", false, true);
            loaded.deserialize();
            // The malformed file is removed right after loading, so later loads in the shared
            // folder do not meet it.
            File.Delete(broken);
            Room back = loaded.getRoom("archive", 1);
            Assert.Equal("old talk", back.topic);
            Credential owner = back.findCredential("owner", "hash");
            Assert.True(owner.rightValid("Manage Room"));
            Assert.Equal("@", owner.displayChar);
            Assert.Equal("127.0.0.2", back.bans.Single().address);

            loaded.deleteRoom("archive");
            Assert.Null(loaded.getRoom("archive", 1));
            Assert.False(File.Exists(Path.Combine(RoomManager.RoomFolder, "archive.rdata")));
        }
    }
}
