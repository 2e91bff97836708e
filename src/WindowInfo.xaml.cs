using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Wpf
{
    /// <summary>
    /// Interaction logic for WindowInfo.xaml: the program's name, version and maker, shown by the
    /// main menu's Info item.
    /// </summary>
    public partial class WindowInfo : Window
    {
        private int top = 160, left = 300;

        public WindowInfo()
        {
            InitializeComponent();
            infoText.Text = App.appName + " " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version
                + "\n\n" + App.appName + " is Freeware\nFabrikam Apps\nJohn Doe\ninfo@clipmon.example";
        }
        public void show()
        {
            if (ich.Opacity < 0.1)
            {
                menu.fadeIn(this, left, top);
            }
        }

        private void ich_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.BeginAnimation(Window.OpacityProperty,
                          new DoubleAnimation(ich.Opacity, 0, new Duration(new TimeSpan(0, 0, 0, 1))));
        }
        private void ich_Loaded(object sender, RoutedEventArgs e)
        {
            menu.toolWindow(this);
        }
    }
}
