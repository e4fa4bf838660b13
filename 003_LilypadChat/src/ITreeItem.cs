/*
 * Read-only tree node contract: an int type, a text label, and child items of the same interface.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace LilypadChat
{
    public interface ITreeItem
    {
        [XmlIgnore]
        int type { get; }

        [XmlIgnore]
        string label { get; }

        [XmlIgnore]
        ObservableCollection<ITreeItem> items { get; }
    }
}
