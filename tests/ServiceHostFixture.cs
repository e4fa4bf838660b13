using System;
using System.IO;
using System.ServiceModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LilypadChat.Tests
{
    /// <summary>
    /// Hosts LPService as the server's start does, on a loopback port of the tests' own, with the
    /// rooms saved to a temporary folder.
    /// </summary>
    public class ServiceHostFixture : IDisposable
    {
        public const ushort port = 18000;
        public ServiceHost host;

        public ServiceHostFixture()
        {
            RoomManager.RoomFolder = Path.Combine(Path.GetTempPath(), "lilypad-tests-" + Guid.NewGuid()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(RoomManager.RoomFolder);
            host = Program.openHost(port);
        }

        public void Dispose()
        {
            host.Abort();
            Directory.Delete(RoomManager.RoomFolder, true);
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceHostFixture>
    {
    }
}
