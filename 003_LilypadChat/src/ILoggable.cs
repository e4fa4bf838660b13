/*
 * Declares one method that writes a message under a given file name.
 */
namespace LilypadChat
{
    interface ILoggable
    {
        void WriteLog(string filename, string msg);
    }
}
