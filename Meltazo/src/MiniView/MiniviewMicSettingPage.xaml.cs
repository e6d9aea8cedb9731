namespace Meltazo
{
    /// <summary>
    /// Mini view page of the microphone effects, switched on or off
    /// </summary>
    public partial class MiniviewMicSettingPage : MiniviewFeaturePage
    {
        public MiniviewMicSettingPage(MeltazoControl ACtrl) : base(ACtrl)
        {
            InitializeComponent();
            // Loaded fires each time the page is put back into the frame, so the switches show
            // current values after every navigation.
            Loaded += delegate { Refresh(); };
        }

        public void Refresh()
        {
            UpdateSwitches(panelMic);
        }
    }
}
