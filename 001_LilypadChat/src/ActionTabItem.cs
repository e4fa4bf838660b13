/*
 * Holds the tab data and the view model that exposes the tabs. An ActionTabItem pairs an integer
 * type, a header and a UserControl. ActionTabViewModel builds its Tabs collection the first time
 * it is read.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LilypadChat
{
	public class ActionTabItem
	{
		public int type { get; set; }
		public string Header { get; set; }
		public UserControl Content { get; set; }

		public ActionTabItem(int type, string Header, UserControl Content)
		{
			this.type = type;
			this.Header = Header;
			this.Content = Content;
		}
	}

	public static class ActionType
	{
		public const int INST_START_STOP_CONNECTION = 0;
	}

	public class ActionTabViewModel
	{
		public ObservableCollection<ActionTabItem> _Tabs;
		public ObservableCollection<ActionTabItem> Tabs
		{
			get
			{
				// Until Tabs is first read, the public _Tabs field stays null.
				if (_Tabs == null)
				{
					_Tabs = new ObservableCollection<ActionTabItem>();
					((IEditableCollectionView)CollectionViewSource.GetDefaultView(_Tabs)).NewItemPlaceholderPosition = NewItemPlaceholderPosition.AtEnd;
				}
				return _Tabs;
			}
		}
	}
}
