using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Wpf
{
    /// <summary>
    /// Interaction logic for menuhide.xaml: the small window beside the exit icon that hides the
    /// tray icon.
    /// </summary>
    public partial class menuhide : Window
    {
        // 40 less than menu's left, so it stands 20 pixels beside the exit icon.
        private int top = 60, left = 130;

        public menuhide()
        {
            InitializeComponent();
        }
        public void hide()
        {
            this.BeginAnimation(Window.OpacityProperty,
                          new DoubleAnimation(ich.Opacity, 0, new Duration(new TimeSpan(0, 0, 0, 1))));
            App.notifyIcon1();
        }
        public void show()
        {
            if (ich.Opacity < 0.1)
            {
                menu.fadeIn(this, left, top);
            }
        }

        private void imgHide_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            App.logDebug("Icon hide clicked...");

            App.hideIcon();
            hide();
        }
        private void ich_Loaded(object sender, RoutedEventArgs e)
        {
            imgHide.ToolTip = "Hide icon";
            if (!App.english)
            {
                imgHide.ToolTip = "Symbol ausblenden";
            }
            menu.toolWindow(this);
        }

        private void ich_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            App.dTimer2.Stop();
        }

        private void ich_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            App.dTimer2.Start();
        }
    }
}
