using System.Windows;

namespace CinemaOnline
{
    public partial class App : Application
    {
    }
}
