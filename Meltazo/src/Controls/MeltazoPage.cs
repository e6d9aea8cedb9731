using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Base of the feature pages that MainWindow shows in its frame
    /// </summary>
    public class MeltazoPage : Page
    {
        // AUpdateNow: the page is the one shown now and reloads its controls at once;
        // otherwise it reloads when it is shown next. A page without device controls has nothing to reset.
        public virtual void ResetPage(bool AUpdateNow)
        {
        }
    }
}
