using System.Windows;

namespace White_Monitor_1._0
{
    public partial class App : Application
    {
    }
}
