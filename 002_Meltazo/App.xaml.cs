using System.Globalization;
using System.Windows;

namespace Meltazo
{
    public partial class App : Application
    {
        public static string AppTitle = "";
        public static string AppID = "";
        public static int AppLangID = 0;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The product comes from Meltazo.dat beside the exe; it sets AppID.
            if (!ProductInfo.LoadProductInfo())
            {
                MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrMissingComp"), Util.GetAppExeNameWithoutExt());
                Shutdown();
                return;
            }
            AppTitle = AppID;
            AppLangID = CultureInfo.CurrentUICulture.LCID;

            MainWindow = new MainWindow();
            MainWindow.Show();
        }
    }
}
