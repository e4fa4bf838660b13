/*
 * Connects one test client to the chat service over unsecured net.tcp and logs in at construction,
 * keeping the login result. It implements the service's callback contract by turning each callback
 * into a text line in a list. Tests poll that list with waitFor or check it once with received.
 * Callbacks arrive on other threads, so every read and write of the list takes its lock. Dispose
 * aborts the proxy instead of closing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using LilypadChat.ServiceReference1;
using Xunit;

namespace LilypadChat.Tests
{
    /// <summary>
    /// One client session through the client's own proxy; every callback is recorded as a line.
    /// </summary>
    public class ChatUser : IServiceCallback, IDisposable
    {
        public ServiceClient proxy;
        public LoginResult login;
        private readonly List<string> calls = new List<string>();

        public ChatUser(string host, ushort port, string nickname, string uname, string passwd, bool isAnon)
        {
            NetTcpBinding binding = new NetTcpBinding();
            binding.Security.Mode = SecurityMode.None;
            EndpointAddress address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/LPService1/chat", host, port));
            // The InstanceContext wraps this object, so the service's callbacks land on the
            // methods below.
            proxy = new ServiceClient(new InstanceContext(this), binding, address);
            // Login runs inside the constructor, so a refused login still yields a ChatUser whose
            // login field holds the result.
            login = proxy.loginSrvr(nickname, uname, passwd, isAnon);
        }

        /// <summary>
        /// Waits up to ten seconds for a recorded callback that starts with call.
        /// </summary>
        public string waitFor(string call)
        {
            // 100 polls 100 ms apart make the ten seconds; a match ends the wait at once.
            for (int i = 0; i < 100; i++)
            {
                string found = received(call);
                if (found != null)
                    return found;
                Thread.Sleep(100);
            }
            // On timeout the failure message lists every callback recorded so far, joined under
            // the lock so the list cannot change meanwhile.
            lock (calls)
                Assert.Fail(string.Format("no callback '{0}' in [{1}]", call, string.Join("; ", calls)));
            // Assert.Fail throws, so this line is never reached.
            return null;
        }

        /// <summary>
        /// The first recorded callback that starts with call, or null.
        /// </summary>
        public string received(string call)
        {
            lock (calls)
                return calls.FirstOrDefault(c => c.StartsWith(call));
        }

        private void record(string call)
        {
            lock (calls)
                calls.Add(call);
        }

        public void addRoomCtrl(string rname, string title, bool isManageable, bool isKickable, bool isBannable)
        {
            record(string.Format("addRoomCtrl {0} {1} {2} {3}", rname, isManageable, isKickable, isBannable));
        }

        public void postChatMsg(string rname, string nickname, string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName)
        {
            // Unlike postDirectMsg, the full style is recorded here, so room chat tests can check
            // the font and colours.
            record(string.Format("postChatMsg {0} {1}: {2} {3} {4} {5} {6}", rname, nickname, text, fontFamily, fontSize, fontColorName, backgrndColorName));
        }

        public void postDirectMsg(string local_nick, string remote_nick, string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName)
        {
            record(string.Format("postDirectMsg {0} {1}: {2}", local_nick, remote_nick, text));
        }

        public void postChatUserMsg(string rname, string _nickname, string text, bool isNew, string displChar, int order)
        {
            record(string.Format("postChatUserMsg {0} {1} {2} {3} '{4}' {5}", rname, _nickname, text, isNew, displChar, order));
        }

        public void setRoomCredOrder(string rname, KeyValuePair<string, int>[] order)
        {
            record(string.Format("setRoomCredOrder {0} {1}", rname, string.Join(",", order.Select(o => o.Key + "=" + o.Value))));
        }

        public void removeRoomUser(string rname, string uname)
        {
            record(string.Format("removeRoomUser {0} {1}", rname, uname));
        }

        public void disconnectServer()
        {
            record("disconnectServer");
        }

        public void kickUserNotify(string _rname, string _uname)
        {
            record(string.Format("kickUserNotify {0} {1}", _rname, _uname));
        }

        public void banUserNotify(string _rname, string _uname)
        {
            record(string.Format("banUserNotify {0} {1}", _rname, _uname));
        }

        public void updateRoomCred(string _rname, Credential cred)
        {
            // prevName comes first and is empty or null for a newly created credential, which
            // gives the double space in "updateRoomCred lobby  friend".
            record(string.Format("updateRoomCred {0} {1} {2}", _rname, cred.prevName, cred.username));
        }

        public void Dispose()
        {
            // A mono duplex proxy's Close waits about a minute for the service.
            proxy.Abort();
        }
    }
}
