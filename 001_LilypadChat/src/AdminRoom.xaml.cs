/*
 * Opens an admin window with a two-entry category list: Users and Bans. Each entry pairs a label,
 * an icon and a view built over the same client and controller. Selecting an entry makes that
 * entry's view the DataContext of the settings content area. The first entry is selected when the
 * window is built. Escape or the close button closes the window.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;


namespace LilypadChat
{
	/// <summary>
	/// Interaction logic for AdminRoom.xaml
	/// </summary>
	public partial class AdminRoom : Window
	{
		ObservableCollection<ListMenuItem> settingCategories;

		public ChatRoomClient service;
		public ServerClientCtrl serviceCtrl;

		public AdminRoom(ChatRoomClient service, ServerClientCtrl serviceCtrl)
		{
			InitializeComponent();

			settingCategories = new ObservableCollection<ListMenuItem>();
			// Each view is built once here. Switching categories reuses the same view and keeps
			// its state.
			settingCategories.Add(new ListMenuItem("Users", LoadImage(@"\Images\user.png"), new UsersView(service, serviceCtrl)));
			settingCategories.Add(new ListMenuItem("Bans", LoadImage(@"\Images\user_delete.png"), new BansView(service, serviceCtrl)));

			this.service = service;
			this.serviceCtrl = serviceCtrl;

			SettingCategoryList.ItemsSource = settingCategories;
			SettingCategoryList.SelectedItem = settingCategories[0];

			// PreviewKeyDown tunnels from the window down, so Escape reaches this handler before
			// any focused child can handle it.
			PreviewKeyDown += new KeyEventHandler(HandleEsc);
		}

		private void HandleEsc(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape) Close();
		}

		BitmapImage LoadImage(string filename)
		{
			// The URI is relative, so the image path is resolved against the application's base.
			return new BitmapImage(new Uri(filename, UriKind.Relative));
		}

		private void SettingCategoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Selections are acted on only when a ListView raised the event. Events from other
			// sources are ignored.
			ListView listView = e.OriginalSource as ListView;
			if (listView != null)
			{
				ListMenuItem selected = listView.SelectedItem as ListMenuItem;
				if (selected != null)
				{
					settingsContent.DataContext = selected.content;
				}
			}
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
