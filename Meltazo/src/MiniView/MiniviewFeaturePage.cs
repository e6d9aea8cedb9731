using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Meltazo
{
    /// <summary>
    /// Base of the mini view pages made of on/off switches: each ToggleButton or CheckBox in the
    /// panel carries the MeltazoControlID it switches in its Tag
    /// </summary>
    public class MiniviewFeaturePage : Page
    {
        protected MeltazoControl MalCtrl;

        public MiniviewFeaturePage(MeltazoControl ACtrl)
        {
            MalCtrl = ACtrl;
        }

        // Shows the switches the device has, with their values
        protected void UpdateSwitches(Panel APanel)
        {
            // OfType also returns CheckBoxes, which derive from ToggleButton. A Tag that is not a
            // MeltazoControlID makes the cast throw.
            foreach (ToggleButton AButton in APanel.Children.OfType<ToggleButton>())
            {
                MeltazoUtil.ValidateControl((MeltazoControlID)AButton.Tag, AButton);
                MeltazoUtil.UpdateToggleButtonValue((MeltazoControlID)AButton.Tag, AButton);
            }
        }

        protected void Switch_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton AButton = (ToggleButton)sender;
            // IsChecked is a nullable bool, so an indeterminate (null) state is sent to the device
            // as false.
            MalCtrl.SetParamBool((MeltazoControlID)AButton.Tag, AButton.IsChecked == true);
        }
    }
}
