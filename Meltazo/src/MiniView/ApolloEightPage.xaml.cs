namespace Meltazo
{
    /// <summary>
    /// Mini view of the Apollo 8 product: THX TruStudio Pro and its five effects switched on or off
    /// </summary>
    public partial class ApolloEightPage : MiniviewFeaturePage
    {
        public ApolloEightPage(MeltazoControl ACtrl) : base(ACtrl)
        {
            InitializeComponent();
        }

        public void InitializeTHXLightFeature()
        {
            UpdateSwitches(panelTHX);
        }

        // AID: the control the device reports changed; the switches are few, so all are read again
        public void RefreshApolloEightPage(MeltazoControlID AID)
        {
            UpdateSwitches(panelTHX);
        }

        public void EnableControls(bool AEnable)
        {
            // Disabling the panel also disables every switch in it, because WPF children inherit
            // IsEnabled from their parent.
            panelTHX.IsEnabled = AEnable;
        }
    }
}
