// Stand-in for HandyControl's Growl (the package is not served here): shows each message in the
// panel marked with Growl.GrowlParent and removes it after GrowlInfo.WaitTime seconds.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using HandyControl.Data;

namespace HandyControl.Controls
{
    public static class Growl
    {
        private static Panel growlPanel;

        public static readonly DependencyProperty GrowlParentProperty = DependencyProperty.RegisterAttached(
            "GrowlParent", typeof(bool), typeof(Growl),
            new PropertyMetadata(false, (d, e) => { if ((bool)e.NewValue) growlPanel = (Panel)d; }));

        public static void SetGrowlParent(DependencyObject element, bool value) => element.SetValue(GrowlParentProperty, value);

        public static bool GetGrowlParent(DependencyObject element) => (bool)element.GetValue(GrowlParentProperty);

        public static void Success(GrowlInfo info) => Show(info, Brushes.SeaGreen);

        public static void Info(GrowlInfo info) => Show(info, Brushes.SteelBlue);

        public static void Warning(GrowlInfo info) => Show(info, Brushes.DarkOrange);

        public static void Error(GrowlInfo info) => Show(info, Brushes.Firebrick);

        /// <summary>
        /// This stub ignores info.Token and info.CancelStr, always uses the last panel marked
        /// GrowlParent, and does nothing when none is marked. HandyControl's Growl can pick a
        /// registered panel by Token.
        /// </summary>
        private static void Show(GrowlInfo info, Brush background)
        {
            Panel panel = growlPanel;
            if (panel == null)
                return;
            panel.Dispatcher.Invoke(() =>
            {
                var message = new Border
                {
                    Background = background,
                    Padding = new Thickness(10),
                    Margin = new Thickness(0, 0, 0, 5),
                    Child = new TextBlock { Text = info.Message, Foreground = Brushes.White, TextWrapping = TextWrapping.Wrap, MaxWidth = 300 }
                };
                panel.Children.Add(message);
                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(info.WaitTime) };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    panel.Children.Remove(message);
                };
                timer.Start();
            });
        }
    }
}
