/*
 * Modal dialog that lists the available multiplex inputs as radio buttons and reports whether the
 * user picked a different one. ShowGetRetaskID first fills the panel through
 * UpdateMultiplexInputs, which asks the control for the input list and the current input and
 * pre-checks the matching button. It then shows the dialog and, after OK, reads the chosen input
 * id from the checked button's Tag. The window can be dragged with a single click on its grid.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for RetaskDialog.xaml
    /// </summary>
    public partial class RetaskDialog : Window
    {
        /// <summary>
        /// Remembers the input that was selected when the buttons were built. It stays 0 if no
        /// listed input matched.
        /// </summary>
        uint InitialInputID = 0;
        public RetaskDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true only when the user confirms and the checked input differs from the initial
        /// one. AInputID stays 0 when MalCtrl is null, on cancel, or when nothing is checked.
        /// </summary>
        public bool ShowGetRetaskID(MeltazoControl MalCtrl, out uint AInputID)
        {
            AInputID = 0;

            if (MalCtrl != null)
            {
                UpdateMultiplexInputs(MalCtrl);

                if (ShowDialog() == true)
                {
                    for (int i = 0; i < spnlRetaskCtrl.Children.Count; i++)
                    {
                        // Every child is cast to RadioButton, so the panel must hold only buttons
                        // made by AddRadioButton.
                        if (((RadioButton)spnlRetaskCtrl.Children[i]).IsChecked == true)
                        {
                            // Unboxes the uint id that AddRadioButton stored in Tag.
                            AInputID = (uint)((RadioButton)spnlRetaskCtrl.Children[i]).Tag;
                            break;
                        }
                    }

                    return (InitialInputID != AInputID);
                }
                else return false;
            }
            else return false;
        }

        void UpdateMultiplexInputs(MeltazoControl MalCtrl)
        {
            RadioButton tmpRadioButton;
            uint eMultiplexInput;
            List<CTSoundCore._stEnumMultiplexInputItemsData> currentMultiplexInput = new List<CTSoundCore._stEnumMultiplexInputItemsData>();

            // Clearing first keeps repeated calls from stacking duplicate buttons.
            spnlRetaskCtrl.Children.Clear();

            if (MalCtrl.GetMultiplexInputsList(MeltazoControlID.MixerEnumMultiplexInputs, currentMultiplexInput))
            {
                if (MalCtrl.GetParamInt(MeltazoControlID.MixerMultiplexInput, out eMultiplexInput))
                {
                    for (int i = 0; i < currentMultiplexInput.Count; i++)
                    {
                        string inputName = MeltazoUtil.GetMultiplexInputsName(currentMultiplexInput[i].dwItem);
                        // Inputs whose name resolves to an empty string get no button.
                        if(inputName != ""){
                            tmpRadioButton = AddRadioButton(spnlRetaskCtrl, currentMultiplexInput[i].dwItem, inputName);
                            if (currentMultiplexInput[i].dwItem == eMultiplexInput)
                            {
                                // The current input is both remembered for the change check and
                                // pre-checked.
                                InitialInputID = eMultiplexInput;
                                tmpRadioButton.IsChecked = true;
                            }
                        }
                    }
                }
            }
            else if (MeltazoUtil.IsInternalTest())
            {
                // If the list query fails but internal-test mode is on, buttons are made for enum
                // values from eMultiplexInputs_BackPanel_Mic1 up to integer 5. Nothing is
                // pre-checked, so InitialInputID keeps its earlier value.
                for (etMultiplexInputs i = etMultiplexInputs.eMultiplexInputs_BackPanel_Mic1; (int)i <= 5; i++)
                {
                    tmpRadioButton = AddRadioButton(spnlRetaskCtrl,
                        (uint)i,
                        MeltazoUtil.GetMultiplexInputsName((uint)i));
                }
            }
        }

        RadioButton AddRadioButton(Panel AParentPanel, uint AMultiplexInputID, string AContent)
        {
            RadioButton tmpRadioButton = new RadioButton();
            tmpRadioButton.Style = MeltazoUtil.GetResourceStyle("PageRadioButtonStyle");
            tmpRadioButton.Height = 30;
            tmpRadioButton.Content = AContent;
            // The Tag carries the id as a boxed uint, which ShowGetRetaskID casts back to uint.
            tmpRadioButton.Tag = AMultiplexInputID;
            AParentPanel.Children.Add(tmpRadioButton);
            return tmpRadioButton;
        }

        private void gridDragMove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only single clicks start a drag, so double-clicks do not move the window.
            if (e.ClickCount <= 1) DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnRetaskOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
