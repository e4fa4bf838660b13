/*
 * Hosts the main window. It loads saved settings from an XML file into a folder tree, and after
 * the first render it walks that tree to open a tab for each auto-connecting site. Each tab is an
 * ActionTabItem wrapping a ServerClientCtrl, held in the view model's Tabs, which is the window's
 * data context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace LilypadChat
	{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
		{
		public ActionTabViewModel vmd;
		public Settings settings { get; set; }
		public MainWindow()
			{
			settings = new Settings();

			InitializeComponent();

			vmd = new ActionTabViewModel();
			DataContext = vmd;

			// deserialize may replace the Settings created above; if the file is missing, the
			// empty default stays.
			deserialize();

			mainTabCtrl.SelectionChanged += MainTabCtrl_SelectionChanged;
			this.ContentRendered += MainWindow_ContentRendered;
			}

		private void MainWindow_ContentRendered(object sender, EventArgs e)
			{
			// This runs after the first render, by which point deserialize has already filled
			// settings.
			foreach(ChatProxy p in settings.siteFolders)
				autoConnectFolder(p);
			}


		private void autoConnectFolder(ChatProxy folder)
			{
			foreach(ChatProxy proxy in folder.children)
				{
				if(proxy == null)
					continue;
				// Types 0 and 1 are searched recursively as folders; type 2 opens only when
				// autoConnect is set; other types are skipped.
				switch (proxy.type)
					{
					case 0:
					case 1:
						autoConnectFolder(proxy);
						break;
					case 2:
						if (proxy.autoConnect)
							addServerView(proxy);
						break;
					}
				}
			}


		private void MainTabCtrl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
			{
			// With nothing selected but tabs present, the first tab is chosen; when the last index
			// is selected, the index moves to where SelectedContent sits in Items.
			if (mainTabCtrl.SelectedIndex == -1 && mainTabCtrl.Items.Count > 0)
				mainTabCtrl.SelectedIndex = 0;
			else if (mainTabCtrl.SelectedIndex == (mainTabCtrl.Items.Count - 1))
				{
				int newIndex = mainTabCtrl.Items.IndexOf(mainTabCtrl.SelectedContent);
				mainTabCtrl.SelectedIndex = newIndex;
				}
			}
		public void serialize()
			{
			XmlSerializer ser = new XmlSerializer(typeof(Settings));
			using (FileStream fs = File.Create(Settings.settingsFileName))
				ser.Serialize(fs, settings);
			}
		public void deserialize()
			{
			XmlSerializer ser = new XmlSerializer(typeof(Settings));
			try
				{
				using (StreamReader sr = new StreamReader(Settings.settingsFileName))
					{
					settings = (Settings)ser.Deserialize(sr);
					foreach (ChatProxy f in settings.siteFolders)
						{
						// buildHierarchy sets parentFolder on every child, descending only into
						// types 0 and 1.
						if (f.type == 0 || f.type == 1)
							buildHierarchy(f);
						}
					}
				}
			catch (FileNotFoundException)
				{
				//noting to load
				}
			}
		public void buildHierarchy(ChatProxy folder)
			{
			foreach (ChatProxy p in folder.children)
				{
				p.parentFolder = folder;
				if (p.type == 0 || p.type == 1)
					buildHierarchy(p);
				}
			}




		private void SiteManagerBtn_Click(object sender, RoutedEventArgs e)
			{
			SiteManager mgr = new SiteManager(this, settings.siteFolders);
			mgr.Owner = this;
			mgr.ShowDialog();
			}
		public void addServerView(ChatProxy clientProxy)
			{
			ServerClientCtrl roomList = new ServerClientCtrl(this, clientProxy);
			
			ActionTabItem tab = new ActionTabItem(ActionType.INST_START_STOP_CONNECTION,clientProxy.name, roomList);
			vmd.Tabs.Add(tab);
			mainTabCtrl.SelectedItem = tab;
			// The tab is always added, but it connects at once only when autoConnect is set.
			if (clientProxy.autoConnect)
				roomList.doConnect();
			}

		private void CloseRoomBtn_Click(object sender, RoutedEventArgs e)
			{
			Button btn = sender as Button;
			if (btn != null)
				{
				// The button's Tag should carry its TabItem; if any cast in this chain fails, the
				// tab stays open.
				TabItem tab = btn.Tag as TabItem;
				if (tab != null)
					{
					ActionTabItem aTab = tab.DataContext as ActionTabItem;
					if (aTab != null)
						{
						ServerClientCtrl roomList = aTab.Content as ServerClientCtrl;
						if (roomList != null)
							{
							vmd.Tabs.Remove(((ActionTabItem)tab.DataContext));
							roomList.doDisconnect();
							}
						}
					}
				}
			}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
			{
			foreach(ActionTabItem tab in vmd.Tabs)
				{
				ServerClientCtrl ctrl = tab.Content as ServerClientCtrl;
				// Controls that are not connected are left alone on close.
				if (ctrl != null && ctrl.isConnected)
					ctrl.doDisconnect();
				}
			}
		}

	}
