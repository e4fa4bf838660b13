/*
 * Gives the whole "service" test collection one fresh temporary room folder. The folder is set
 * before any test in the collection runs and is deleted with its contents after all of them
 * finish. Tests in the assembly run one at a time.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LilypadChat.Tests
{
    /// <summary>
    /// Saves the tests' rooms to a temporary folder.
    /// </summary>
    public class RoomFolderFixture : IDisposable
    {
        public RoomFolderFixture()
        {
            RoomManager.RoomFolder = Path.Combine(Path.GetTempPath(), "lilypad-tests-" + Guid.NewGuid()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(RoomManager.RoomFolder);
        }

        public void Dispose()
        {
            Directory.Delete(RoomManager.RoomFolder, true);
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<RoomFolderFixture>
    {
    }
}
