/*
 * Provides a bindable feature item and an observable collection that builds a feature-page list
 * from one of four fixed id arrays and animates the items' visibility. Setting FeaturesListType
 * selects the array. InitializeFeatures then rebuilds the collection from it, while RefreshList
 * adds or removes single items in place; both keep only ids for which MeltazoUtil.HasFeaturesPage
 * is true. ShowAllFeatures and HideAllFeatures run a 50 ms DispatcherTimer that reveals items
 * front to back or collapses them back to front, raising an event each tick that passes true only
 * when the pass ends. A busy flag makes a start request during a running pass do nothing.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.ComponentModel;

namespace Meltazo
{
    /// <summary>
    /// Item shown in a feature list. Title and FeatureVisibility raise PropertyChanged so bound
    /// views update, while the id is fixed at construction.
    /// </summary>
    public class MeltazoFeaturesObject : INotifyPropertyChanged
    {
        MeltazoFeaturesID _featureid;
        string _title;
        Visibility _featurevisibility;

        public MeltazoFeaturesObject(MeltazoFeaturesID AID, string ATitle, Visibility AInitialVisibility)
        {
            _featureid = AID;
            _title = ATitle;
            _featurevisibility = AInitialVisibility;
        }

        /// <summary>
        /// Read-only; AddMeltazoObject and RemoveMeltazoObject find items by this id.
        /// </summary>
        public MeltazoFeaturesID ID
        {
            get { return this._featureid; }
        }
        public string Title
        {
            get { return this._title; }
            set
            {
                this._title = value;
                // Notifies even when the new value equals the old one.
                this.OnPropertyChanged("Title");
            }
        }
        public Visibility FeatureVisibility
        {
            get { return this._featurevisibility; }
            set
            {
                this._featurevisibility = value;
                this.OnPropertyChanged("FeatureVisibility");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string info)
        {
            if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }

    public class MeltazoFeaturesList : ObservableCollection<MeltazoFeaturesObject>
    {
        public event HideFeatureEventHandler OnShowFeature;
        public event HideFeatureEventHandler OnHideFeature;

        public static int TotalMeltazoFeaturesPage = 18;
        /// <summary>
        /// Steps the show and hide passes one item per tick. It is created in the constructor but
        /// started only by ShowAllFeatures or HideAllFeatures.
        /// </summary>
        private DispatcherTimer ShowHideTimer;
        /// <summary>
        /// True during a show pass and false during a hide pass.
        /// </summary>
        private bool TimerToShowOrHide = false;
        /// <summary>
        /// In a show pass it counts up and points one past the item to reveal; in a hide pass it
        /// counts down from the last index.
        /// </summary>
        private int TimerCurrentIndex = 0;

        // features sequence follows initialize feature sequence
        private MeltazoFeaturesID[] PlaybackFeaturesIDList = new MeltazoFeaturesID[]{
            MeltazoFeaturesID.THXTruStudioPro,
            MeltazoFeaturesID.ScoutMode,
            MeltazoFeaturesID.SpeakerHeadphone,
            MeltazoFeaturesID.Cinematic,
            MeltazoFeaturesID.Equalizer,
            MeltazoFeaturesID.Karaoke,
            MeltazoFeaturesID.JackSetup,
            MeltazoFeaturesID.EAXReverb };

        private MeltazoFeaturesID[] RecordingFeaturesIDList = new MeltazoFeaturesID[]{
            MeltazoFeaturesID.MicLineIn };
        /// <summary>
        /// This array is empty, so selecting the device list makes InitializeFeatures produce an
        /// empty collection.
        /// </summary>
        private MeltazoFeaturesID[] DeviceFeaturesIDList = new MeltazoFeaturesID[]{
        };
        /// <summary>
        /// Includes Mixer and pages that the playback and recording arrays lack.
        /// </summary>
        private MeltazoFeaturesID[] AllFeaturesIDList = new MeltazoFeaturesID[]{
            // features sequence for all features list needs not to follow 'initialize all features' sequence
            MeltazoFeaturesID.THXTruStudioPro,
            MeltazoFeaturesID.MicLineIn,
            MeltazoFeaturesID.ScoutMode,
            MeltazoFeaturesID.SpeakerHeadphone,
            MeltazoFeaturesID.Cinematic,
            MeltazoFeaturesID.Mixer,
            MeltazoFeaturesID.Equalizer,
            MeltazoFeaturesID.Karaoke,
            MeltazoFeaturesID.JackSetup,
            MeltazoFeaturesID.EAXReverb,
            MeltazoFeaturesID.AdvanceFeatures,
            MeltazoFeaturesID.SBUpgradePage,
            MeltazoFeaturesID.SBGamingPage };

        /// <summary>
        /// Starts empty, so InitializeFeatures or RefreshList before FeaturesListType is set yields
        /// no items.
        /// </summary>
        private MeltazoFeaturesID[] CurrentFeaturesList = new MeltazoFeaturesID[]{};
        
        /// <summary>
        /// Set when a pass starts and cleared on its final tick; while set, ShowAllFeatures and
        /// HideAllFeatures return at once.
        /// </summary>
        bool TimerBusy = false;

        public MeltazoFeaturesList()
        {
            ShowHideTimer = new DispatcherTimer();
            ShowHideTimer.Tick += new EventHandler(ShowHideTimer_Tick);
            ShowHideTimer.Interval = TimeSpan.FromMilliseconds(50);
        }

        /// <summary>
        /// Write-only. It only swaps the source array and does not touch the collection, so call
        /// InitializeFeatures or RefreshList afterwards.
        /// </summary>
        public MeltazoFeaturesListType FeaturesListType
        {
            set
            {            
                switch (value)
                {
                    case MeltazoFeaturesListType.AllFeaturesList:
                        CurrentFeaturesList = AllFeaturesIDList;
                        break;
                    case MeltazoFeaturesListType.PlaybackFeaturesList:
                        CurrentFeaturesList = PlaybackFeaturesIDList;
                        break;
                    case MeltazoFeaturesListType.RecordingFeaturesList:
                        CurrentFeaturesList = RecordingFeaturesIDList;
                        break;
                    case MeltazoFeaturesListType.DeviceFeaturesList:
                        CurrentFeaturesList = DeviceFeaturesIDList;
                        break;
                    // Any unrecognised list type falls back to the full list.
                    default: CurrentFeaturesList = AllFeaturesIDList; break;
                }
            }         
        }

        public MeltazoFeaturesID[] FeaturesList
        {
            // Returns the selected array itself, which can include ids that have no item in the
            // collection.
            get { return CurrentFeaturesList; }
        }

        public void InitializeFeatures(Visibility AItemInitialVisibility)
        {
            // Items are added in array order after the reset.
            this.ClearItems();
            for (int i = 0; i < CurrentFeaturesList.Length; i++)
            {
                MeltazoFeaturesID tmpFeatureID = CurrentFeaturesList[i];
                if (MeltazoUtil.HasFeaturesPage(tmpFeatureID))
                {
                    this.Add(CreateMeltazoObject(tmpFeatureID, AItemInitialVisibility));
                }
            }
        }

        public void ClearAllFeatures()
        {
            this.ClearItems();
        }

        /// <summary>
        /// Unlike InitializeFeatures, existing items and their current visibility are kept. Only
        /// newly added ids receive AItemInitialVisibility.
        /// </summary>
        public void RefreshList(Visibility AItemInitialVisibility)
        {
            for (int i = 0; i < CurrentFeaturesList.Length; i++)
            {
                MeltazoFeaturesID tmpFeatureID = CurrentFeaturesList[i];
                if (MeltazoUtil.HasFeaturesPage(tmpFeatureID))
                {
                    AddMeltazoObject(tmpFeatureID, AItemInitialVisibility);
                }
                else
                    RemoveMeltazoObject(tmpFeatureID);
            }
        }

        public void HideAllFeatures()
        {
            if (TimerBusy) return;
            TimerBusy = true;
            TimerToShowOrHide = false;
            // With an empty collection this is -1, so the first tick stops the timer and reports
            // completion.
            TimerCurrentIndex = this.Items.Count - 1;
            ShowHideTimer.Start();
        }

        public void ShowAllFeatures()
        {
            if (TimerBusy) return;
            TimerBusy = true;
            TimerToShowOrHide = true;
            // With 3 items, ticks 1 to 3 reveal items 0, 1 and 2. Tick 4 sees 4 > 3, stops the
            // timer and raises OnShowFeature with true, so n items take n + 1 ticks.
            TimerCurrentIndex = 0;
            ShowHideTimer.Start();
        }

        private void ShowHideTimer_Tick(object sender, EventArgs e)
        {
            if (TimerToShowOrHide)
            {
                TimerCurrentIndex++;
                if (TimerCurrentIndex > this.Items.Count)
                {
                    ShowHideTimer.Stop();
                    TimerBusy = false;
                    // TimerBusy is cleared before the final event, so a handler can start another
                    // pass.
                    if (OnShowFeature != null) OnShowFeature(this, true);
                }
                else
                {
                    if (TimerCurrentIndex > 0) this.Items[TimerCurrentIndex - 1].FeatureVisibility = Visibility.Visible;
                    if (OnShowFeature != null) OnShowFeature(this, false);
                }
            }
            else
            {
                // With 3 items, ticks 1 to 3 collapse items 2, 1 and 0. The third tick also drops
                // the index to -1 and finishes, so n items take n ticks.
                if (TimerCurrentIndex >= 0) this.Items[TimerCurrentIndex].FeatureVisibility = Visibility.Collapsed;
                TimerCurrentIndex--;
                if (TimerCurrentIndex < 0)
                {
                    ShowHideTimer.Stop();
                    TimerBusy = false;
                    if (OnHideFeature != null) OnHideFeature(this, true);
                }
                else
                {
                    if (OnHideFeature != null) OnHideFeature(this, false);
                }
            }
        }

        private void RemoveMeltazoObject(MeltazoFeaturesID AID)
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                if (this.Items[i].ID == AID)
                {
                    // Only the first match is removed, which relies on ids being unique in the
                    // collection.
                    this.RemoveAt(i);
                    return;
                }
            }
        }

        private void AddMeltazoObject(MeltazoFeaturesID AID, Visibility AInitialVisibility)
        {
            bool ItemExisted = false;
            // Defaults to appending when no item has a greater id.
            int Index = this.Items.Count;
            for (int i = 0; i < this.Items.Count; i++)
            {
                if (this.Items[i].ID == AID)
                {
                    ItemExisted = true;
                    break;
                }
                // returns the position to insert
                if (this.Items[i].ID > AID)
                {
                    // Inserts before the first item whose id compares greater by enum value. For
                    // example, if B lies between A and C, adding B to [A, C] puts it at index 1.
                    // The id is compared only against items checked before that point.
                    Index = i;
                    break;
                }
            }
            // Ids already present are left alone, so repeated RefreshList calls add no duplicates.
            if (!ItemExisted) this.Insert(Index, CreateMeltazoObject(AID, AInitialVisibility));
        }

        private MeltazoFeaturesObject CreateMeltazoObject(MeltazoFeaturesID AID, Visibility AInitialVisibility)
        {
            string tmpName = "";
            switch (AID)
            {
                case MeltazoFeaturesID.THXTruStudioPro: tmpName = MeltazoUtil.GetResourceString("resStrFtTHXTruStudioPro"); break;
                case MeltazoFeaturesID.ScoutMode: tmpName = MeltazoUtil.GetResourceString("resStrFtScoutMode"); break;
                case MeltazoFeaturesID.MicLineIn: tmpName = MeltazoUtil.GetResourceString("resStrFtMicLineIn"); break;
                case MeltazoFeaturesID.SpeakerHeadphone: tmpName = MeltazoUtil.GetResourceString("resStrFtSpeakerHp"); break;
                case MeltazoFeaturesID.Cinematic: tmpName = MeltazoUtil.GetResourceString("resStrFtCinematic"); break;
                case MeltazoFeaturesID.Mixer: tmpName = MeltazoUtil.GetResourceString("resStrFtMixer"); break;
                case MeltazoFeaturesID.Equalizer: tmpName = MeltazoUtil.GetResourceString("resStrFtEqualizer"); break;
                case MeltazoFeaturesID.Karaoke: tmpName = MeltazoUtil.GetResourceString("resStrFtKaraoke"); break;
                case MeltazoFeaturesID.EAXReverb: tmpName = MeltazoUtil.GetResourceString("resStrFtEAXEffects"); break;
                case MeltazoFeaturesID.JackSetup: tmpName = MeltazoUtil.GetResourceString("resStrFtJackSetup"); break;
                case MeltazoFeaturesID.AdvanceFeatures: tmpName = MeltazoUtil.GetResourceString("resStrFtAdvance"); break;
                case MeltazoFeaturesID.SBUpgradePage: tmpName = MeltazoUtil.GetResourceString("resStrFtSBUpgrade"); break;
                case MeltazoFeaturesID.SBGamingPage: tmpName = MeltazoUtil.GetResourceString("resStrFtSBGaming"); break;
                // Any id without a case here gets the generic unknown title.
                default: tmpName = MeltazoUtil.GetResourceString("resStrUnknown"); break;
            }
            return new MeltazoFeaturesObject(AID, tmpName, AInitialVisibility);
        }

    }
}
