/*
 * Gives each distance and level step button on the speaker calibration page a pressed look and a
 * released look, and starts a worker thread when one of them is pressed. ControlMouseDown handles
 * a mouse press in three steps. It resets the shared hold fields HoldMilliseconds and isMouseUp,
 * swaps in the pressed images for the sender, and then starts ThreadMouseDownIncreaseDistanceRun
 * on a new thread with the sender as its argument. ChangeButtonColorToDown and
 * ChangeButtonColorToNormal set the pressed and released images for a given sender. Distance
 * buttons change both their own image and the speaker icon of their channel, while level buttons
 * change only their own image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Threading;
using System.Windows.Input;
namespace Meltazo
{
    /// <summary>
    /// Interaction logic for SpeakerCalibrationPage.xaml
    /// </summary>
    public partial class SpeakerCalibrationPage : Page  
    {
        /// <summary>
        /// Restores the released look for one step button. The sender is compared by reference with
        /// each button field in turn, and the else-if chain stops at the first match, so one call
        /// changes at most one button image and one speaker icon. A sender that matches no field,
        /// null included, falls through every test and nothing changes. Plus buttons get the plus
        /// image and minus buttons get the minus image.
        /// </summary>
        private void ChangeButtonColorToNormal(object sender)
        {
            // Distance branches come first and set two images each. For example, a sender equal to
            // btnAddFLDistance sets that button to the normal plus image and imgSpeakerFrontLeft
            // to its normal front-left image.
            if (sender == btnAddFLDistance)
            { 
                btnAddFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                // The add and subtract buttons of a channel both reset this same speaker icon, so
                // releasing either one returns the icon to its normal image.
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
            }
            else if (sender == btnSubstractFLDistance)
            {
                // Same icon as the branch above, with the minus image instead of the plus image
                // for the button itself.
                btnSubstractFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
            }
            else if (sender == btnAddFRDistance)
            {
                btnAddFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
            }
            else if (sender == btnSubstractFRDistance)
            {
                btnSubstractFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
            }
            else if (sender == btnAddFCtrDistance)
            {
                btnAddFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                // The front centre buttons are named FCtr and drive imgSpeakerFrontCenter with the
                // Ctr speaker resources.
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
            }
            else if (sender == btnSubstractFCtrDistance)
            {
                btnSubstractFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
            }
            else if (sender == btnAddSLDistance)
            {
                btnAddSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                // The SL buttons drive imgSpeakerMiddleLeft and the SR buttons drive
                // imgSpeakerMiddleRight. The button-to-icon pairing is fixed by these assignments,
                // not by any matching of names, so a new channel needs its own branch here and in
                // both other lists.
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
            }
            else if (sender == btnSubstractSLDistance)
            {
                btnSubstractSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
            }
            else if (sender == btnAddSRDistance)
            {
                btnAddSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
            }
            else if (sender == btnSubstractSRDistance)
            {
                btnSubstractSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
            }
            else if (sender == btnAddRLDistance)
            {
                btnAddRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                // The RL and RR buttons drive imgSpeakerBackLeft and imgSpeakerBackRight.
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
            }
            else if (sender == btnSubstractRLDistance)
            {
                btnSubstractRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
            }
            else if (sender == btnAddRRDistance)
            {
                btnAddRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
            }
            else if (sender == btnSubstractRRDistance)
            {
                btnSubstractRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                // After this last distance branch, the chain continues with the level buttons,
                // whose one-line bodies change only the button image. The woofer has level buttons
                // but no distance buttons and no speaker icon in these lists.
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
            }

            else if (sender == btnAddFLLevel)
                btnAddFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if (sender == btnSubstractFLLevel)
                btnSubstractFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            else if (sender == btnAddFRLevel)
                btnAddFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if (sender == btnSubstractFRLevel)
                btnSubstractFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            else if (sender == btnAddFCtrLevel)
                btnAddFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if (sender == btnSubstractFCtrLevel)
                btnSubstractFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            else if (sender == btnAddSLLevel)
                btnAddSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if (sender == btnSubstractSLLevel)
                btnSubstractSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            else if (sender == btnAddSRLevel)
                btnAddSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if (sender == btnSubstractSRLevel)
                btnSubstractSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            else if (sender == btnAddRLLevel)
                btnAddRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if (sender == btnSubstractRLLevel)
                btnSubstractRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            else if (sender == btnAddRRLevel)
                btnAddRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if (sender == btnSubstractRRLevel)
                btnSubstractRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            else if (sender == btnAddWooferLevel)
                btnAddWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            else if (sender == btnSubstractWooferLevel)
                btnSubstractWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
         }

        /// <summary>
        /// Sets the pressed look for one step button. It uses the same else-if order and the same
        /// sender-to-image pairing as ChangeButtonColorToNormal, with Down resources in place of
        /// Normal ones. Calling it and then ChangeButtonColorToNormal with the same sender returns
        /// that button, and for a distance button its speaker icon, to the released look. A sender
        /// matching no field changes nothing.
        /// </summary>
        private void ChangeButtonColorToDown(object sender)
        {
            // For example, btnAddFLDistance gets the pressed plus image and imgSpeakerFrontLeft
            // gets its pressed front-left image. The minus button of the same channel sets the
            // same icon image, so the icon looks pressed whichever button of the pair is held.
            if (sender == btnAddFLDistance)
            {
                btnAddFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
            }
            else if (sender == btnSubstractFLDistance)
            {
                btnSubstractFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
            }
            else if (sender == btnAddFRDistance)
            {
                btnAddFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
            }
            else if (sender == btnSubstractFRDistance)
            {
                btnSubstractFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
            }
            else if (sender == btnAddFCtrDistance)
            {
                btnAddFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
            }
            else if (sender == btnSubstractFCtrDistance)
            {
                btnSubstractFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
            }
            else if (sender == btnAddSLDistance)
            {
                // The pairing of buttons to icons here must match the one in
                // ChangeButtonColorToNormal, or the icon would be left in its pressed look after
                // release.
                btnAddSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
            }
            else if (sender == btnSubstractSLDistance)
            {
                btnSubstractSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
            }
            else if (sender == btnAddSRDistance)
            {
                btnAddSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
            }
            else if (sender == btnSubstractSRDistance)
            {
                btnSubstractSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
            }
            else if (sender == btnAddRLDistance)
            {
                btnAddRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
            }
            else if (sender == btnSubstractRLDistance)
            {
                btnSubstractRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
            }
            else if (sender == btnAddRRDistance)
            {
                btnAddRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
            }
            else if (sender == btnSubstractRRDistance)
            {
                btnSubstractRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
            }

            else if (sender == btnAddFLLevel)
                btnAddFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractFLLevel)
                btnSubstractFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            else if (sender == btnAddFRLevel)
                btnAddFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown"); 
           else if (sender == btnSubstractFRLevel)
                btnSubstractFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            else if (sender == btnAddFCtrLevel)
                btnAddFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractFCtrLevel)
                btnSubstractFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            else if (sender == btnAddSLLevel)
                btnAddSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractSLLevel)
                btnSubstractSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            else if (sender == btnAddSRLevel)
                btnAddSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractSRLevel)
                btnSubstractSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            else if (sender == btnAddRLLevel)
                btnAddRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractRLLevel)
                btnSubstractRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            else if (sender == btnAddRRLevel)
                btnAddRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractRRLevel)
                btnSubstractRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            else if (sender == btnAddWooferLevel)
                btnAddWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            else if (sender == btnSubstractWooferLevel)
                btnSubstractWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
        }

        /// <summary>
        /// Mouse-down handler for the step buttons. It does not call ChangeButtonColorToDown.
        /// Instead it repeats the same assignments inline, so a change to an image pairing has to
        /// be made here as well. It does not mark the event as handled.
        /// </summary>
        private void ControlMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Both shared fields are reset before the thread starts. Code that reads them during
            // this press therefore sees zero hold time and a held button rather than what the
            // previous press left behind. If these lines were moved below Start, the new thread
            // could read stale values.
            HoldMilliseconds = 0;
            // The false value marks the button as held for this press. Nothing in this handler
            // sets it back to true.
            isMouseUp = false;

             // These are plain if statements, not an else-if chain. Each comparison runs on every
             // press, but for a given sender the images set are the same as in
             // ChangeButtonColorToDown.
             if (sender == btnAddFLDistance)
            {
                btnAddFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
            }
            if (sender == btnSubstractFLDistance)
            {
                btnSubstractFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
            }
            if (sender == btnAddFRDistance)
            {
                btnAddFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
            }
            if (sender == btnSubstractFRDistance)
            {
                btnSubstractFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
            }
            // Front centre uses the FCtr buttons and the Ctr speaker resources, as in the two
            // helper methods.
            if (sender == btnAddFCtrDistance)
            {
                btnAddFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
            }
            if (sender == btnSubstractFCtrDistance)
            {
                btnSubstractFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");

            }
            if (sender == btnAddSLDistance)
            {
                // Side and rear distance buttons pair with the middle and back speaker icons in
                // the same way as in the helpers.
                btnAddSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
            }
            if (sender == btnSubstractSLDistance)
            {
                btnSubstractSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
            }
            if (sender == btnAddSRDistance)
            {
                btnAddSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown"); 
            }
            if (sender == btnSubstractSRDistance)
            {
                btnSubstractSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
            }
            if (sender == btnAddRLDistance)
            {
                btnAddRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
            }
            if (sender == btnSubstractRLDistance)
            {
                btnSubstractRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
            }
            if (sender == btnAddRRDistance)
            {
                btnAddRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
            }
            if (sender == btnSubstractRRDistance)
            {
                btnSubstractRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
            }

            // Level buttons switch only their own plus or minus image. No speaker icon changes for
            // them.
            if (sender == btnAddFLLevel)
                btnAddFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            if (sender == btnSubstractFLLevel)
                btnSubstractFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            if (sender == btnAddFRLevel)
                btnAddFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            if (sender == btnSubstractFRLevel)
                btnSubstractFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            if (sender == btnAddFCtrLevel)
                btnAddFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            if (sender == btnSubstractFCtrLevel)
                btnSubstractFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            if (sender == btnAddSLLevel)
                btnAddSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            if (sender == btnSubstractSLLevel)
                btnSubstractSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            if (sender == btnAddSRLevel)
                btnAddSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            if (sender == btnSubstractSRLevel)
                btnSubstractSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            if (sender == btnAddRLLevel)
                btnAddRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            if (sender == btnSubstractRLLevel)
                btnSubstractRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            if (sender == btnAddRRLevel)
                btnAddRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            if (sender == btnSubstractRRLevel)
                btnSubstractRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");
            // The woofer appears only among the level buttons, so pressing it changes just its own
            // image.
            if (sender == btnAddWooferLevel)
                btnAddWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusDown");
            if (sender == btnSubstractWooferLevel)
                btnSubstractWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusDown");

            // A new thread is created on every press and stored in this field, overwriting the
            // previous reference, so the field holds only the thread from the most recent press.
            // The thread is started for every sender, including level buttons and senders that
            // matched none of the tests above.
            ThreadMouseDownIncreaseDistance = new Thread(new ParameterizedThreadStart(ThreadMouseDownIncreaseDistanceRun));
            // Start hands the sender to ThreadMouseDownIncreaseDistanceRun as its object
            // parameter, so the thread method receives the control that was pressed. The images
            // are set before this call, so the pressed look is already in place when the thread
            // begins.
            ThreadMouseDownIncreaseDistance.Start(sender);
        }
    }
}
