using System.Windows;

namespace Module.Repair
{
    public partial class App : Application
    {
    }
}
