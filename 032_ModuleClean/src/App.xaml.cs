using System.Windows;

namespace Module.Clean
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Empty constructor; startup uses the window named in App.xaml.
        /// </summary>
        public App()
        {
        }
    }
}
