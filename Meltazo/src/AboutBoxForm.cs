using System;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace Meltazo
{
    /// <summary>
    /// The plain about box MainWindow shows with Shift+About, in place of the native one: the application,
    /// its package version, product and language, and the version of each of its own assemblies
    /// </summary>
    public class AboutBoxForm : Form
    {
        public AboutBoxForm()
        {
            StringBuilder sbAbout = new StringBuilder();
            sbAbout.AppendLine(App.AppTitle);
            sbAbout.AppendLine(MeltazoUtil.GetResourceString("resStrVersion") + " : " + MeltazoUtil.GetHKLMAppRegistryKey("Package_Version"));
            sbAbout.AppendLine(App.AppID + " / " + App.AppLangID);
            sbAbout.AppendLine();
            foreach (Assembly AAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // IsDynamic is tested first because reading Location on a dynamic assembly throws,
                // and && stops before that read; the case-insensitive prefix test keeps out
                // framework assemblies loaded from other folders.
                if (!AAssembly.IsDynamic && AAssembly.Location.StartsWith(AppDomain.CurrentDomain.BaseDirectory, StringComparison.OrdinalIgnoreCase))
                    sbAbout.AppendLine(AAssembly.GetName().Name + " " + AAssembly.GetName().Version);
            }
            sbAbout.AppendLine();
            sbAbout.AppendLine(MeltazoUtil.GetResourceString("resStrCopyright"));

            Text = String.Format(MeltazoUtil.GetResourceString("resStrAbtAppTitle"), App.AppTitle);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(400, 260);

            TextBox tboxAbout = new TextBox() { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical,
                                                Dock = DockStyle.Fill, Text = sbAbout.ToString() };
            // With DialogResult set to OK, a click closes the form when it is shown with
            // ShowDialog; AcceptButton lets Enter do the same.
            Button btnOK = new Button() { Text = MeltazoUtil.GetResourceString("resStrOK"), Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(tboxAbout);
            Controls.Add(btnOK);
            AcceptButton = btnOK;
        }
    }
}
