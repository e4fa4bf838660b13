/*
 * Edits the room's ban list, which is kept in service.bans and bound to BansList. Add, remove and
 * apply change that list, then doSendSave sends the whole list as an array along with the room
 * name.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LilypadChat
{
	/// <summary>
	/// Interaction logic for BansView.xaml
	/// </summary>
	public partial class BansView : UserControl
	{
		public ChatRoomClient service;
		public ServerClientCtrl serviceCtrl;

		public BansView(ChatRoomClient service, ServerClientCtrl serviceCtrl)
		{
			InitializeComponent();

			this.service = service;
			this.serviceCtrl = serviceCtrl;

			BansList.ItemsSource = service.bans;
		}

		/// <summary>
		/// Only the field is swapped. BansList stays bound to the previous client's bans.
		/// </summary>
		public void setUsers(ChatRoomClient service)
		{
			this.service = service;
		}

		private void AddBtn_Click(object sender, RoutedEventArgs e)
		{

			Ban ban = new Ban();
			ban.address = AddressTxt.Text;
			ban.reason = ReasonTxt.Text;
			service.bans.Add(ban);

			BansList.ItemsSource = service.bans;
			doSendSave();
		}

		private void RemoveBtn_Click(object sender, RoutedEventArgs e)
		{
			if (BansList.SelectedItem != null)
			{
				Ban s = BansList.SelectedItem as Ban;
				if (s != null)
				{
					service.bans.Remove(s);
					doSendSave();
				}
			}
		}

		private void doSendSave()
		{
			try
			{
				// The client is cast to Service to read the room name. A client of another type
				// throws here, and that leads to a disconnect.
				serviceCtrl.serviceClient.setManageRoomBans(((Service)service).rname, service.bans.ToArray());
			}
			catch
			{
				// Any failure disconnects the controller. The local list change made before the
				// send is kept.
				serviceCtrl.doDisconnect();
			}

		}

		private void Apply_Click(object sender, RoutedEventArgs e)
		{
			Ban s = BansList.SelectedItem as Ban;
			if (s != null)
			{
				s.address = AddressTxt.Text;
				s.reason = ReasonTxt.Text;
				doSendSave();
			}
		}

	}
}
