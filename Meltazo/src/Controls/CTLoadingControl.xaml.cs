using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Busy overlay; hidden until its owner makes it visible
    /// </summary>
    public partial class CTLoadingControl : UserControl
    {
        /// <summary>
        /// Only loads the XAML layout; the control has no behaviour beyond it.
        /// </summary>
        public CTLoadingControl()
        {
            InitializeComponent();
        }
    }
}
