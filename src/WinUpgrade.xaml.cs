/*
 * A window that the user can drag with the left mouse button, plus one element that minimizes it
 * and one that closes it.
 */
namespace ralletia
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// WinUpgrade.xaml 的交互逻辑
    /// </summary>
    public partial class WinUpgrade : Window
    {
        public WinUpgrade()
        {
            InitializeComponent();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is no longer pressed, and the empty catch
                // ignores that.
                this.DragMove();
            }
            catch { }
        }

        private void MinWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Logout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
