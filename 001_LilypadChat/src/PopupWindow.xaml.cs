/*
 * A message window that shows a title and message with either an OK button panel or an OK/Cancel
 * panel. The caller reads isOk after the window closes to learn which button was pressed. The
 * title, msg and isOkCancelMode properties raise PropertyChanged with their own names, and the
 * window is its own DataContext so the XAML can bind to them.
 */
using System.ComponentModel;
using System.Windows;

namespace LilypadChat
{
    /// <summary>
    /// PopupWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PopupWindow : Window
    {
        /// <summary>
        /// Starts false and is set true only by the OK button, so closing the window any other way
        /// reads as a cancel.
        /// </summary>
        public bool isOk;

        public string _title;
        public string _msg;
        public bool _isOkCancelMode;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(
                this, new PropertyChangedEventArgs(propertyName)
                );
        }

        public string title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged("title");
            }
        }

        public string msg
        {
            get
            {
                return _msg;
            }
            set
            {
                _msg = value;
                OnPropertyChanged("msg");
            }
        }

        public bool isOkCancelMode
        {
            get
            {
                return _isOkCancelMode;
            }
            set
            {
                _isOkCancelMode = value;
                OnPropertyChanged("isOkCancelMode");
            }
        }

        public PopupWindow(string title, string msg, bool isOkCancelMode)
        {
            InitializeComponent();

            this.title = title;
            this.msg = msg;
            this.isOkCancelMode = isOkCancelMode;

            // The visible panel is chosen only here; changing isOkCancelMode later does not switch
            // panels.
            if (isOkCancelMode)
            {
                this.okPanel.Visibility = Visibility.Hidden;
                this.okCancelPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.okPanel.Visibility = Visibility.Visible;
                this.okCancelPanel.Visibility = Visibility.Hidden;
            }
            // Set after the properties are filled, so bindings read the final values on first
            // evaluation.
            DataContext = this;
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            isOk = true;
            this.Close();
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            isOk = false;
            this.Close();
        }
    }
}
