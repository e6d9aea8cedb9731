using System.Windows;

namespace Meltazo
{
    public partial class App : Application
    {
        public static string AppTitle = "";
        public static string AppID = "";
        public static int AppLangID = 0;
    }
}
