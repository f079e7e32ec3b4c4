using System.Windows;
using System.Windows.Controls;

namespace ResidentApplication
{
    /// <summary>
    /// コピーのスレッドが動いている間、NotifyIconWrapper が出しておく小さなウインドウ
    /// </summary>
    public class CopyWindow : Window
    {
        public CopyWindow()
        {
            this.Title = "WOV SSD";
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Topmost = true;
            this.ShowInTaskbar = false;
            this.Content = new TextBlock { Text = "コピーしています。しばらくお待ちください。", Margin = new Thickness(24) };
        }
    }
}
