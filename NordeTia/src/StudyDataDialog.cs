/*
 * Collects the settings for one chart study (moving average, Bollinger bands, oscillator,
 * momentum, RSI or parabolic) from the tab the user has selected, and turns them into a
 * StudySettings of named string parameters. The constructor builds the controls, then fills every
 * tab's combo boxes and default values. On OK, validation runs in two stages: first through
 * validateControls, then on only the selected tab's fields. A getter matching that tab is then
 * picked, and it is called only if no check set Cancel. Its result goes to StudyParameters, after
 * which fillFormula runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace NordeTia
{
    internal sealed partial class StudyDataDialog : BaseStudyDataDialog
    {
        /// <summary>
        /// Key is the text shown in the type combo boxes, and Value is the short code sent as the
        /// MAType parameter. The getters look up this list by the combo's SelectedIndex, so the
        /// combo items must stay in this list's order. For example, picking "Exponential" (index 2)
        /// sends "Exp".
        /// </summary>
        static readonly List<KeyValuePair<string, string>> s_maTypeNames
            = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("Simple", "Sim"),
                    new KeyValuePair<string, string>("Smooth", "Smo"),
                    new KeyValuePair<string, string>("Exponential", "Exp"),
                    new KeyValuePair<string, string>("Weighted", "Wei"),
                    new KeyValuePair<string, string>("Centered", "Cen"),
                    new KeyValuePair<string, string>("Median", "MedOp"),
                    new KeyValuePair<string, string>("Trix", "TriAvg"),
                    new KeyValuePair<string, string>("Exp Hull", "ExHull")
             };

        /// <summary>
        /// The combo's Text is sent as InputChoice, so each string here is both the label shown and
        /// the value passed on.
        /// </summary>
        static readonly string[] s_priceOutput = new string[]
            {
                "Open",
                "High",
                "Low",
                "Close",
                "Mid",
                "HLC3",
                "Avg",
                "TrueHigh",
                "TrueLow",
                "Range",
                "TrueRange",
                "TickVol",
                "Vol"
            };

        static void initPriceCombobox(ComboBox i_priceBox)
        {
            i_priceBox.Items.AddRange(s_priceOutput);
            i_priceBox.SelectedIndex = 3;  // Close
        }

        static void initTypeCombobox(ComboBox i_typeBox)
        {
            foreach (KeyValuePair<string, string> item in s_maTypeNames)
            {
                i_typeBox.Items.Add(item.Key);
            }
            i_typeBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Parses the text in the current culture and writes it back in the invariant culture, so
        /// that a value typed as "0,02" under a comma-decimal culture is sent as "0.02". A bad
        /// value throws here, so this must only run after the field has passed validation, which
        /// btnOK_Click ensures.
        /// </summary>
        static string getDouble(Control i_control)
        {
            return double.Parse(i_control.Text).ToString(CultureInfo.InvariantCulture);
        }

        public StudyDataDialog(Microsoft.Office.Interop.Excel.Application i_app)
            : base(i_app)
        {
            // Must come before the init calls, because they write into controls that
            // InitializeComponent creates.
            InitializeComponent();
            initMovingAverage();
            initBollingerBands();
            initMomentum();
            initOscillator();
            initRSI();
            initParabolic();
        }

        protected override void btnOK_Click(object sender, EventArgs e)
        {
            CancelEventArgs args = new CancelEventArgs();
            // If this stage cancels, no bar settings are filled and no tab-specific checks run.
            validateControls(args);
            if (!args.Cancel)
            {
                // Runs before the tab-specific checks, so it still runs when one of those checks
                // later cancels.
                fillBarSettings();

                // Holds the tab's parameter builder so it can be called once, after all validation
                // for the selected tab is done.
                StudyParameterGetter getter;
                if (m_studyTabs.SelectedTab == m_movingAvgTab)
                {
                    // The tab checks are called directly, because Validating events only fire when
                    // focus leaves a control. Calling them here also checks fields the user never
                    // visited. Fields on tabs that are not selected are not checked.
                    listViewChecked_Validating(m_maOutputs, args);
                    getter = getMovingAverageParams;
                }
                else if (m_studyTabs.SelectedTab == m_bbndsTab)
                {
                    stdDev_Validating(m_bbndsStdDev, args);
                    listViewChecked_Validating(m_bbndsOutputs, args);
                    getter = getBbndsParams;
                }
                else if (m_oscillatorTab == m_studyTabs.SelectedTab)
                {
                    listViewChecked_Validating(m_oscOutputs, args);
                    getter = getOscillatorParams;
                }
                else if (m_momentumTab == m_studyTabs.SelectedTab)
                {
                    listViewChecked_Validating(m_momentumOutputs, args);
                    getter = getMomentumParams;
                }
                else if (m_rsiTab == m_studyTabs.SelectedTab)
                {
                    listViewChecked_Validating(m_rsiOutputs, args);
                    getter = getRSIParams;
                }
                else if (m_parabolicTab == m_studyTabs.SelectedTab)
                {
                    parabolicStepFactor_Validating(m_parabolicStepFactor, args);
                    parabolicStartValue_Validating(m_parabolicStartValue, args);
                    parabolicMaxValue_Validating(m_parabolicMaxValue, args);
                    listViewChecked_Validating(m_parabolicOutputs, args);
                    getter = getParabolicParams;
                }
                else
                    throw new ApplicationException("Unknown study data tab");
                // A single failed check in the tab-specific stage stops the settings from being
                // built, so getDouble never sees unparsed text.
                if (!args.Cancel)
                {
                    StudyParameters = getter();
                    fillFormula();
                }
            }
        }

        void initMovingAverage()
        {
            initPriceCombobox(m_movingAveragePrice);
            initTypeCombobox(m_movingAverageType);
            // Designer limits for this control give a period range of 0 to 1000.
            m_movingAveragePeriod.Value = 21;
        }

        void initBollingerBands()
        {
            initTypeCombobox(m_bbndsType);
            initPriceCombobox(m_bbndsPrice);
            m_bbndsPeriod.Value = 20;
            // The default is written with the current culture, matching how getDouble parses it
            // back. For example, 2 shows as "2".
            const double defaultStdDev = 2;
            // Index 0 is "N". getBbndsParams sends the index itself, so "N" is sent as "0" and
            // "N-1" as "1".
            m_bbndsDivisor.SelectedIndex = 0;
            m_bbndsStdDev.Text = defaultStdDev.ToString();
        }

        void initMomentum()
        {
            initPriceCombobox(m_momentumPrice);
            m_momentumPeriod.Value = 10;
        }

        void initRSI()
        {
            initPriceCombobox(m_rsiPrice);
            m_rsiPeriod.Value = 9;
        }

        void initOscillator()
        {
            initTypeCombobox(m_oscillatorTypeMA1);
            initPriceCombobox(m_oscillatorPriceMA1);
            m_oscillatorPeriodMA1.Value = 4;
            // The offset controls allow from -10000 to 10000, so a negative offset such as -5 is
            // sent as "-5".
            m_oscillatorOffsetMA1.Value = 0;
            initTypeCombobox(m_oscillatorTypeMA2);
            initPriceCombobox(m_oscillatorPriceMA2);
            m_oscillatorPeriodMA2.Value = 8;
            m_oscillatorOffsetMA2.Value = 0;         
        }

        void initParabolic()
        {
            const double defaultStepFactor = 0.02;
            const double defaultStartValue = 0.02;
            const double defaultMaxValue = 0.2;
            // Shown in the current culture's format, such as "0.02" or "0,02", and re-read by
            // getDouble on OK.
            m_parabolicStepFactor.Text = defaultStepFactor.ToString();
            m_parabolicStartValue.Text = defaultStartValue.ToString();
            m_parabolicMaxValue.Text = defaultMaxValue.ToString();
        }

        StudySettings getMovingAverageParams()
        {
            KeyValuePair<string, string>[] parameters =
                new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>(
                        "MAType",
                        s_maTypeNames[m_movingAverageType.SelectedIndex].Value),
                    new KeyValuePair<string, string>(
                        "Period",
                        m_movingAveragePeriod.Value.ToString()),
                    new KeyValuePair<string, string>(
                        "InputChoice",
                        m_movingAveragePrice.Text)
                };
            // Sent with the study code "MA". Period is the whole-number value of the up-down
            // control, so a value of 21 becomes "21".
            return new StudySettings("MA", getSelectedOutputs(m_maOutputs), parameters);
        }

        StudySettings getBbndsParams()
        {
            KeyValuePair<string, string>[] parameters =
                new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>(
                        "MAType",
                        s_maTypeNames[m_bbndsType.SelectedIndex].Value),
                    new KeyValuePair<string, string>(
                        "Period1",
                        m_bbndsPeriod.Value.ToString()),
                    new KeyValuePair<string, string>(
                        "InputChoice",
                        m_bbndsPrice.Text),
                    new KeyValuePair<string, string>("Percent", getDouble(m_bbndsStdDev)),
                    new KeyValuePair<string, string>(
                        "Divisor",
                        m_bbndsDivisor.SelectedIndex.ToString())
                };
            return new StudySettings("BBnds", getSelectedOutputs(m_bbndsOutputs), parameters);
        }

        StudySettings getOscillatorParams()
        {
            // Each of the two averages has its own offset, type, period and price, told apart by
            // the suffix 1 or 2. The defaults are periods 4 and 8, each with offset 0.
            KeyValuePair<string, string>[] parameters =
                new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>(
                        "Offset1",
                        m_oscillatorOffsetMA1.Value.ToString()),                    
                    new KeyValuePair<string, string>(
                        "MAType1",
                        s_maTypeNames[m_oscillatorTypeMA1.SelectedIndex].Value),
                    new KeyValuePair<string, string>(
                        "Period1",
                        m_oscillatorPeriodMA1.Value.ToString()),
                    new KeyValuePair<string, string>(
                        "InputChoice1",
                        m_oscillatorPriceMA1.Text),
                    new KeyValuePair<string, string>(
                        "Offset2",
                        m_oscillatorOffsetMA2.Value.ToString()),                    
                    new KeyValuePair<string, string>(
                        "MAType2",
                        s_maTypeNames[m_oscillatorTypeMA2.SelectedIndex].Value),
                    new KeyValuePair<string, string>(
                        "Period2",
                        m_oscillatorPeriodMA2.Value.ToString()),
                    new KeyValuePair<string, string>(
                        "InputChoice2",
                        m_oscillatorPriceMA2.Text)
                };
            return new StudySettings("Osc", getSelectedOutputs(m_oscOutputs), parameters);
        }

        StudySettings getMomentumParams()
        {
            KeyValuePair<string, string>[] parameters =
                new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>(
                        "Period",
                        m_momentumPeriod.Value.ToString()),
                    new KeyValuePair<string, string>(
                        "InputChoice",
                        m_momentumPrice.Text)
                };
            return new StudySettings("Mom", getSelectedOutputs(m_momentumOutputs), parameters);
        }

        StudySettings getRSIParams()
        {
            KeyValuePair<string, string>[] parameters =
                new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>(
                        "Period",
                        m_rsiPeriod.Value.ToString()),
                    new KeyValuePair<string, string>(
                        "InputChoice",
                        m_rsiPrice.Text)
                };
            return new StudySettings("RSI", getSelectedOutputs(m_rsiOutputs), parameters);
        }

        StudySettings getParabolicParams()
        {
            // The checkbox is sent as the text "1" when checked and "0" when not.
            string atTick = m_parabolicAtTick.Checked ? "1" : "0";
            KeyValuePair<string, string>[] parameters =
                new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>(
                        "StepValue",
                        getDouble(m_parabolicStepFactor)),
                    new KeyValuePair<string, string>(
                        "StartValue",
                        getDouble(m_parabolicStartValue)),
                    new KeyValuePair<string, string>(
                        "MaxValue",
                        getDouble(m_parabolicMaxValue)),
                    new KeyValuePair<string, string>(
                        "AtTick",
                        atTick)
                };
            return new StudySettings("Para", getSelectedOutputs(m_parabolicOutputs), parameters);
        }

        /// <summary>
        /// The step factor must pass as a number from 0 to 1000, and the start and max values below
        /// as numbers from 0 to 1. Each failure is reported through ErrorProvider. These handlers
        /// fire on focus change and are also called by btnOK_Click.
        /// </summary>
        private void parabolicStepFactor_Validating(object sender, CancelEventArgs e)
        {
            ValidatingUtils.ValidateFloatNumber(m_parabolicStepFactor, e, ErrorProvider, 0, 1000);
        }

        private void parabolicStartValue_Validating(object sender, CancelEventArgs e)
        {
            ValidatingUtils.ValidateFloatNumber(m_parabolicStartValue, e, ErrorProvider, 0, 1);
        }

        private void parabolicMaxValue_Validating(object sender, CancelEventArgs e)
        {
            ValidatingUtils.ValidateFloatNumber(m_parabolicMaxValue, e, ErrorProvider, 0, 1);
        }

        /// <summary>
        /// The std dev range is 0 to 1000, the same as the parabolic step factor.
        /// </summary>
        private void stdDev_Validating(object sender, CancelEventArgs e)
        {
            ValidatingUtils.ValidateFloatNumber(m_bbndsStdDev, e, ErrorProvider, 0, 1000);
        }

        private void outputs_Validating(object sender, CancelEventArgs e)
        {
            // Serves every output list wired to it in the designer. A sender that is not a
            // ListView is ignored and leaves Cancel unchanged.
            ListView listView = sender as ListView;
            if (listView != null)
                listViewChecked_Validating(listView, e);
        }
    }
}
