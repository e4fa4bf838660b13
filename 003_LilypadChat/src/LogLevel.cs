/*
 * Internal two-value enum, where Info is 0 and SystemFault is 1.
 */
namespace LilypadChat
{
    enum LogLevel
    {
        Info,
        SystemFault,
    }
}
