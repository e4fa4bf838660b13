/*
 * Holds a menu entry's title, bitmap icon and the UserControl shown for it, all set once by the
 * constructor.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace LilypadChat
{
    public class ListMenuItem
    {
        public string title { get; set; }

        public BitmapImage image { get; set; }

        public UserControl content { get; set; }

        public ListMenuItem(string title, BitmapImage image, UserControl content)
        {
            this.title = title;
            this.image = image;
            this.content = content;
        }
    }
}
