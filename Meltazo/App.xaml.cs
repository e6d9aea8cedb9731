using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Meltazo
{
    public partial class App : Application
    {
        public static string AppTitle = "";
        public static string AppID = "";
        public static int AppLangID = 0;

        private static EventWaitHandle ShowAppEvent;    // set by a second start of the program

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
            // AppID is set only by a successful LoadProductInfo, so the title is taken after that
            // check.
            AppTitle = AppID;
            AppLangID = CultureInfo.CurrentUICulture.LCID;

            // The installer's Run entry starts Meltazo.exe /r: that start ends when run at startup is turned off
            if (e.Args.Contains("/r") && Meltazo.MainWindow.CheckDoNotRunAtStartupFromRegistry() == "1")
            {
                Shutdown();
                return;
            }

            // A second start shows the running panel (MainWindow.ShowApp) and ends
            bool bFirstStart;
            // Named per product GUID, so only starts of the same product meet; whichever start
            // creates the event is the first start.
            ShowAppEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "ShowApp " + ProductInfo.GetAppGUID(), out bFirstStart);
            if (!bFirstStart)
            {
                ShowAppEvent.Set();
                Shutdown();
                return;
            }

            MainWindow = new MainWindow();
            MainWindow.Show();
            // Background, so it never keeps the process alive; ShowApp goes through the Dispatcher
            // because the wait runs off the UI thread.
            new Thread(() =>
            {
                while (ShowAppEvent.WaitOne()) Dispatcher.BeginInvoke(new Action(() => ((MainWindow)MainWindow).ShowApp()));
            }) { IsBackground = true }.Start();
        }
    }
}
