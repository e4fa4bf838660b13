/*
 * Declares one method that takes two booleans for setting the state of connection buttons.
 */
namespace LilypadChat
{
    public interface IConnectable
    {
        void toggleConnButtons(bool isConnected,bool isDisconnected);
    }
}
