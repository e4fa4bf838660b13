/*
 * Window for editing a tree of ChatProxy items that the main window owns and saves. The code
 * treats type 0 as the root folder, type 1 as a folder and type 2 as a site with connection
 * details; only folders and sites are edited or removed, and new items go under the root or a
 * folder. Each change edits the shared collection or a node's children, then calls
 * mainWindow.serialize() and refreshes the tree view. A chosen site is opened through
 * mainWindow.addServerView.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace LilypadChat
{
    /// <summary>
    /// Interaction logic for SiteManager.xaml
    /// </summary>
    public partial class SiteManager : Window
    {
        public MainWindow mainWindow;
        public ObservableCollection<ChatProxy> rootFolders { get; set; }

        public SiteManager(MainWindow parent, ObservableCollection<ChatProxy> rootFolder)
        {
            InitializeComponent();

            mainWindow = parent;
            rootFolders = rootFolder;
            // Makes sure a root folder exists before the tree is bound; an empty list gets a "My
            // Sites" root.
            getRootFolder();
            PreviewKeyDown += new KeyEventHandler(HandleEsc);
            siteTree.ItemsSource = rootFolders;
        }

        public void resetNavTree()
        {
            // Redraws the tree after edits made below the top-level collection.
            siteTree.Items.Refresh();
        }

        private void HandleEsc(object sender, KeyEventArgs e)
        {
            // If Escape key was pressed, close the window.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            ChatProxy sItem = siteTree.SelectedItem as ChatProxy;
            if (sItem != null)
            {
                // The root (type 0) cannot be removed. A folder is removed together with all of
                // its children.
                if (sItem.type != 2 && sItem.type != 1)
                {
                    return;
                }
                sItem.parentFolder.children.Remove(sItem);
                mainWindow.serialize();
                resetNavTree();
            }
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            ushort p = 0;

            // TryParse on ushort accepts only 0 to 65535: "8080" passes, while "70000" and "-1"
            // fail. The port is checked before the item type, so renaming a folder also needs a
            // valid port.
            if (!ushort.TryParse(port.Text, out p))
            {
                (new PopupWindow("Port Number Invalid", "Invalid Port Number: Use a number between 0 and 65535", false) { Owner = this }).ShowDialog();
                return;
            }
            ChatProxy sItem = siteTree.SelectedItem as ChatProxy;
            if (sItem != null)
            {
                if (sItem.type == 2)
                {
                    ChatProxy pr = new ChatProxy(sItem.parentFolder, sItem.type, siteName.Text, username.Text, password.Password.ToString(), hostname.Text, p, nickname.Text, AnonymousCbx.IsChecked.GetValueOrDefault(), AutoConnectCbx.IsChecked.GetValueOrDefault());
                    // The form values are gathered into a new ChatProxy and handed to the selected
                    // node's apply.
                    sItem.apply(pr);
                }
                else if (sItem.type == 1)
                {
                    ChatProxy pr = new ChatProxy(siteName.Text, sItem.type);
                    // A folder takes only the new name; its existing children are put on the new
                    // values so its contents travel with them.
                    pr.children = sItem.children;
                    sItem.apply(pr);
                }
                else
                {
                    return;
                }

                mainWindow.serialize();
            }

        }

        private ChatProxy getRootFolder()
        {
            if (rootFolders == null)
            {
                rootFolders = new ObservableCollection<ChatProxy>();
            }

            if(rootFolders.Count == 0)
            {
                rootFolders.Add(new ChatProxy("My Sites", 0));
                resetNavTree();
            }
            // The first entry is treated as the root that new items fall back to.
            return rootFolders[0];
        }

        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            addSiteView();
        }

        private void addSiteView()
        {
            ChatProxy sItem = siteTree.SelectedItem as ChatProxy;
            // Only sites can be opened; the button and double click ignore folders and the root.
            if (sItem != null && sItem.type == 2)
            {
                mainWindow.addServerView(sItem);
            }
        }

        private void DuplicateButton_Click(object sender, RoutedEventArgs e)
        {
            ChatProxy sItem = siteTree.SelectedItem as ChatProxy;
            ChatProxy pFolder = null;

            if (sItem == null)
            {
                return;
            }
            if (sItem.type == 2)
            {
                pFolder = sItem.parentFolder;
            }
            else
            {
                return;
            }
            // Only sites are duplicated, and the copy built from the selected site is added at the
            // end of the same folder.
            ChatProxy cp = new ChatProxy(sItem);
            pFolder.children.Add(cp);
            mainWindow.serialize();
            resetNavTree();
        }

        private void NewSiteButton_Click(object sender, RoutedEventArgs e)
        {
            ushort p = 0;

            if (!ushort.TryParse(port.Text, out p))
            {
                (new PopupWindow("Port Number Invalid", "Invalid Port Number: Use a number between 0 and 65535", false) { Owner = this }).ShowDialog();
                return;
            }
            ChatProxy sItem = siteTree.SelectedItem as ChatProxy;

            ChatProxy pFolder = null;
            // A new site goes next to a selected site, inside a selected folder or root, or under
            // the root when nothing is selected.
            if (sItem != null)
            {
                if (sItem.type == 2)
                {
                    pFolder = sItem.parentFolder;
                }
                else
                {
                    pFolder = sItem;
                }
            }
            else
            {
                pFolder = getRootFolder();
            }
            ChatProxy sf = new ChatProxy(pFolder, 2, siteName.Text, username.Text, password.Password.ToString(), hostname.Text, p, nickname.Text, AnonymousCbx.IsChecked.GetValueOrDefault(), AutoConnectCbx.IsChecked.GetValueOrDefault());
            pFolder.children.Add(sf);
            mainWindow.serialize();
            resetNavTree();
        }

        private void NewFolderButton_Click(object sender, RoutedEventArgs e)
        {
            ChatProxy nfolder = new ChatProxy(siteName.Text, 1);
            ChatProxy pFolder = null;
            ChatProxy sItem = siteTree.SelectedItem as ChatProxy;

            if (sItem != null)
            {
                if (sItem.type == 2)
                {
                    pFolder = sItem.parentFolder;
                }
                else
                {
                    pFolder = sItem;
                }
            }
            else
            {
                pFolder = getRootFolder();
            }

            // A new site gets its parent through the constructor, but a folder's parent link is
            // set here; RemoveButton_Click relies on it to find the folder's parent list.
            nfolder.parentFolder = pFolder;
            pFolder.children.Add(nfolder);
            mainWindow.serialize();
            resetNavTree();
        }

        private void siteTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            addSiteView();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void siteTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ChatProxy sItem = siteTree.SelectedItem as ChatProxy;

            if(sItem != null && sItem.type == 2)
            {
                // Sites show their stored password; folders, the root and no selection clear the
                // box.
                password.Password = sItem.password;
            }
            else
            {
                password.Password = "";
            }
        }
    }

    public class TemplateSelector : DataTemplateSelector
    {
        #region Template Properties

        public DataTemplate ItemTemplate { get; set; }

        public DataTemplate NewButtonTemplate { get; set; }

        #endregion

        #region Select Template Based on Properties

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // WPF's new-item placeholder row gets the button template; every real item gets the
            // item template.
            if (item == CollectionView.NewItemPlaceholder)
                return NewButtonTemplate;
            else
                return ItemTemplate;
        }

        #endregion
    }
}
