/*
 * Declares the display contracts a chat client view implements: showing user or status text, and
 * adding or removing listed users; IChatClient<T> combines both without adding members.
 */
namespace LilypadChat
{
    public interface ITextDisplayable
    {
        void userText(string rname, string nickname, string text, string fontFamily, double fontSize, bool isStatusMsg, int clientType, string fontColor, string backColor);
        void statusText(string text);
    }
    public interface IUserListable
    {
        void addUser(string nickname, string credname, string displayChar, int order);
        void removeUser(string nickname);
    }
    public interface IChatClient<T> : ITextDisplayable, IUserListable
    {
    }
}
