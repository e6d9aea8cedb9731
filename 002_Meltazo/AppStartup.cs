using System.Globalization;
using System.Windows;

namespace Meltazo
{
    public partial class App : Application
    {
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

            // The main window is not in the build yet: the start ends after loading the product.
            Shutdown();
        }
    }
}
