/*
 * Builds and drives a WPF page for advanced speaker settings: choosing the speaker configuration,
 * a crossover-frequency slider, a headphone preset pick, test and play buttons, and a table of
 * per-channel distance and level values. The constructor builds the whole control tree in code and
 * stores the collaborators. Page_Loaded stops any running speaker test, refills the configuration
 * list from MeltazoCtrl, and then enables or disables the calibration button for the selected
 * layout. Changing the selection writes the layout back to MeltazoCtrl, resets test and headphone
 * state, and relays out the page. IsCrossoverFreqUpdating is shared between the refresh code and
 * the slider handler, so values read from the device are not written straight back.
 */
namespace Meltazo
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;


    /// <summary>
    /// Interaction logic for SpeakerCalibrationPage.xaml
    /// </summary>

    public partial class SpeakerCalibrationPage : Page
    {
        #region Datamembers

        #region Defines
        /// <summary>
        /// Storage key names: one for the longest distance and one for each non-subwoofer position.
        /// The subwoofer has no key here, just as its table row has no feet box and no distance
        /// buttons.
        /// </summary>
        private const string RegKeyLongestDistance = "LongestDistance";
        private const string RegKeyFrontLeftDistance = "FLDistance";
        private const string RegKeyFrontRightDistance = "FRDistance";
        private const string RegKeyFrontCenterDistance = "FCtrDistance";
        private const string RegKeySideLeftDistance = "SLDistance";
        private const string RegKeySideRightDistance = "SRDistance";
        private const string RegKeyRearLeftDistance = "RLDistance";
        private const string RegKeyRearRightDistance = "RRDistance";

        public const int ModeEQ = 0;
        #endregion

        #region PAg1 Only Datamember
        private MeltazoControl MeltazoCtrl;
        private MiniviewSelectionPage myminiSelectionPage;
        public Thread DistanceCallBackThread;
        public Thread LevelCallBackThread;
        private CTSpeakers ctSpeakers;
        /// <summary>
        /// Set for the whole of UpdateCrossoverFreq. While it is true, sliderFreq_ValueChanged
        /// returns at once, so range and value changes made by code are not written back to
        /// MeltazoCtrl as if the user had moved the slider.
        /// </summary>
        bool IsCrossoverFreqUpdating = false;
        private Frame myMiniSelectionFrame;
        private Image myImgSettings;
        private MainWindow mymain;
        /// <summary>
        /// Page_Loaded clears all eight Reveal flags together each time the page loads.
        /// </summary>
        private bool RevealFL;
        private bool RevealFR;
        private bool RevealFCtr;
        private bool RevealSL;
        private bool RevealSR;
        private bool RevealRL;
        private bool RevealRR;
        private bool RevealSubWoofer;

        #endregion
        #region Canvas1 Datamember
        BrushConverter bc = new BrushConverter();
        private bool isSpeakerCalibrationPageLoaded = false;
        /// <summary>
        /// Both lists are cleared on every speaker-selection change, before the new layout is
        /// applied.
        /// </summary>
        private ArrayList arrayFileName = new ArrayList();
        private ArrayList arrayHeadphonesImage = new ArrayList();
        /// <summary>
        /// SelectCurrentSpkEnhancementPreset indexes this list by the preset ID read from
        /// MeltazoCtrl. It must therefore hold an entry at that ID, and in the fallback path at
        /// index 0, in the same order as the items of cboxPick.
        /// </summary>
        private List<CTSoundCore._stEnumSpeakerEnhancementPreset> mSpkEnhancementList = new List<CTSoundCore._stEnumSpeakerEnhancementPreset>();
        private double canvasLeft = 0;
        private double canvasTop = 0;

        private Point mouseClick;
        private double DragOffsetX = 0;
        private double DragOffsetY = 0;

        private Thread StopMusicThread;
        /// <summary>
        /// Each of the seven positioned speakers has a Min and a Max Top/Left pair in canvas units,
        /// on a canvas 350 wide and 260 high. The subwoofer has no pair. The SL and SR pairs share
        /// Top 120 and the FCtr pair shares Left 140, so those pairs differ along only one axis.
        /// </summary>
        private double FLMinTop = 72;
        private double FLMinLeft = 80;
        private double FLMaxTop = 21;
        private double FLMaxLeft = 46;
        private double FRMinTop = 72;
        private double FRMinLeft = 200;
        private double FRMaxTop = 21;
        private double FRMaxLeft = 234;
        private double FCtrMinTop = 56;
        private double FCtrMinLeft = 140;
        private double FCtrMaxTop = 5;
        private double FCtrMaxLeft = 140;
        private double SLMinTop = 120;
        private double SLMinLeft = 48;
        private  double SLMaxTop = 120;
        private double SLMaxLeft = -37;
        private double SRMinTop = 120;
        private double SRMinLeft = 224;
        private  double SRMaxTop = 120;
        private double SRMaxLeft = 309;
        private double RLMinTop = 176;
        private double RLMinLeft = 80;
        private double RLMaxTop = 227;
        private double RLMaxLeft = 46;
        private double RRMinTop = 176;
        private double RRMinLeft = 184;
        private double RRMaxTop = 227;
        private double RRMaxLeft = 218;
        private bool PlayFL = false;
        private bool PlayFR = false;
        private bool PlayFCtr = false;
        private bool PlaySL = false;
        private bool PlaySR = false;
        private bool PlayRL = false;
        private bool PlayRR = false;
        private bool PlaySubWoofer = false;
        private Image SteppedSpeaker = null;

        double topValue = 0;
        double leftValue = 0;
        Thread ThreadMouseDownIncreaseDistance;
        #endregion

        #region Datamember For Distance And  Second Level
        bool isBtnContinuouslyPressed = false;
        int HoldMilliseconds = 0;
        bool isMouseUp = true;
        #endregion
        #region Datamember for True Peak Limiter
        private string FeetValue = "";
        private float highestDistance = 0;
        #endregion
        #region Datamember for Pick HeadPhones

        private System.Drawing.Bitmap _bitmap;
        private BitmapSource _source;
        private int cboxSelectionInInteger;
        
        #endregion
        #region Datamember for Test Button and Play/Pause Button

        private bool isFirstTimePickOver = false;
        public bool isTestEnable = false;
        private Thread TestRoundSpeakerThread;
        private bool isPlayPause = false;
        private bool isPlayDemoFile = false;
        public bool isBtnTestSpeakerCalibration = false;
        bool isSpeakerCalibrationMode = false;
        #endregion
        #region Datamember for setting bass management
        bool BassRedirectionOnOff = false;
        public bool SubwooferGainOnOff = false;
        #endregion


        #endregion

        #region Layout
        internal Grid gridSettingMain;
        internal Border bdrOuter;
        internal Grid gridDragMove;
        internal Grid gridTesting;
        internal Canvas CanvasSpeakerMoving;
        internal Image imgSpeakerHighlightFL;
        internal Image imgSpeakerHighlightFR;
        internal Image imgSpeakerHighlightCenter;
        internal Image imgSpeakerHighlightSL;
        internal Image imgSpeakerHighlightSR;
        internal Image imgSpeakerHighlightRL;
        internal Image imgSpeakerHighlightRR;
        internal Image imgHuman;
        internal Image imgSpeakerFrontLeft;
        internal Image imgSpeakerFrontRight;
        internal Image imgSpeakerFrontCenter;
        internal Image imgSpeakerMiddleLeft;
        internal Image imgSpeakerMiddleRight;
        internal Image imgSpeakerBackLeft;
        internal Image imgSpeakerBackRight;
        internal Image imgWoofer;
        internal Label lblShowCalibratorName;
        internal TextBox txtSelectSpeaker;
        internal ComboBox cboxSelectSpeaker;
        internal TextBox txtFreqSetting;
        internal CTSlider sliderFreq;
        internal TextBox txtPick;
        internal ComboBox cboxPick;
        internal Image imgHeadphones;
        internal Grid GridTest;
        internal Image btnTest;
        internal Label lblTest;
        internal Grid GridPlayPauseForSpeakerCalibration;
        internal Image btnPlayPauseForSpeakerCalibration;
        internal Label imgPlayPauseForSpeakerCalibration;
        internal RadioButton rdbSelectedSpeaker;
        internal RadioButton rdbAllSpeaker;
        internal Grid gridWoofer;
        internal Grid gridFL;
        internal Grid gridFR;
        internal Grid gridFCtr;
        internal Grid gridSL;
        internal Grid gridSR;
        internal Grid gridRL;
        internal Grid gridRR;
        internal Grid GridSpeakerCalibrationData;
        internal RowDefinition RowSubwoofer;
        internal RowDefinition RowFrontLeft;
        internal RowDefinition RowFrontRight;
        internal RowDefinition RowFrontCenter;
        internal RowDefinition RowSideLeft;
        internal RowDefinition RowSideRight;
        internal RowDefinition RowRearLeft;
        internal RowDefinition RowRearRight;
        internal Label lblSpeaker;
        internal Label lblDistance;
        internal Label lblLevel;
        internal Label lblTextFrontLeft;
        internal Label lblTextFrontRight;
        internal Label lblTextFrontCenter;
        internal Label lblTextSideLeft;
        internal Label lblTextSideRight;
        internal Label lblTextRearLeft;
        internal Label lblTextRearRight;
        internal Label lblTextWoofer;
        internal TextBox lblFLDistance;
        internal TextBox lblFRDistance;
        internal TextBox lblFCtrDistance;
        internal TextBox lblSLDistance;
        internal TextBox lblSRDistance;
        internal TextBox lblRLDistance;
        internal TextBox lblRRDistance;
        internal TextBox lblWooferDistance;
        internal TextBox lblFLDistanceInFeet;
        internal TextBox lblFRDistanceInFeet;
        internal TextBox lblFCtrDistanceInFeet;
        internal TextBox lblSLDistanceInFeet;
        internal TextBox lblSRDistanceInFeet;
        internal TextBox lblRLDistanceInFeet;
        internal TextBox lblRRDistanceInFeet;
        internal TextBox lblFLLevel;
        internal TextBox lblFRLevel;
        internal TextBox lblFCtrLevel;
        internal TextBox lblSLLevel;
        internal TextBox lblSRLevel;
        internal TextBox lblRLLevel;
        internal TextBox lblRRLevel;
        internal TextBox lblWooferLevel;
        internal Image btnAddFLDistance;
        internal Image btnSubstractFLDistance;
        internal Image btnAddFRDistance;
        internal Image btnSubstractFRDistance;
        internal Image btnAddFCtrDistance;
        internal Image btnSubstractFCtrDistance;
        internal Image btnAddSLDistance;
        internal Image btnSubstractSLDistance;
        internal Image btnAddSRDistance;
        internal Image btnSubstractSRDistance;
        internal Image btnAddRLDistance;
        internal Image btnSubstractRLDistance;
        internal Image btnAddRRDistance;
        internal Image btnSubstractRRDistance;
        internal Image btnAddFLLevel;
        internal Image btnSubstractFLLevel;
        internal Image btnAddFRLevel;
        internal Image btnSubstractFRLevel;
        internal Image btnAddFCtrLevel;
        internal Image btnSubstractFCtrLevel;
        internal Image btnAddSLLevel;
        internal Image btnSubstractSLLevel;
        internal Image btnAddSRLevel;
        internal Image btnSubstractSRLevel;
        internal Image btnAddRLLevel;
        internal Image btnSubstractRLLevel;
        internal Image btnAddRRLevel;
        internal Image btnSubstractRRLevel;
        internal Image btnAddWooferLevel;
        internal Image btnSubstractWooferLevel;
        internal Label lblDistanceUnit;
        internal ComboBox cboxDistanceType;
        internal Grid GridSpeakerConfigurationAndCalibration;
        internal Image btnSpeakerConfigurationAndCalibration;
        internal Label ckSpeakerConfigurationAndCalibration;
        internal TextBox txtBassManagement;
        internal CheckBox ckBassRedirection;
        internal CheckBox ckSubwooferGain;
        internal Grid GridClose;
        internal Image btnClose;
        internal Label lblClose;

        /// <summary>
        /// Sets the element's Name before appending it to the panel, then returns the same instance
        /// so the caller can assign it to a field in one statement. FrameworkElement rejects a Name
        /// that is not a valid identifier.
        /// </summary>
        private static T AddChild<T>(Panel parent, T element, string name) where T : FrameworkElement
        {
            element.Name = name;
            parent.Children.Add(element);
            return element;
        }

        /// <summary>
        /// Adds the element through AddChild and then sets its Grid row and column attached
        /// properties. The attached values apply regardless of the order in which cells are added.
        /// </summary>
        private static T AddCell<T>(Grid grid, T element, string name, int row, int column) where T : FrameworkElement
        {
            AddChild(grid, element, name);
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            return element;
        }

        /// <summary>
        /// Builds the tree gridSettingMain &gt; bdrOuter &gt; gridDragMove in code. Every child of
        /// the 350x260 canvas is an Image, which Page_Loaded's cast relies on.
        /// GridSpeakerCalibrationData has 8 columns (name, distance, feet, +dist, -dist, level,
        /// +level, -level) and 9 rows: the header, then woofer, FL, FR, FCtr, SL, SR, RL and RR in
        /// rows 1–8. Each image child gets a plus or minus picture chosen by its "btnAdd" name
        /// prefix. The 20 children after gridTesting each get their own Auto row in column 1, and
        /// gridTesting spans all 20 rows in column 0. cboxDistanceType has no TextChanged event of
        /// its own, so its handler is attached to the bubbling TextBoxBase.TextChanged from the
        /// editable text box.
        /// </summary>
        private void InitializeComponent()
        {
            gridSettingMain = new Grid { Name = "gridSettingMain" };
            bdrOuter = new Border { Name = "bdrOuter" };
            gridSettingMain.Children.Add(bdrOuter);
            gridDragMove = new Grid { Name = "gridDragMove" };
            bdrOuter.Child = gridDragMove;

            gridTesting = AddChild(gridDragMove, new Grid(), "gridTesting");
            CanvasSpeakerMoving = AddChild(gridTesting, new Canvas { Width = 350, Height = 260 }, "CanvasSpeakerMoving");
            imgSpeakerHighlightFL = AddChild(CanvasSpeakerMoving, new Image(), "imgSpeakerHighlightFL");
            imgSpeakerHighlightFR = AddChild(CanvasSpeakerMoving, new Image(), "imgSpeakerHighlightFR");
            imgSpeakerHighlightCenter = AddChild(CanvasSpeakerMoving, new Image(), "imgSpeakerHighlightCenter");
            imgSpeakerHighlightSL = AddChild(CanvasSpeakerMoving, new Image(), "imgSpeakerHighlightSL");
            imgSpeakerHighlightSR = AddChild(CanvasSpeakerMoving, new Image(), "imgSpeakerHighlightSR");
            imgSpeakerHighlightRL = AddChild(CanvasSpeakerMoving, new Image(), "imgSpeakerHighlightRL");
            imgSpeakerHighlightRR = AddChild(CanvasSpeakerMoving, new Image(), "imgSpeakerHighlightRR");
            imgHuman = AddChild(CanvasSpeakerMoving, new Image(), "imgHuman");
            imgSpeakerFrontLeft = AddChild(CanvasSpeakerMoving, new Image(), "imgSpeakerFrontLeft");
            imgSpeakerFrontRight = AddChild(CanvasSpeakerMoving, new Image(), "imgSpeakerFrontRight");
            imgSpeakerFrontCenter = AddChild(CanvasSpeakerMoving, new Image(), "imgSpeakerFrontCenter");
            imgSpeakerMiddleLeft = AddChild(CanvasSpeakerMoving, new Image(), "imgSpeakerMiddleLeft");
            imgSpeakerMiddleRight = AddChild(CanvasSpeakerMoving, new Image(), "imgSpeakerMiddleRight");
            imgSpeakerBackLeft = AddChild(CanvasSpeakerMoving, new Image(), "imgSpeakerBackLeft");
            imgSpeakerBackRight = AddChild(CanvasSpeakerMoving, new Image(), "imgSpeakerBackRight");
            imgWoofer = AddChild(CanvasSpeakerMoving, new Image(), "imgWoofer");

            lblShowCalibratorName = AddChild(gridDragMove, new Label(), "lblShowCalibratorName");
            txtSelectSpeaker = AddChild(gridDragMove, new TextBox(), "txtSelectSpeaker");
            cboxSelectSpeaker = AddChild(gridDragMove, new ComboBox(), "cboxSelectSpeaker");
            txtFreqSetting = AddChild(gridDragMove, new TextBox(), "txtFreqSetting");
            sliderFreq = AddChild(gridDragMove, new CTSlider(), "sliderFreq");
            txtPick = AddChild(gridDragMove, new TextBox(), "txtPick");
            cboxPick = AddChild(gridDragMove, new ComboBox(), "cboxPick");
            imgHeadphones = AddChild(gridDragMove, new Image(), "imgHeadphones");

            GridTest = AddChild(gridDragMove, new Grid(), "GridTest");
            btnTest = AddChild(GridTest, new Image(), "btnTest");
            lblTest = AddChild(GridTest, new Label(), "lblTest");

            GridPlayPauseForSpeakerCalibration = AddChild(gridDragMove, new Grid { Visibility = Visibility.Hidden }, "GridPlayPauseForSpeakerCalibration");
            btnPlayPauseForSpeakerCalibration = AddChild(GridPlayPauseForSpeakerCalibration, new Image(), "btnPlayPauseForSpeakerCalibration");
            imgPlayPauseForSpeakerCalibration = AddChild(GridPlayPauseForSpeakerCalibration, new Label(), "imgPlayPauseForSpeakerCalibration");

            rdbSelectedSpeaker = AddChild(gridDragMove, new RadioButton { Visibility = Visibility.Hidden }, "rdbSelectedSpeaker");
            rdbAllSpeaker = AddChild(gridDragMove, new RadioButton { Visibility = Visibility.Hidden }, "rdbAllSpeaker");

            gridWoofer = AddChild(gridTesting, new Grid(), "gridWoofer");
            gridFL = AddChild(gridTesting, new Grid(), "gridFL");
            gridFR = AddChild(gridTesting, new Grid(), "gridFR");
            gridFCtr = AddChild(gridTesting, new Grid(), "gridFCtr");
            gridSL = AddChild(gridTesting, new Grid(), "gridSL");
            gridSR = AddChild(gridTesting, new Grid(), "gridSR");
            gridRL = AddChild(gridTesting, new Grid(), "gridRL");
            gridRR = AddChild(gridTesting, new Grid(), "gridRR");

            GridSpeakerCalibrationData = AddChild(gridDragMove, new Grid { Visibility = Visibility.Hidden }, "GridSpeakerCalibrationData");
            for (int i = 0; i < 8; ++i)
            {
                GridSpeakerCalibrationData.ColumnDefinitions.Add(new ColumnDefinition());
            }
            GridSpeakerCalibrationData.RowDefinitions.Add(new RowDefinition());
            RowSubwoofer = new RowDefinition();
            RowFrontLeft = new RowDefinition();
            RowFrontRight = new RowDefinition();
            RowFrontCenter = new RowDefinition();
            RowSideLeft = new RowDefinition();
            RowSideRight = new RowDefinition();
            RowRearLeft = new RowDefinition();
            RowRearRight = new RowDefinition();
            GridSpeakerCalibrationData.RowDefinitions.Add(RowSubwoofer);
            GridSpeakerCalibrationData.RowDefinitions.Add(RowFrontLeft);
            GridSpeakerCalibrationData.RowDefinitions.Add(RowFrontRight);
            GridSpeakerCalibrationData.RowDefinitions.Add(RowFrontCenter);
            GridSpeakerCalibrationData.RowDefinitions.Add(RowSideLeft);
            GridSpeakerCalibrationData.RowDefinitions.Add(RowSideRight);
            GridSpeakerCalibrationData.RowDefinitions.Add(RowRearLeft);
            GridSpeakerCalibrationData.RowDefinitions.Add(RowRearRight);

            lblSpeaker = AddCell(GridSpeakerCalibrationData, new Label(), "lblSpeaker", 0, 0);
            lblDistance = AddCell(GridSpeakerCalibrationData, new Label(), "lblDistance", 0, 1);
            lblLevel = AddCell(GridSpeakerCalibrationData, new Label(), "lblLevel", 0, 5);

            lblTextWoofer = AddCell(GridSpeakerCalibrationData, new Label(), "lblTextWoofer", 1, 0);
            lblTextFrontLeft = AddCell(GridSpeakerCalibrationData, new Label(), "lblTextFrontLeft", 2, 0);
            lblTextFrontRight = AddCell(GridSpeakerCalibrationData, new Label(), "lblTextFrontRight", 3, 0);
            lblTextFrontCenter = AddCell(GridSpeakerCalibrationData, new Label(), "lblTextFrontCenter", 4, 0);
            lblTextSideLeft = AddCell(GridSpeakerCalibrationData, new Label(), "lblTextSideLeft", 5, 0);
            lblTextSideRight = AddCell(GridSpeakerCalibrationData, new Label(), "lblTextSideRight", 6, 0);
            lblTextRearLeft = AddCell(GridSpeakerCalibrationData, new Label(), "lblTextRearLeft", 7, 0);
            lblTextRearRight = AddCell(GridSpeakerCalibrationData, new Label(), "lblTextRearRight", 8, 0);

            lblWooferDistance = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblWooferDistance", 1, 1);
            lblFLDistance = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblFLDistance", 2, 1);
            lblFRDistance = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblFRDistance", 3, 1);
            lblFCtrDistance = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblFCtrDistance", 4, 1);
            lblSLDistance = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblSLDistance", 5, 1);
            lblSRDistance = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblSRDistance", 6, 1);
            lblRLDistance = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblRLDistance", 7, 1);
            lblRRDistance = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblRRDistance", 8, 1);

            lblFLDistanceInFeet = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblFLDistanceInFeet", 2, 2);
            lblFRDistanceInFeet = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblFRDistanceInFeet", 3, 2);
            lblFCtrDistanceInFeet = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblFCtrDistanceInFeet", 4, 2);
            lblSLDistanceInFeet = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblSLDistanceInFeet", 5, 2);
            lblSRDistanceInFeet = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblSRDistanceInFeet", 6, 2);
            lblRLDistanceInFeet = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblRLDistanceInFeet", 7, 2);
            lblRRDistanceInFeet = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblRRDistanceInFeet", 8, 2);

            lblWooferLevel = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblWooferLevel", 1, 5);
            lblFLLevel = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblFLLevel", 2, 5);
            lblFRLevel = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblFRLevel", 3, 5);
            lblFCtrLevel = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblFCtrLevel", 4, 5);
            lblSLLevel = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblSLLevel", 5, 5);
            lblSRLevel = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblSRLevel", 6, 5);
            lblRLLevel = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblRLLevel", 7, 5);
            lblRRLevel = AddCell(GridSpeakerCalibrationData, new TextBox(), "lblRRLevel", 8, 5);

            btnAddFLDistance = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddFLDistance", 2, 3);
            btnSubstractFLDistance = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractFLDistance", 2, 4);
            btnAddFRDistance = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddFRDistance", 3, 3);
            btnSubstractFRDistance = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractFRDistance", 3, 4);
            btnAddFCtrDistance = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddFCtrDistance", 4, 3);
            btnSubstractFCtrDistance = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractFCtrDistance", 4, 4);
            btnAddSLDistance = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddSLDistance", 5, 3);
            btnSubstractSLDistance = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractSLDistance", 5, 4);
            btnAddSRDistance = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddSRDistance", 6, 3);
            btnSubstractSRDistance = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractSRDistance", 6, 4);
            btnAddRLDistance = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddRLDistance", 7, 3);
            btnSubstractRLDistance = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractRLDistance", 7, 4);
            btnAddRRDistance = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddRRDistance", 8, 3);
            btnSubstractRRDistance = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractRRDistance", 8, 4);

            btnAddWooferLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddWooferLevel", 1, 6);
            btnSubstractWooferLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractWooferLevel", 1, 7);
            btnAddFLLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddFLLevel", 2, 6);
            btnSubstractFLLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractFLLevel", 2, 7);
            btnAddFRLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddFRLevel", 3, 6);
            btnSubstractFRLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractFRLevel", 3, 7);
            btnAddFCtrLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddFCtrLevel", 4, 6);
            btnSubstractFCtrLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractFCtrLevel", 4, 7);
            btnAddSLLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddSLLevel", 5, 6);
            btnSubstractSLLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractSLLevel", 5, 7);
            btnAddSRLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddSRLevel", 6, 6);
            btnSubstractSRLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractSRLevel", 6, 7);
            btnAddRLLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddRLLevel", 7, 6);
            btnSubstractRLLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractRLLevel", 7, 7);
            btnAddRRLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnAddRRLevel", 8, 6);
            btnSubstractRRLevel = AddCell(GridSpeakerCalibrationData, new Image(), "btnSubstractRRLevel", 8, 7);

            // The plus and minus buttons show their images from the start, so that they can be pressed
            foreach (UIElement AChild in GridSpeakerCalibrationData.Children)
            {
                Image AButton = AChild as Image;
                if (AButton == null) continue;
                AButton.SetResourceReference(Image.SourceProperty, AButton.Name.StartsWith("btnAdd") ? "ImageButtonPlusNormal" : "ImageButtonMinusNormal");
            }

            lblDistanceUnit = AddChild(gridDragMove, new Label { Visibility = Visibility.Hidden }, "lblDistanceUnit");
            cboxDistanceType = AddChild(gridDragMove, new ComboBox { IsEditable = true, IsReadOnly = true, Visibility = Visibility.Hidden }, "cboxDistanceType");
            cboxDistanceType.Items.Add(new ComboBoxItem { Content = MeltazoUtil.GetResourceString("resStrDistanceInMeter") });
            cboxDistanceType.Items.Add(new ComboBoxItem { Content = MeltazoUtil.GetResourceString("resStrDistanceInFeet") });
            cboxDistanceType.SelectedIndex = 0;

            GridSpeakerConfigurationAndCalibration = AddChild(gridDragMove, new Grid(), "GridSpeakerConfigurationAndCalibration");
            btnSpeakerConfigurationAndCalibration = AddChild(GridSpeakerConfigurationAndCalibration, new Image(), "btnSpeakerConfigurationAndCalibration");
            ckSpeakerConfigurationAndCalibration = AddChild(GridSpeakerConfigurationAndCalibration, new Label(), "ckSpeakerConfigurationAndCalibration");

            txtBassManagement = AddChild(gridDragMove, new TextBox(), "txtBassManagement");
            ckBassRedirection = AddChild(gridDragMove, new CheckBox(), "ckBassRedirection");
            ckSubwooferGain = AddChild(gridDragMove, new CheckBox(), "ckSubwooferGain");

            GridClose = AddChild(gridDragMove, new Grid(), "GridClose");
            btnClose = AddChild(GridClose, new Image(), "btnClose");
            lblClose = AddChild(GridClose, new Label(), "lblClose");

            // One row for each setting in the order added (CallStereoSpeaker and CallHeadphone move txtPick and cboxPick by these rows), beside the speakers
            gridDragMove.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridDragMove.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            for (int i = 1; i < gridDragMove.Children.Count; ++i)
            {
                gridDragMove.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Grid.SetRow(gridDragMove.Children[i], i - 1);
                Grid.SetColumn(gridDragMove.Children[i], 1);
            }
            Grid.SetRowSpan(gridTesting, gridDragMove.RowDefinitions.Count);

            Content = gridSettingMain;

            Loaded += Page_Loaded;
            MouseEnter += Page_MouseEnter;
            MouseLeave += Page_MouseLeave;
            cboxSelectSpeaker.SelectionChanged += cboxSelectSpeaker_SelectionChanged;
            sliderFreq.ValueChanged += sliderFreq_ValueChanged;
            Unloaded += Page_Unloaded;
            cboxPick.SelectionChanged += cboxPick_SelectionChanged;
            lblTest.MouseDown += lblTest_MouseDown;
            lblTest.MouseEnter += lblTest_MouseEnter;
            lblTest.MouseLeave += lblTest_MouseLeave;
            lblTest.MouseUp += lblTest_MouseUp;
            imgPlayPauseForSpeakerCalibration.MouseDown += imgPlayPauseForSpeakerCalibration_MouseDown;
            imgPlayPauseForSpeakerCalibration.MouseEnter += imgPlayPauseForSpeakerCalibration_MouseEnter;
            imgPlayPauseForSpeakerCalibration.MouseLeave += imgPlayPauseForSpeakerCalibration_MouseLeave;
            imgPlayPauseForSpeakerCalibration.MouseUp += imgPlayPauseForSpeakerCalibration_MouseUp;
            GridSpeakerCalibrationData.MouseLeftButtonDown += GridSpeakerCalibrationData_MouseLeftButtonDown;
            lblFLDistance.TextChanged += lblFLDistance_TextChanged;
            lblFRDistance.TextChanged += lblFRDistance_TextChanged;
            lblFCtrDistance.TextChanged += lblFCtrDistance_TextChanged;
            lblSLDistance.TextChanged += lblSLDistance_TextChanged;
            lblSRDistance.TextChanged += lblSRDistance_TextChanged;
            lblRLDistance.TextChanged += lblRLDistance_TextChanged;
            lblRRDistance.TextChanged += lblRRDistance_TextChanged;
            lblFLLevel.TextChanged += lblFLLevel_TextChanged;
            lblFRLevel.TextChanged += lblFRLevel_TextChanged;
            lblFCtrLevel.TextChanged += lblFCtrLevel_TextChanged;
            lblSLLevel.TextChanged += lblSLLevel_TextChanged;
            lblSRLevel.TextChanged += lblSRLevel_TextChanged;
            lblRLLevel.TextChanged += lblRLLevel_TextChanged;
            lblRRLevel.TextChanged += lblRRLevel_TextChanged;
            lblWooferLevel.TextChanged += lblWooferLevel_TextChanged;
            cboxDistanceType.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(cboxDistanceType_TextChanged));
            ckSpeakerConfigurationAndCalibration.MouseDown += ckSpeakerConfigurationAndCalibration_MouseDown;
            ckSpeakerConfigurationAndCalibration.MouseEnter += ckSpeakerConfigurationAndCalibration_MouseEnter;
            ckSpeakerConfigurationAndCalibration.MouseLeave += ckSpeakerConfigurationAndCalibration_MouseLeave;
            ckSpeakerConfigurationAndCalibration.MouseUp += ckSpeakerConfigurationAndCalibration_MouseUp;
            ckBassRedirection.Checked += ckBassRedirection_Checked;
            ckBassRedirection.Unchecked += ckBassRedirection_Unchecked;
            ckSubwooferGain.Checked += ckSubwooferGain_Checked;
            ckSubwooferGain.Unchecked += ckSubwooferGain_Unchecked;
            lblClose.MouseDown += lblClose_MouseDown;
            lblClose.MouseEnter += lblClose_MouseEnter;
            lblClose.MouseLeave += lblClose_MouseLeave;
            lblClose.MouseUp += lblClose_MouseUp;
        }
        #endregion

        #region Pag1 Only OutputDebugString
        /// <summary>
        /// Win32 GDI call that releases a GDI object handle. It returns false when the handle is
        /// not a valid GDI object.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Win32 call that sends the string to an attached debugger's output window.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern void OutputDebugString(string message);
        
        #endregion

        #region constructor.

        /// <summary>
        /// The collaborators are stored without checks. Page_Loaded and the selection handler later
        /// use MeltazoCtrl, ctSpeakers and myminiSelectionPage directly, so they must not be null.
        /// </summary>
        public SpeakerCalibrationPage(MeltazoControl malCtrl, MiniviewSelectionPage miniSelectionPage, CTSpeakers ctSpeakersTemp, Frame miniSelectionFrame, Image imgSettings,MainWindow main)
        {

            // Must run first, because it creates every control field and subscribes Loaded and the
            // other handlers that use them.
            InitializeComponent();

            MeltazoCtrl = malCtrl;
            myminiSelectionPage = miniSelectionPage;
            ctSpeakers = ctSpeakersTemp;
            myMiniSelectionFrame = miniSelectionFrame;
            myImgSettings = imgSettings;
            mymain = main;
        }

        #endregion

        #region Pag1 Only

        #region Functions

        /// <summary>
        /// Runs on every Loaded event. The order matters: speaker tests stop first, then the
        /// configuration list and slider are refreshed, and only then does the code read the
        /// settled selection to enable or disable the calibration button.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

            // Stops both the page's view of the test and the CTSpeakers test before anything else
            // changes the selected layout.
            AllSpeakerStoppedTested();
            ctSpeakers.StopSpeakersTest();

            // Marks the mini page's player as not playing and shows the play image, so its button
            // agrees with the stopped state.
            myminiSelectionPage.MiniTHXPage.isPlaying = false;
            myminiSelectionPage.MiniTHXPage.imgPlayPause.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonBtnPlayNormal");

            isSpeakerCalibrationPageLoaded = false;
            // Refilling the list can raise cboxSelectSpeaker_SelectionChanged, which writes the
            // configuration and lays out the page for it.
            InitDialogSetting();
            RevealFL = false;
            RevealFR = false;
            RevealFCtr = false;
            RevealSL = false;
            RevealSR = false;
            RevealRL = false;
            RevealRR = false;
            RevealSubWoofer = false;

            // The foreach cast assumes every canvas child is an Image. Adding any other element
            // type to CanvasSpeakerMoving would throw InvalidCastException here.
            foreach (Image img in CanvasSpeakerMoving.Children)
            {
                img.PreviewMouseDown += new MouseButtonEventHandler(
                                SpeakerImage_PreviewMouseDown);
                img.PreviewMouseMove += new MouseEventHandler(SpeakerImage_PreviewMouseMove);
                img.PreviewMouseUp += new MouseButtonEventHandler(SpeakerImage_PreviewMouseUp);
                img.LostMouseCapture += new MouseEventHandler(SpeakerImage_LostMouseCapture);
                img.MouseEnter += new MouseEventHandler(ImageMouseEnter);
                img.MouseLeave += new MouseEventHandler(ImageMouseLeave);
                img.Cursor = Cursors.Arrow;
            }

            // Only the Image children, which are the plus and minus buttons, receive press and
            // hover handlers. The labels and text boxes in the table are skipped.
            foreach (var item1 in GridSpeakerCalibrationData.Children)
            {
                if (item1 is Image)
                {


                    Image img = (Image)item1;
                        img.MouseDown += new MouseButtonEventHandler(ControlMouseDown);
                       img.MouseUp += new MouseButtonEventHandler(ControlMouseUp);
                        img.MouseEnter += new MouseEventHandler(ControlMouseEnter);
                        img.MouseLeave += new MouseEventHandler(ControlMouseLeave);

                }
            }

            // Runs after InitDialogSetting, so the speaker selection has already been applied.
            SetDefaultSpeakerDistance();
            GetBassManagement();

            lblShowCalibratorName.Content = MeltazoUtil.GetResourceString("resStrAdvancedSettings").ToUpper();
            ckSpeakerConfigurationAndCalibration.Content = MeltazoUtil.GetResourceString("resStrSpeakerCalibration");

            // If nothing is selected yet, choosing index 0 raises SelectionChanged, which applies
            // that first layout.
            ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
            if (item == null)
            {
                cboxSelectSpeaker.SelectedIndex = 0;
            }

            // With an empty list, item stays null and the method returns. The disabled state that
            // UpdateSpkConfigList set is left in place.
            item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
            if (item == null)
                return;
            // The (uint) unboxing needs Tag to be a boxed uint, which AddComboBoxItem always
            // stores. Headphone and built-in tags disable the calibration button. Stereo and every
            // other tag enable it.
            if ((uint)item.Tag == 0x80000000)         // HP
            {
                ckSpeakerConfigurationAndCalibration.Foreground = Brushes.Gray;
                btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonDisable");
                GridSpeakerConfigurationAndCalibration.IsEnabled = false;
            }
            else if ((uint)item.Tag == 12291)   // Stereo
            {
                ckSpeakerConfigurationAndCalibration.Foreground = Brushes.White;
                btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonNormal");
                GridSpeakerConfigurationAndCalibration.IsEnabled = true;
            }
            else if ((uint)item.Tag == 0x40000000)      // Build-in speakers
            {
                ckSpeakerConfigurationAndCalibration.Foreground = Brushes.Gray;
                btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonDisable");
                GridSpeakerConfigurationAndCalibration.IsEnabled = false;
            }
            else
            {
                ckSpeakerConfigurationAndCalibration.Foreground = Brushes.White;
                btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonNormal");
                GridSpeakerConfigurationAndCalibration.IsEnabled = true;
            }

        }

        #region Update Dialog Setting

        /// <summary>
        /// UpdateSpkConfigList
        /// </summary>
        private void InitDialogSetting()
        {
            // The list must be refreshed before the crossover slider, because UpdateCrossoverFreq
            // reads the selected item to decide whether built-in speakers force the slider off.
            UpdateSpkConfigList();
            UpdateCrossoverFreq();
        }

        /// <summary>
        /// Refreshes the slider from two features in turn, and the last one that succeeds wins. If
        /// THX bass reports 80 and bass management reports 100, the slider ends with bass
        /// management's range and shows 100. A built-in speaker selection then disables the slider
        /// regardless of either result.
        /// </summary>
        private void UpdateCrossoverFreq()
        {
            IsCrossoverFreqUpdating = true;

            bool bTHXBassEnable;
            // This block runs only when the THXBassEnable flag can be read; its value is not
            // consulted.
            if (MeltazoCtrl.GetParamBool(MeltazoControlID.THXBassEnable, out bTHXBassEnable))
            {
                MeltazoUtil.ValidateFeature(MeltazoControlID.THXBassEnable);

                MeltazoUtil.InitializeSlider(MeltazoControlID.THXBassFreqValue, sliderFreq);

                double freq;
                // The slider is enabled only when the THX frequency read succeeds. Otherwise it is
                // made inert.
                if (MeltazoCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out freq))
                {
                    sliderFreq.IsHitTestVisible = true;
                    sliderFreq.IsEnabled = true;
                    sliderFreq.Value = freq;
                }
                else
                {
                    sliderFreq.Value = freq;
                    sliderFreq.IsHitTestVisible = false;
                    sliderFreq.IsEnabled = false;
                }

                MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXBassEnable, sliderFreq);
            }

            bool bSpkSwfMgtEnable;
            // When bass management is readable, its enable flag alone decides whether the slider
            // can be used, overriding the THX block above.
            if (MeltazoCtrl.GetParamBool(MeltazoControlID.SpkSwfMgtEnable, out bSpkSwfMgtEnable))
            {
                if (bSpkSwfMgtEnable)
                {
                    sliderFreq.IsHitTestVisible = true;
                    sliderFreq.IsEnabled = true;
                }
                else
                {
                    sliderFreq.IsHitTestVisible = false;
                    sliderFreq.IsEnabled = false;
                }

                MeltazoUtil.ValidateFeature(MeltazoControlID.SpkSwfMgtEnable);

                MeltazoUtil.InitializeSlider(MeltazoControlID.SpkSwfMgtFreqValue, sliderFreq);

                double SpkSwfMgtFreqValue = GetBassManagementFrequency();

                sliderFreq.Value = SpkSwfMgtFreqValue;
            }


            // The (uint)item.Tag cast relies on the selected item being a ComboBoxItem built by
            // AddComboBoxItem.
            if (cboxSelectSpeaker.Items.Count > 0 && cboxSelectSpeaker.SelectedIndex >= 0)
            {
                ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                if (MeltazoUtil.IsBuiltInSpeakers((uint)item.Tag))
                {
                    sliderFreq.IsHitTestVisible = false;
                    sliderFreq.IsEnabled = false;
                }
            }

            // From here on, user moves of the slider are written to MeltazoCtrl again.
            IsCrossoverFreqUpdating = false;
        }
        #endregion Update Dialog Setting

        #endregion

        /// <summary>
        /// This event only needs to handle the event selecting in the dialog by user. The selection processand display update is handled
        /// in the selection function.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event argument.</param>
        private void cboxSelectSpeaker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An id of 0 means no item is selected, the read failed, or the item is an
            // internal-test placeholder. In that case SpkConfig is not written.
            uint id = GetCurrentSpeakerConfig();
            if (id != 0)
            {
                MeltazoCtrl.SetParamInt(MeltazoControlID.SpkConfig, id);
            }
            #region Crossover Freq
            // Runs before the layout branch, so the slider's enabled state already reflects the
            // new selection.
            UpdateCrossoverFreq();
            #endregion

            #region for HeadPhones.

            ComboBoxItem selectedItem = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;

            //ComboBox reset.
            cboxPick.Items.Clear();
            // Headphone picks and their cached file and image lists are dropped on every layout
            // change, whatever the new layout is.
            cboxPick.SelectedIndex = 0;
            arrayFileName.Clear();
            arrayHeadphonesImage.Clear();

            // Returns the Test button to its idle caption and stops any test that is running.
            // CurrentSpkIndex is reset to 0 so the next test starts from the first speaker.
            lblTest.Content = MeltazoUtil.GetResourceString("resStrTest");
            isTestEnable = false;
            AllSpeakerStoppedTested();
            ctSpeakers.CurrentSpkIndex = 0;
            ctSpeakers.StopSpeakersTest();




            #endregion for headphones table.
            // When the list is cleared or deselected, the handler returns here with all the resets
            // above already applied.
            if (selectedItem == null)
                return;
            // Routes by tag. 0x40000000 goes to built-in, 0x80000000 to headphone and 208947 to
            // quadraphonic layouts. 12291 is handled as stereo. Any other tag, including 0, goes
            // to CallSurroundSpeaker.
            if ((uint)selectedItem.Tag == 0x40000000)
            {
                CallBuiltInSpeaker();
                ckSpeakerConfigurationAndCalibration.Foreground = Brushes.Gray;
                btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonDisable");
                GridSpeakerConfigurationAndCalibration.IsEnabled = false;
            }
            else if ((uint)selectedItem.Tag == 0x80000000)
            {
                CallHeadphone();
                ckSpeakerConfigurationAndCalibration.Foreground = Brushes.Gray;
                btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonDisable");
                GridSpeakerConfigurationAndCalibration.IsEnabled = false;

            }
            else if ((uint)selectedItem.Tag == 208947)
            {
                CallQuadraphonicSpeaker();
                ckSpeakerConfigurationAndCalibration.Foreground = Brushes.White;
                btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonNormal");
                GridSpeakerConfigurationAndCalibration.IsEnabled = true;
            }
            else if ((uint)selectedItem.Tag == 12291)
            {
                CallStereoSpeaker();
                ckSpeakerConfigurationAndCalibration.Foreground = Brushes.White;
                btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonNormal");
                GridSpeakerConfigurationAndCalibration.IsEnabled = true;
                // Only the stereo branch sets CTSpeakers' configuration directly on this page.
                ctSpeakers.SpeakerConfig = 12291;
            }
            else
            {
                CallSurroundSpeaker();


                ckSpeakerConfigurationAndCalibration.Foreground = Brushes.White;
                btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonNormal");
                GridSpeakerConfigurationAndCalibration.IsEnabled = true;
            }

            // Runs for every non-null selection after the layout-specific setup.
            DisplaySelectedSpeaker();
        }


        /// <summary>
        /// Returns the selected item's tag, or 0 when nothing is selected or no item is present.
        /// </summary>
        private uint GetCurrentSpeakerConfig()
        {
            if (cboxSelectSpeaker.SelectedIndex < 0) return 0;
            // If the Tag is not a boxed uint, the cast throws. That case is logged and treated as
            // 0, so the caller skips the write.
            try
            {
                ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                if (item != null)
                {
                    return (uint)item.Tag;
                }
                return 0;
            }
            catch
            {
                Util.PrintDebug("Error: Speaker Configuration Selection Changed");
                return 0;
            }
        }

        /// <summary>
        /// Ignores changes made during UpdateCrossoverFreq. Otherwise it writes the new value to
        /// each feature that validates, so when both validate the same frequency goes to both
        /// parameters.
        /// </summary>
        private void sliderFreq_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsCrossoverFreqUpdating)
                return;

            bool THXBassEnable = MeltazoUtil.ValidateFeature(MeltazoControlID.THXBassEnable);
            bool SpkSwfMgtEnable = MeltazoUtil.ValidateFeature(MeltazoControlID.SpkSwfMgtEnable);
            if (THXBassEnable)
                SetFrequency(sliderFreq.Value);
            if (SpkSwfMgtEnable)
                SetBassManagementFrequency(sliderFreq.Value);
        }

        /// <summary>
        /// Returns 0 when the read fails, so a failure cannot be told apart from a stored 0.
        /// </summary>
        private double GetFrequency()
        {
            double dValue = 0;
            if (!MeltazoCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out dValue))
                dValue = 0;

            return dValue;
        }

        /// <summary>
        /// Same zero-on-failure rule as GetFrequency, for the bass management crossover.
        /// </summary>
        private double GetBassManagementFrequency()
        {
            double dValue = 0;
            if (!MeltazoCtrl.GetParamDouble(MeltazoControlID.SpkSwfMgtFreqValue, out dValue))
                dValue = 0;

            return dValue;
        }

        /// <summary>
        /// Same zero-on-failure rule, for the THX all-speaker control value.
        /// </summary>
        private double GetControlForAllSpeaker()
        {
            double dValue = 0;


            if (!MeltazoCtrl.GetParamDouble(MeltazoControlID.THXControlForAllSpeaker, out dValue))
                dValue = 0;

            return dValue;
        }

        private void SetFrequency(double dFrequency)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.THXBassFreqValue, dFrequency);
        }

        private void SetBassManagementFrequency(double dFrequency)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.SpkSwfMgtFreqValue, dFrequency);
        }

        /// <summary>
        /// Selects the first item whose tag equals the current SpkConfig. If the read fails or no
        /// tag matches, the selection is left unchanged. A change raises SelectionChanged, which
        /// writes the same id back and relays out the page.
        /// </summary>
        private void SelectCurrentSpkConfig()
        {
            uint spkConfigID;
            if (MeltazoCtrl.GetParamInt(MeltazoControlID.SpkConfig, out spkConfigID))
            {
                for (int i = 0; i < cboxSelectSpeaker.Items.Count; ++i)
                {
                    if ((uint)(cboxSelectSpeaker.Items[i] as ComboBoxItem).Tag == spkConfigID)
                    {
                        cboxSelectSpeaker.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Re-reads SpkConfig so the combo box follows a restore to defaults.
        /// </summary>
        public void ReloopSpeakerSelectionWhenRestoreDefault()
        {

            SelectCurrentSpkConfig();

        }

        public void ReloopSpeakerEnhancementPresetWhenRestoreDefault()
        {
            SelectCurrentSpkEnhancementPreset();
        }

        /// <summary>
        /// The preset ID is used as an index into both mSpkEnhancementList and cboxPick, so the two
        /// must list presets in the same order. For example, ID 2 shows the third entry's image and
        /// selects cboxPick index 2.
        /// </summary>
        private void SelectCurrentSpkEnhancementPreset()
        {
            uint spkEnhancementID;
            byte[] byteImageFile;
            string strPath;
            // Reads the preset for target 0x80000000, the same tag Page_Loaded marks as
            // headphones.
            if (MeltazoCtrl.GetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0x80000000, out spkEnhancementID))
            {
                // The byte buffer is twice the element count. BlockCopy therefore copies the whole
                // array when each element is two bytes. The bytes are decoded as UTF-16, and NUL
                // padding is trimmed from both ends to get the image path.
                byteImageFile = new byte[mSpkEnhancementList[Convert.ToInt32(spkEnhancementID)].imageFile.Length * 2];
                Buffer.BlockCopy(mSpkEnhancementList[Convert.ToInt32(spkEnhancementID)].imageFile, 0, byteImageFile, 0, byteImageFile.Length);
                strPath = System.Text.Encoding.Unicode.GetString(byteImageFile).Trim('\0');

                // If building the Uri or loading the bitmap throws, the headphone picture is
                // cleared and the exception goes no further.
                try
                {
                    imgHeadphones.Source = new BitmapImage(new System.Uri(strPath));

                }
                catch
                {
                    imgHeadphones.Source = null;
                }

                cboxPick.SelectedIndex = Convert.ToInt32(spkEnhancementID);
            }
            else
            {

                // When the read fails, preset 0 is written for the same target and entry 0 is
                // shown. This path needs mSpkEnhancementList to be non-empty.
                MeltazoCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0, 0x80000000);
                byteImageFile = new byte[mSpkEnhancementList[0].imageFile.Length * 2];
                Buffer.BlockCopy(mSpkEnhancementList[0].imageFile, 0, byteImageFile, 0, byteImageFile.Length);
                strPath = System.Text.Encoding.Unicode.GetString(byteImageFile).Trim('\0');

                try
                {
                    imgHeadphones.Source = new BitmapImage(new System.Uri(strPath));

                }
                catch
                {
                    imgHeadphones.Source = null;
                }

                cboxPick.SelectedIndex = 0;
            }



        }

        /// <summary>
        /// Stores the configuration ID as a boxed uint in Tag. Every (uint) unboxing of a
        /// cboxSelectSpeaker item on this page depends on that type.
        /// </summary>
        private void AddComboBoxItem(ComboBox AComboBox, uint ASpkConfigID, string AContent)
        {
            ComboBoxItem cboxItem = new ComboBoxItem();
            cboxItem.Foreground = MeltazoUtil.GetComboboxTextColor();
            cboxItem.Content = AContent;
            cboxItem.Tag = ASpkConfigID;
            AComboBox.Items.Add(cboxItem);
        }



        /// <summary>
        /// Rebuilds the combo box from MeltazoCtrl's list of configurations. It then selects the
        /// active configuration, or disables the related controls when the list is empty.
        /// </summary>
        private void UpdateSpkConfigList()
        {

            // If an item was selected, clearing the selection before the items makes
            // SelectionChanged run once with no item. GetCurrentSpeakerConfig returns 0, so
            // nothing is written, and the handler returns after its reset steps.
            cboxSelectSpeaker.SelectedIndex = -1;
            cboxSelectSpeaker.Items.Clear();
            List<CTSoundCore._stEnumSpeakerConfigData> activeList = new List<CTSoundCore._stEnumSpeakerConfigData>();

            if (MeltazoCtrl.GetSpkConfigList(MeltazoControlID.SpkEnumSpkConfig, activeList))
            {
                for (int i = 0; i < activeList.Count; ++i)
                {
                    string name = MeltazoUtil.GetSpeakerConfigStr(activeList[i].speakerMask);
                    // A mask for which GetSpeakerConfigStr returns an empty name gets no item.
                    if (name != "")
                    {
                        AddComboBoxItem(cboxSelectSpeaker, activeList[i].speakerMask, name);
                    }
                }
            }
            else if (MeltazoUtil.IsInternalTest())
            {
                // Internal-test placeholders all carry tag 0. Selecting one writes nothing to
                // SpkConfig, and the selection handler's final branch lays it out with
                // CallSurroundSpeaker.
                AddComboBoxItem(cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrBuildInSpeakers"));
                AddComboBoxItem(cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrHeadphones"));
                AddComboBoxItem(cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrSpeakers"));
                AddComboBoxItem(cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrStereo"));
                AddComboBoxItem(cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrQuadraphonic"));
                AddComboBoxItem(cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStr51Surround"));
                AddComboBoxItem(cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStr71Surround"));
            }

            if (cboxSelectSpeaker.Items.Count > 0)
            {
                cboxSelectSpeaker.IsEnabled = true;
                // The visibility changes run after SelectCurrentSpkConfig, whose selection change
                // has already applied the layout.
                SelectCurrentSpkConfig();
                GridSpeakerConfigurationAndCalibration.Visibility = Visibility.Visible;
                GridTest.Visibility = Visibility.Visible;

            }
            else
            {
                // With no configurations, the pick box, calibration button and Test grid are
                // turned off, so no action can run against an empty list.
                cboxSelectSpeaker.IsEnabled = false;
                cboxPick.Visibility = Visibility.Hidden;
                ckSpeakerConfigurationAndCalibration.Foreground = Brushes.Gray;
                btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonDisable");
                GridSpeakerConfigurationAndCalibration.IsEnabled = false;
                GridTest.Visibility = Visibility.Hidden;
            }
        }




        private void btnPlayControlForAllSpeaker_Click(object sender, RoutedEventArgs e)
        {

        }



        /// <summary>
        /// InitializeComponent subscribes this handler to the page's MouseEnter. Its body is empty,
        /// so entering the page changes no state.
        /// </summary>
        private void Page_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// InitializeComponent subscribes this handler to MouseLeave. Like Page_MouseEnter, it
        /// changes no state.
        /// </summary>
        private void Page_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        #endregion
    }
}
