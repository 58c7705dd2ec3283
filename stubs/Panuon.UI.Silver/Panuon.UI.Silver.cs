// Stand-in for Panuon.UI.Silver (a WPF control library no registry here serves): only the members
// Welterel calls, built on WPF's own Window and MessageBox.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Panuon.UI.Silver
{
    public enum DefaultButton { One, OK, YesOK, None, Button1, Button2, Yes1 }

    public enum MessageBoxIcon { Info, Warning, Error, Success, Question }

    public class WindowX : Window
    {
        public void ForceClose()
        {
            Close();
        }
    }

    public static class Extension
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static SolidColorBrush ToBrush(this Color color)
        {
            return new SolidColorBrush(color);
        }
    }

    public static class MessageBoxX
    {
        public static MessageBoxResult Show(string message, string title, Window owner, MessageBoxButton button, Core.MessageBoxXConfigurations configurations)
        {
            MessageBoxImage image;
            switch (configurations.MessageBoxIcon)
            {
                case MessageBoxIcon.Warning: image = MessageBoxImage.Warning; break;
                case MessageBoxIcon.Error: image = MessageBoxImage.Error; break;
                case MessageBoxIcon.Question: image = MessageBoxImage.Question; break;
                default: image = MessageBoxImage.Information; break;
            }
            return owner == null ? MessageBox.Show(message, title, button, image) : MessageBox.Show(owner, message, title, button, image);
        }
    }

    public class PendingHandler
    {
        private readonly Window window;

        internal PendingHandler(Window window)
        {
            this.window = window;
        }

        public void Close()
        {
            window.Dispatcher.Invoke(() => window.Close());
        }
    }

    public static class PendingBox
    {
        public static PendingHandler Show(string message, string title, bool cancelable, Window owner)
        {
            Window window = new Window
            {
                Title = title,
                Content = new TextBlock { Text = message, Margin = new Thickness(30, 20, 30, 20) },
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Owner = owner,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner
            };
            if (!cancelable)
            {
                window.WindowStyle = WindowStyle.None;
            }
            window.Show();
            return new PendingHandler(window);
        }
    }

    public static class Notice
    {
        public static void Show(string message, string title, int seconds, MessageBoxIcon icon)
        {
            Window window = new Window
            {
                Title = title,
                Content = new TextBlock { Text = message, Margin = new Thickness(20) },
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Topmost = true,
                ShowActivated = false,
                WindowStartupLocation = WindowStartupLocation.Manual,
                Left = SystemParameters.WorkArea.Right - 320,
                Top = SystemParameters.WorkArea.Bottom - 140
            };
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(seconds) };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                window.Close();
            };
            window.Show();
            timer.Start();
        }
    }
}

namespace Panuon.UI.Silver.Core
{
    public class MessageBoxXConfigurations
    {
        public MessageBoxIcon MessageBoxIcon { get; set; }
        public DefaultButton DefaultButton { get; set; }
    }
}
