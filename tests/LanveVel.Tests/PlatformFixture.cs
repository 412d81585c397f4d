using System;
using LanveVel.Platform;

namespace LanveVel.Tests
{
    /// <summary>The platform stand-in on a free loopback port, with one user and one script.</summary>
    public class PlatformFixture : IDisposable
    {
        public const string User = "user@example.com", Password = "secret";
        public readonly PlatformServer Server = new PlatformServer();

        public PlatformFixture()
        {
            Server.AddUser(User, Password);
            Server.AddScript("HELLO", "new ScriptResponse { Message = \"hello \" + Entity }");
            Server.Start();
        }

        public string Address => Server.Address;

        public void Dispose() => Server.Dispose();
    }
}
