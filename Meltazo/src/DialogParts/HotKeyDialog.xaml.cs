/*
 * Lets the user view and edit the keyboard shortcuts of one endpoint ID and saves them through
 * HotKeyMgr. UpdateHotKey stores the endpoint, loads its shortcuts into a collection of
 * HotKeyObject rows bound to the list view, and shows the window modally. Key presses in a row's
 * text box become Win32-style modifier flags plus a virtual-key code on the row whose index
 * matches the box's Tag. Save sends only complete rows to HotKeyMgr.SetHotKeyList and reports
 * entries that failed to register. On failure the rows are reloaded from the manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for HotKeyDialog.xaml
    /// </summary>
    public partial class HotKeyDialog : Window
    {
        /// <summary>
        /// Rows shown in lvHotKeyList. Each row's Index equals its position here, and the key
        /// handlers compare that against a text box's Tag to find the row.
        /// </summary>
        private ObservableCollection<HotKeyObject> HotKeyObjectList;
        /// <summary>
        /// Endpoint whose shortcuts are being edited. UpdateHotKey sets it, and save, refresh,
        /// unbind and the placeholder rows all use it.
        /// </summary>
        private string HotKeyEndpointID;


        public HotKeyDialog()
        {
            InitializeComponent();

            // The collection is created once and later only cleared and refilled, so the list
            // view's DataContext stays bound to the same instance.
            HotKeyObjectList = new ObservableCollection<HotKeyObject>();
            lvHotKeyList.DataContext = HotKeyObjectList;
        }

        /// <summary>
        /// Returns true only when Save succeeded and set DialogResult to true. Cancel or closing
        /// the window gives false.
        /// </summary>
        public bool UpdateHotKey(string AEndpointID)
        {
            // Must be assigned before RefreshHotKeyList, because the placeholder rows take their
            // EndpointID from this field rather than from the argument.
            HotKeyEndpointID = AEndpointID;
            RefreshHotKeyList(AEndpointID);
            return this.ShowDialog() == true;
        }

        /// <summary>
        /// Each HotKeyInfo from HotKeyMgr is copied into a new object, so edits made in the dialog
        /// change only the copies. Afterwards the rows for ScoutModeOn and ScoutModeOff are
        /// guaranteed to exist, and the enable checkbox is set.
        /// </summary>
        public void RefreshHotKeyList(string AEndpointID)
        {
            HotKeyObjectList.Clear();


            List<HotKeyInfo> list = new List<HotKeyInfo>();
            HotKeyMgr.GetHotKeyList(AEndpointID, list);
            // Records which of the two scout-mode tasks came back, so a placeholder row is added
            // only for a missing one.
            bool scoutModeOnReady = false;
            bool scoutModeOffReady = false;

            for (int i=0; i<list.Count; i++)
            {
                if (list[i].TaskID == HotKeyTask.ScoutModeOn) scoutModeOnReady = true;
                else if (list[i].TaskID == HotKeyTask.ScoutModeOff) scoutModeOffReady = true;

                // Index is the count before adding, so the indexes run 0, 1, 2… in list order.
                HotKeyObjectList.Add(
                    new HotKeyObject(
                        HotKeyObjectList.Count, 
                        new HotKeyInfo()
                        {
                            TaskID = list[i].TaskID,
                            IsEnabled = list[i].IsEnabled,
                            ModifierKey = list[i].ModifierKey,
                            VirtualKey = list[i].VirtualKey,
                            RegisterResult = list[i].RegisterResult,
                            EndpointID = list[i].EndpointID,
                        }
                    )
                );
            }


            // Computed before the placeholders are added. The checkbox is ticked only if at least
            // one stored shortcut exists and none is disabled. For example, three rows with one
            // disabled leave it unticked, and an empty list also leaves it unticked.
            bool hasHotKey = HotKeyObjectList.Count > 0;
            bool hasHotKeyEnable = true;
            for (int i=0; i<HotKeyObjectList.Count; i++)
            {
                if(!HotKeyObjectList[i].HotKeyEnabled)
                {
                    hasHotKeyEnable = false;
                    break;
                }
            }

            // Placeholder with no ModifierKey or VirtualKey assigned and RegisterResult S_FALSE,
            // which HotKeyFontBrush shows in black.
            if(!scoutModeOnReady)
                HotKeyObjectList.Add(
                    new HotKeyObject(
                        HotKeyObjectList.Count,
                        new HotKeyInfo()
                        {
                            TaskID = HotKeyTask.ScoutModeOn,
                            IsEnabled = true,
                            RegisterResult = MeltazoLegacy.S_FALSE,
                            EndpointID = HotKeyEndpointID,
                        }
                    )
                );

            if (!scoutModeOffReady)
                HotKeyObjectList.Add(
                    new HotKeyObject(
                        HotKeyObjectList.Count,
                        new HotKeyInfo()
                        {
                            TaskID = HotKeyTask.ScoutModeOff,
                            IsEnabled = true,
                            RegisterResult = MeltazoLegacy.S_FALSE,
                            EndpointID = HotKeyEndpointID,
                        }
                    )
                );

            ckboxHotKeyEnable.IsChecked = hasHotKey && hasHotKeyEnable;
        }


        /// <summary>
        /// Only rows with both a modifier and a virtual key are sent, and each sent entry takes
        /// IsEnabled from the single checkbox. If no row is complete, all of the endpoint's
        /// shortcuts are unbound instead, and that call's result is returned.
        /// </summary>
        private bool CheckHotKeyList()
        {
            List<HotKeyInfo> hotkeyList = new List<HotKeyInfo>();
            for (int i=0; i<HotKeyObjectList.Count; i++)
            {
                if((HotKeyObjectList[i].HotKeyModifierKey != 0) && (HotKeyObjectList[i].HotKeyVirtualKey != 0))
                {
                    hotkeyList.Add(new HotKeyInfo()
                    {
                        EndpointID = HotKeyEndpointID,
                        IsEnabled = ckboxHotKeyEnable.IsChecked == true,
                        ModifierKey = HotKeyObjectList[i].HotKeyModifierKey,
                        VirtualKey = HotKeyObjectList[i].HotKeyVirtualKey,
                        TaskID = HotKeyObjectList[i].HotKeyTaskID,
                    });
                }
            }

            if (hotkeyList.Count > 0)
            {
                // After a successful call, RegisterResult on each submitted entry is checked. Any
                // value other than S_OK or S_FALSE counts as a failed registration.
                if(HotKeyMgr.SetHotKeyList(HotKeyEndpointID, hotkeyList))
                {
                    int FailedCount = 0;
                    string FailedKeyString = "";
                    for (int i = 0; i < hotkeyList.Count; i++)
                    {
                        if (hotkeyList[i].RegisterResult != MalConst.S_OK && hotkeyList[i].RegisterResult != MalConst.S_FALSE)
                        {
                            FailedCount++;
                            // Each failed sequence is appended with a trailing ", ". Two failures
                            // give "A, B, ", and removing the last two characters leaves "A, B".
                            FailedKeyString = FailedKeyString + hotkeyList[i].KeySequence + ", ";
                        }
                    }

                    if(FailedCount > 0)
                    {
                        // One failure and several failures use different message resources, and
                        // each takes the joined sequences as its format argument.
                        if(FailedCount == 1)
                        {
                            FailedKeyString = FailedKeyString.Remove(FailedKeyString.Length - 2);
                            MessageBox.Show(string.Format(MeltazoUtil.GetResourceString("resStrErrHotKeyFailed"), FailedKeyString), App.AppTitle);
                        }
                        else
                        {
                            FailedKeyString = FailedKeyString.Remove(FailedKeyString.Length - 2);
                            MessageBox.Show(string.Format(MeltazoUtil.GetResourceString("resStrErrMoreHotKeyFailed"), FailedKeyString), App.AppTitle);
                        }

                        // Returning false makes the Save handler reload the rows from HotKeyMgr
                        // instead of closing the window.
                        return false;
                    }

                    return true;
                }
                else return false;
            }
            else return HotKeyMgr.UnbindAllHotKey(HotKeyEndpointID);
        }
        private void gridDragMove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is started only on a single click, not on a double click.
            if (e.ClickCount <= 1) DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnHotKeySave_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes the modal window and makes UpdateHotKey return
            // true. Otherwise the rows are rebuilt from the manager so they show its current
            // state.
            if (CheckHotKeyList()) DialogResult = true;
            else RefreshHotKeyList(HotKeyEndpointID);
        }

        private void btnHotKeyCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The key event is marked handled so no text is typed into the box. The WPF modifier state
        /// is mapped to flags, and a press of only a modifier or a Windows key stores virtual key
        /// 0, leaving the row incomplete until a non-modifier key arrives.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (!(sender is TextBox)) return;
            e.Handled = true;

            // Fetch the actual shortcut key.
            Key key = (e.Key == Key.System ? e.SystemKey : e.Key);

            // Fetch the modifier keys. 
            uint modifierKeys = 0;
            if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                modifierKeys |= 2u;     // MOD_CONTROL
            }
            if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                modifierKeys |= 4u;     // MOD_SHIFT
            }
            if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Alt) != 0)
            {
                modifierKeys |= 1u;     // MOD_ALT
            }

            try
            {
                // The Tag must hold the row index as a boxed int. Any other Tag makes the cast
                // throw, the catch below absorbs the exception, and the row stays unchanged.
                int index = (int)(sender as TextBox).Tag;
                if(index >= 0 && index < HotKeyObjectList.Count)
                {
                    HotKeyObjectList[index].HotKeyModifierKey = modifierKeys;
                    switch (key)
                    {
                        case Key.LeftShift:
                        case Key.RightShift:
                        case Key.LeftCtrl:
                        case Key.RightCtrl:
                        case Key.LeftAlt:
                        case Key.RightAlt:
                        case Key.LWin:
                        case Key.RWin:
                            HotKeyObjectList[index].HotKeyVirtualKey = 0;
                            break;
                        default:
                            // KeyInterop maps the WPF Key to its Win32 virtual-key code, for
                            // example Key.A to 0x41.
                            HotKeyObjectList[index].HotKeyVirtualKey = (uint)KeyInterop.VirtualKeyFromKey(key);
                            break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// On release, a half-entered combination is cleared. If there is no modifier, the key is
        /// zeroed, and if there is no key, the modifier is zeroed. Ctrl alone ends as 0/0, and A
        /// alone ends as 0/0, while Ctrl+A is kept.
        /// </summary>
        private void TextBox_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (!(sender is TextBox)) return;
            e.Handled = true;

            try
            {
                int index = (int)(sender as TextBox).Tag;
                if (index >= 0 && index < HotKeyObjectList.Count)
                {
                    if (HotKeyObjectList[index].HotKeyModifierKey == 0) HotKeyObjectList[index].HotKeyVirtualKey = 0;
                    if (HotKeyObjectList[index].HotKeyVirtualKey == 0) HotKeyObjectList[index].HotKeyModifierKey = 0;
                }
            }
            catch { }
        }

        private void btnHotKeyUnbindAll_Click(object sender, RoutedEventArgs e)
        {
            // After confirmation the shortcuts are removed immediately through HotKeyMgr, without
            // Save. The reload then re-adds the scout-mode placeholders.
            if(MessageBox.Show(MeltazoUtil.GetResourceString("resStrConfirmClearHotKeys"), App.AppTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                HotKeyMgr.UnbindAllHotKey(HotKeyEndpointID);
                RefreshHotKeyList(HotKeyEndpointID);
            }
        }
    }


    /// <summary>
    /// Row view model over one HotKeyInfo. Getters read through to it, and setting either key part
    /// writes into it and raises PropertyChanged for HotKeySequence so the bound text refreshes.
    /// </summary>
    public class HotKeyObject : System.ComponentModel.INotifyPropertyChanged
    {
        private HotKeyInfo hkInfo;
        public HotKeyObject(int AIndex, HotKeyInfo AHotKeyInfo)
        {
            Index = AIndex;
            hkInfo = AHotKeyInfo;
        }

        public int Index
        {
            get;
            set;
        }

        public HotKeyTask HotKeyTaskID
        {
            get
            {
                return hkInfo.TaskID;
            }
        }

        public bool HotKeyEnabled
        {
            get
            {
                return hkInfo.IsEnabled;
            }
        }

        public string HotKeyTaskName
        {
            get
            {
                return hkInfo.TaskName;
            }
        }

        public string HotKeySequence
        {
            get
            {
                return hkInfo.KeySequence;
            }
            set
            {

            }
        }

        public uint HotKeyModifierKey
        {
            get
            {
                return hkInfo.ModifierKey;
            }
            set
            {
                hkInfo.ModifierKey = value;
                OnPropertyChanged("HotKeySequence");
            }
        }

        public uint HotKeyVirtualKey
        {
            get
            {
                return hkInfo.VirtualKey;
            }
            set
            {
                hkInfo.VirtualKey = value;
                OnPropertyChanged("HotKeySequence");
            }
        }

        /// <summary>
        /// Black when the stored registration result is S_OK or S_FALSE, otherwise the app's alert
        /// color, so rows whose keys failed to register stand out.
        /// </summary>
        public SolidColorBrush HotKeyFontBrush
        {
            get
            {
                if (hkInfo.RegisterResult == MalConst.S_OK || hkInfo.RegisterResult == MalConst.S_FALSE) return Brushes.Black;
                else return MeltazoUtil.GetAlertTextColor();
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));

        }
    }
}
