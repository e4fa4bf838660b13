/*
 * Client-side room that adds a parent room, a type code and a UI callback to the base Room. For
 * type 2 rooms the constructor adds the remote user and then the local user to the UI.
 */
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace LilypadChat
{
    public class ChatRoomClient : Room
    {
        public IChatClient<ClientRoomCtrl> clientUI;

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public ChatRoomClient(ChatRoomClient parent, string name, string topic, IChatClient<ClientRoomCtrl> clientUI, bool isRoot, int type, string remoteUser, string localUser) : base(name, topic, false, isRoot)
        {
            this.parent = parent;
            this.type = type;
            this.clientUI = clientUI;
            if (type == 2)
            {
                clientUI.addUser(remoteUser, "", "", 0);
                clientUI.addUser(localUser, "", "", 0);
            }
        }
    }
}
