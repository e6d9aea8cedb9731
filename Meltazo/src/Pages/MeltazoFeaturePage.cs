/*
 * Builds a feature page as a list of rows, one per MeltazoControlID, and keeps each row in step
 * with the device through MalCtrl. Subclass constructors call AddCheckBox, AddSlider, AddChoice or
 * AddRow. Each of these appends the row to the panel and records its IDs and its Initialize and
 * Update delegates. On the first Loaded, or on ResetPage(true), InitializePage refreshes every
 * row. After that, UpdateFeature refreshes only the rows whose ID, list ID or enabling ID changed,
 * and it does so only for this page's group. bUpdateUI is set while values are written into the
 * controls, so their change handlers don't send those values straight back to the device.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Base of the feature pages built in code: one row per MeltazoControlID of the page's group,
    /// each row read from and written to the device through MeltazoControl
    /// </summary>
    public class MeltazoFeaturePage : MeltazoPage
    {
        /// <summary>
        /// Initialize and Update callbacks of a row, run by UpdateRow.
        /// </summary>
        protected delegate void RowFunction();
        /// <summary>
        /// Fills a choice row's item list; AddChoice runs it each time the row is initialized.
        /// </summary>
        protected delegate void ChoiceListFunction(ItemCollection AItems);

        /// <summary>
        /// A row's IDs decide which changes refresh it. Row is the element placed on the page; Ctrl
        /// is the control that gets enabled or disabled.
        /// </summary>
        private class PageRow
        {
            public MeltazoControlID ID;
            public MeltazoControlID ListID;     // the list the row's choices come from
            public MeltazoControlID EnableID;   // the on/off feature the row's control follows
            public FrameworkElement Row;
            public Control Ctrl;
            public RowFunction Initialize;
            public RowFunction Update;
        }

        protected MeltazoControl MalCtrl;
        protected StackPanel spnlPage = new StackPanel();
        /// <summary>
        /// Protected so that subclasses refreshing their own controls can block their handlers in
        /// the same way.
        /// </summary>
        protected bool bUpdateUI = false;
        /// <summary>
        /// True until the page has been initialized. ResetPage(false) sets it again, so the next
        /// Loaded reads everything anew and updates arriving in the meantime are skipped.
        /// </summary>
        private bool bFirstLaunch = true;
        private MeltazoGroupID PageGroupID;
        private List<PageRow> RowList = new List<PageRow>();

        public MeltazoFeaturePage(MeltazoControl ACtrl, MeltazoGroupID AGroupID)
        {
            MalCtrl = ACtrl;
            PageGroupID = AGroupID;
            spnlPage.Margin = new Thickness(10);
            Content = new ScrollViewer() { Content = spnlPage, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Loaded += new RoutedEventHandler(FeaturePg_Loaded);
        }

        #region Overload method of MeltazoPage
        /// <summary>
        /// AUpdateNow true re-reads all rows at once; false defers the read to the next Loaded.
        /// </summary>
        public override void ResetPage(bool AUpdateNow)
        {
            if (AUpdateNow)
            {
                bFirstLaunch = false;
                InitializePage();
            }
            else
                bFirstLaunch = true;
        }

        public void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
            if (AGroupID != PageGroupID)
                return;

            // Nothing is refreshed before the first full initialization, since that initialization
            // reads every row anyway.
            if (bFirstLaunch)
            {
                Util.PrintDebug(GetType().Name + ": Do not need to update");
                return;
            }

            bUpdateUI = true;
            UpdatePageFeature(AID);
            bUpdateUI = false;
        }
        #endregion

        private void FeaturePg_Loaded(object sender, RoutedEventArgs e)
        {
            if (bFirstLaunch)
            {
                bFirstLaunch = false;
                InitializePage();
            }
        }

        /// <summary>
        /// Rows are refreshed in the order they were added, which is also their order on the page.
        /// </summary>
        protected virtual void InitializePage()
        {
            bUpdateUI = true;
            for (int i = 0; i < RowList.Count; i++)
                UpdateRow(RowList[i]);
            bUpdateUI = false;
        }

        protected virtual void UpdatePageFeature(MeltazoControlID AID)
        {
            for (int i = 0; i < RowList.Count; i++)
            {
                // A row also follows its choice list and its enabling feature. For example, a
                // change of MicEqEnable refreshes the MicEqEnable checkbox, the MicEq preset row
                // and all eight band sliders.
                if (RowList[i].ID == AID || RowList[i].ListID == AID || RowList[i].EnableID == AID)
                    UpdateRow(RowList[i]);
            }
        }

        private void UpdateRow(PageRow ARow)
        {
            MeltazoUtil.ValidateControl(ARow.ID, ARow.Row);
            // The visibility is read after MeltazoUtil.ValidateControl has had the row, and a row
            // that isn't visible is neither filled nor read.
            if (ARow.Row.Visibility != Visibility.Visible)
                return;

            // Initialize runs before Update, so a slider has its range and a choice box has its
            // items before the value is set.
            if (ARow.Initialize != null) ARow.Initialize();
            ARow.Update();
            // The control is enabled from the value of the feature it follows, read through
            // MeltazoUtil.UpdateFeatureValue.
            if (ARow.EnableID != MeltazoControlID.Invalid)
                ARow.Ctrl.IsEnabled = MeltazoUtil.UpdateFeatureValue(ARow.EnableID, ARow.Ctrl);
        }

        #region Rows
        protected void AddRow(MeltazoControlID AID, MeltazoControlID AListID, MeltazoControlID AEnableID,
                              FrameworkElement ARow, Control ACtrl, RowFunction AInitialize, RowFunction AUpdate)
        {
            RowList.Add(new PageRow() { ID = AID, ListID = AListID, EnableID = AEnableID, Row = ARow, Ctrl = ACtrl,
                                        Initialize = AInitialize, Update = AUpdate });
            // Only rows added here are refreshed; elements a subclass puts straight into spnlPage
            // must be refreshed by that subclass.
            spnlPage.Children.Add(ARow);
        }

        // A row of a title and its control; the title is the string resource AResourceKey
        protected static Grid TitledRow(string AResourceKey, UIElement ACtrl)
        {
            // A fixed 200 px title column lines up the controls of all rows.
            Grid gridRow = new Grid() { Margin = new Thickness(0, 2, 0, 2) };
            gridRow.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(200) });
            gridRow.ColumnDefinitions.Add(new ColumnDefinition());
            Label lblTitle = new Label();
            lblTitle.SetResourceReference(ContentControl.ContentProperty, AResourceKey);
            Grid.SetColumn(ACtrl, 1);
            gridRow.Children.Add(lblTitle);
            gridRow.Children.Add(ACtrl);
            return gridRow;
        }

        protected static string ControlTitleKey(MeltazoControlID AID)
        {
            // For example, MicEqEnable gives the resource key resStrCtrlMicEqEnable.
            return "resStrCtrl" + AID.ToString();
        }

        protected CheckBox AddCheckBox(MeltazoControlID AID)
        {
            CheckBox ckbox = new CheckBox() { Margin = new Thickness(5, 4, 0, 4) };
            ckbox.SetResourceReference(ContentControl.ContentProperty, ControlTitleKey(AID));
            // Click is raised only by the user, not when Update sets IsChecked, so this handler
            // needs no bUpdateUI check.
            ckbox.Click += delegate { MalCtrl.SetParamBool(AID, ckbox.IsChecked == true); };
            AddRow(AID, MeltazoControlID.Invalid, MeltazoControlID.Invalid, ckbox, ckbox, null,
                   delegate { MeltazoUtil.UpdateCheckboxValue(AID, ckbox); });
            return ckbox;
        }

        // AIndex: the value is a whole number (an index or a mode) rather than a level
        protected CTSlider AddSlider(MeltazoControlID AID, MeltazoControlID AEnableID, bool AIndex)
        {
            CTSlider sldr = new CTSlider();
            sldr.ValueChanged += delegate
            {
                // Update assigns Value, which raises ValueChanged, so writes are skipped while the
                // UI is being refreshed.
                if (bUpdateUI) return;
                // Index values are rounded to the nearest whole number, for example 2.6 becomes 3.
                if (AIndex) MalCtrl.SetParamInt(AID, (uint)Math.Round(sldr.Value));
                else MalCtrl.SetParamDouble(AID, sldr.Value);
            };
            AddRow(AID, MeltazoControlID.Invalid, AEnableID, TitledRow(ControlTitleKey(AID), sldr), sldr,
                   delegate { MeltazoUtil.InitializeSlider(AID, sldr); },
                   delegate
                   {
                       double dValue;
                       uint uiValue;
                       // If the device read fails, the slider shows 0.
                       if (AIndex) sldr.Value = MalCtrl.GetParamInt(AID, out uiValue) ? uiValue : 0;
                       else sldr.Value = MalCtrl.GetParamDouble(AID, out dValue) ? dValue : 0;
                   });
            return sldr;
        }

        // APreset: AID is an active preset (of the preset list AListID) rather than a setting
        protected ComboBox AddChoice(MeltazoControlID AID, MeltazoControlID AListID, MeltazoControlID AEnableID,
                                     bool APreset, ChoiceListFunction AFillChoices)
        {
            ComboBox cbox = new ComboBox();
            cbox.SelectionChanged += delegate
            {
                // SelectedItem is null while the items are rebuilt or after Update clears the
                // selection, and nothing is sent then.
                if (bUpdateUI || cbox.SelectedItem == null) return;
                // The item's Tag holds the uint that AddChoiceItem boxed, and that value is what
                // gets written.
                SetChoice(AID, (uint)((ComboBoxItem)cbox.SelectedItem).Tag, APreset);
            };
            AddRow(AID, AListID, AEnableID, TitledRow(ControlTitleKey(AID), cbox), cbox,
                   delegate
                   {
                       // The choice list is rebuilt on every initialization, so it picks up a
                       // changed device list.
                       cbox.Items.Clear();
                       AFillChoices(cbox.Items);
                   },
                   delegate
                   {
                       uint uiValue;
                       bool bHasValue = APreset ? MalCtrl.GetActivePreset(AID, out uiValue) : MalCtrl.GetParamInt(AID, out uiValue);
                       // The selection is cleared first. If the read fails or no item's Tag
                       // matches, the box shows no choice; if several items match, the last one
                       // wins.
                       cbox.SelectedIndex = -1;
                       foreach (ComboBoxItem cboxItem in cbox.Items)
                       {
                           if (bHasValue && (uint)cboxItem.Tag == uiValue) cbox.SelectedItem = cboxItem;
                       }
                   });
            return cbox;
        }

        /// <summary>
        /// Virtual so that a page can wrap a device write with steps of its own.
        /// </summary>
        protected virtual void SetChoice(MeltazoControlID AID, uint AValue, bool APreset)
        {
            if (APreset) MalCtrl.SetActivePreset(AID, AValue);
            else MalCtrl.SetParamInt(AID, AValue);
        }

        protected static void AddChoiceItem(ItemCollection AItems, uint AValue, string AName)
        {
            AItems.Add(new ComboBoxItem() { Content = AName, Tag = AValue });
        }

        // Choices named by the members of AEnumType: eLineMicConfig_Mic is the string resStrChoiceMic
        protected ComboBox AddEnumChoice(MeltazoControlID AID, Type AEnumType)
        {
            return AddChoice(AID, MeltazoControlID.Invalid, MeltazoControlID.Invalid, false, delegate(ItemCollection AItems)
            {
                // The resource key comes from the member name after its first underscore; a name
                // with no underscore is used whole.
                foreach (object AValue in Enum.GetValues(AEnumType))
                {
                    string sName = AValue.ToString();
                    AddChoiceItem(AItems, Convert.ToUInt32(AValue),
                                  MeltazoUtil.GetResourceString("resStrChoice" + sName.Substring(sName.IndexOf('_') + 1)));
                }
            });
        }

        // The presets the device lists for AListID; preset 0 is the user's own (custom) setting
        protected ComboBox AddPresetChoice(MeltazoControlID AID, MeltazoControlID AListID, MeltazoControlID AEnableID)
        {
            return AddChoice(AID, AListID, AEnableID, true, delegate(ItemCollection AItems)
            {
                // The microphone page reads presets from the recording device; every other page
                // reads them from the playback device.
                SoundCoreObject AScObject = (PageGroupID == MeltazoGroupID.MicrophoneLineIn) ?
                                            MalCtrl.GetCurrentRecordingSoundcoreObject() : MalCtrl.GetCurrentPlaybackSoundcoreObject();
                List<stEnumPresetData> APresetList = new List<stEnumPresetData>();

                // Custom is always the first item and has the value 0, even when the device lists
                // no presets.
                AddChoiceItem(AItems, 0, MeltazoUtil.GetResourceString("resStrCustom"));
                if (AScObject != null && AScObject.GetPresetList(AListID, APresetList))
                {
                    for (int i = 0; i < APresetList.Count; i++)
                    {
                        int APresetID = (int)APresetList[i].presetInfo.presetId;
                        string APresetName = Util.ConvertToUnicodeString(APresetList[i].presetInfo.presetName);
                        // Standard presets get their displayed name from MeltazoUtil by ID; the
                        // other presets keep the name the device gives.
                        if (APresetList[i].presetInfo.presetType == etPresetType.ePresetType_Standard)
                        {
                            // the microphone equalizer's one factory preset is Flat, numbered as the equalizer's
                            if (AID == MeltazoControlID.EqualizerActivePreset || AID == MeltazoControlID.MicEqActivePreset) APresetName = MeltazoUtil.GetEqualizerFactoryPresetName(APresetID);
                            else if (AID == MeltazoControlID.MicVoiceFXActivePreset) APresetName = MeltazoUtil.GetVoiceFXFactoryPresetName(APresetID);
                            else if (AID == MeltazoControlID.EAX3ActivePreset) APresetName = MeltazoUtil.GetEAXFactoryPresetName(APresetID);
                        }
                        // A listed preset 0 is skipped, since Custom already stands for 0.
                        if (APresetID != 0) AddChoiceItem(AItems, (uint)APresetID, APresetName);
                    }
                }
            });
        }
        #endregion
    }
}
