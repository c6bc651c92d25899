/*
 * Drives a settings panel for the digital output's sample rate, bit depth and two encoding modes,
 * keeping its radio buttons in step with device properties read and written through GlobalClass.
 * EventHandlerMapping looks up the named XAML controls, attaches the click handlers and runs
 * FormatSupportCheck, which asks the device which encodings and rate/depth pairs it supports and
 * shows or collapses each option's canvas to match. GetUIValue refreshes the panel from the
 * device, and the click handlers write changed choices back. Turning on either encoding pins the
 * bit depth to 16 and locks the depth buttons. SetPropertyValue applies a profile passed in as
 * XML, and UnloadUI detaches the handlers and drops every control reference.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml;
using System.Collections.Generic;

namespace APO_CPL
{
    /// <summary>
    /// Parallel lookup tables share one index per option, so index 2 of the frequency tables means
    /// the value 88200, the button "Hz88200" and the canvas "Canvas_Hz88200" together.
    /// </summary>
    public class apoSPDIFOutSamplingRate : IAPOInterface
    {
        /// <summary>
        /// Six rate buttons, filled by EventHandlerMapping in the order of
        /// m_FrequencyUIControlName.
        /// </summary>
        private RadioButton[] m_BtnFrequency;
        private RadioButton[] m_BtnBitDepth;
        private RadioButton m_BtnDDL;
        private RadioButton m_BtnDTS;
        /// <summary>
        /// Images beside the two depth options; they follow the depth canvases' visibility only
        /// when a depth is shown or the whole group is hidden.
        /// </summary>
        private Image[] m_IMGBits;
        private Canvas[] m_CanvasFrequency;
        /// <summary>
        /// Index 0 holds the DTS canvas and index 1 the Dolby Digital Live canvas, matching
        /// m_PanelEncodingModeName.
        /// </summary>
        private Canvas[] m_CanvasEncodingMode;
        private Canvas[] m_CanvasBitDepth;

        /// <summary>
        /// Holds "BtnDDLDTS" after an encoding mode is switched on or found on during a refresh;
        /// Frequency_Click clears it and, while it is set, writes the clicked rate even if it
        /// equals the current one.
        /// </summary>
        private string m_BTN ="";

        private Dictionary<int, string> m_FrequencyUIControlName;
        private Dictionary<int, string> m_BitDepthUIControlName;
        private Dictionary<int, string> m_PanelFrequencyName;
        private Dictionary<int, string> m_PanelEncodingModeName;
        private Dictionary<int, string> m_PanelBitDepthName;
        private Dictionary<int, string> m_IMGBitDepthName;
        /// <summary>
        /// Maps a device sample rate to its button index; GetUIValue indexes it with the endpoint's
        /// current rate, so that rate must be one of these six keys.
        /// </summary>
        private Dictionary<uint, int> m_FrequencyValueIndex;
        /// <summary>
        /// Maps a device bit depth (16 or 24) to its button index, with the same key requirement as
        /// the rate table.
        /// </summary>
        private Dictionary<ushort, int> m_BitDepthValueIndex;

        /// <summary>
        /// Builds every name and value table and sizes each control array from its table's count: 6
        /// rate slots, and 2 slots each for depths, depth canvases, encoding canvases and images.
        /// </summary>
        public apoSPDIFOutSamplingRate()
            : base()
        {
            Name = "SPDIFOutSamplingRate";
            m_UIFileName = "apoSPDIFOutSamplingRate.xaml";
            m_DataFlow = EDataFlow.eRender;
            m_JackType = FormFactor.DigitalAudioDisplayDeviceJack;
            m_FrequencyUIControlName = new Dictionary<int, string>();
            m_FrequencyUIControlName.Add(0, "Hz44100");
            m_FrequencyUIControlName.Add(1, "Hz48000");
            m_FrequencyUIControlName.Add(2, "Hz88200");
            m_FrequencyUIControlName.Add(3, "Hz96000");
            m_FrequencyUIControlName.Add(4, "Hz176400");
            m_FrequencyUIControlName.Add(5, "Hz192000");
            m_FrequencyValueIndex = new Dictionary<uint, int>();
            m_FrequencyValueIndex.Add(44100, 0);
            m_FrequencyValueIndex.Add(48000, 1);
            m_FrequencyValueIndex.Add(88200, 2);
            m_FrequencyValueIndex.Add(96000, 3);
            m_FrequencyValueIndex.Add(176400, 4);
            m_FrequencyValueIndex.Add(192000, 5);
            m_BitDepthUIControlName = new Dictionary<int, string>();
            m_BitDepthUIControlName.Add(0, "Bits16");
            m_BitDepthUIControlName.Add(1, "Bits24");
            m_BitDepthValueIndex = new Dictionary<ushort, int>();
            m_BitDepthValueIndex.Add(16, 0);
            m_BitDepthValueIndex.Add(24, 1);
            m_PanelFrequencyName = new Dictionary<int, string>();
            m_PanelFrequencyName.Add(0, "Canvas_Hz44100");
            m_PanelFrequencyName.Add(1, "Canvas_Hz48000");
            m_PanelFrequencyName.Add(2, "Canvas_Hz88200");
            m_PanelFrequencyName.Add(3, "Canvas_Hz96000");
            m_PanelFrequencyName.Add(4, "Canvas_Hz176400");
            m_PanelFrequencyName.Add(5, "Canvas_Hz192000");
            m_PanelBitDepthName = new Dictionary<int, string>();
            m_PanelBitDepthName.Add(0, "Canvas_Bits16");
            m_PanelBitDepthName.Add(1, "Canvas_Bits24");

            m_PanelEncodingModeName = new Dictionary<int, string>();
            m_PanelEncodingModeName.Add(0, "Canvas_BtnDTS");
            m_PanelEncodingModeName.Add(1, "Canvas_BtnDDL");

            m_IMGBitDepthName = new Dictionary<int, string>();
            m_IMGBitDepthName.Add(0, "IMG16");
            m_IMGBitDepthName.Add(1, "IMG24");
            m_BtnFrequency = new RadioButton[m_FrequencyUIControlName.Count];
            m_BtnBitDepth = new RadioButton[m_BitDepthUIControlName.Count];
            m_CanvasFrequency = new Canvas[m_PanelFrequencyName.Count];

            m_CanvasEncodingMode = new Canvas[m_PanelEncodingModeName.Count];
            m_CanvasBitDepth = new Canvas[m_PanelBitDepthName.Count];

            m_IMGBits = new Image[m_IMGBitDepthName.Count];
            // Keys 2 and 3 must stay the two encoding properties, because SetPropertyValue singles
            // them out by name through m_PropertySet[2] and m_PropertySet[3]; the defaults are
            // 48000 Hz, 16 bits and both encodings off.
            m_PropertySet = new Dictionary<int, ProfilePropertySet>();
            m_PropertySet.Add(0, new ProfilePropertySet("DevSampleRateControl", "", typeof(uint), (uint)48000, "", null));
            m_PropertySet.Add(1, new ProfilePropertySet("DevBitDepthControl", "", typeof(ushort), (ushort)16, "", null));
            m_PropertySet.Add(2, new ProfilePropertySet("DTSInteractiveControl", "", typeof(uint), (uint)0, "", null));
            m_PropertySet.Add(3, new ProfilePropertySet("DolbyDigitalLiveControl", "", typeof(uint), (uint)0, "", null));
            // Row 0 pairs the DTS control property with its status name and row 1 does the same
            // for Dolby Digital Live.
            EnablePropertyName = new string[2, 2];

            EnablePropertyName[0, 0] = "DTSInteractiveControl";
            EnablePropertyName[0, 1] = "EffectStatus_Interactive";
            EnablePropertyName[1, 0] = "DolbyDigitalLiveControl";
            EnablePropertyName[1, 1] = "EffectStatus_DL";
        }

        /// <summary>
        /// Does nothing when arg2 is null; otherwise it updates only the check states and the
        /// enabled, visible options, and writes to the device only in the fallback to 16 bits and
        /// 48000 Hz.
        /// </summary>
        public override void GetUIValue(object arg1, object arg2)
        {
            int ibRtn = 0;
            object oValue = null;

            // CB_EVENT_DEVICE_FORMAT means a full refresh: support flags, visibility and every
            // check state are rebuilt. Any other non-null argument only re-reads the two encoding
            // states and reselects the current rate and depth, without re-running the support checks.
            if (arg2 != null && arg2.Equals(GlobalClass.CB_EVENT_DEVICE_FORMAT))
            {
                // FormatSupportCheck already sets both encoding options and runs the rate and
                // depth checks; the steps below repeat the encoding queries and then also read
                // each encoding's current on/off value.
                FormatSupportCheck();
                // A failed query leaves the button disabled, unchecked and its canvas collapsed to
                // 0x0, so an option the device can't report is hidden rather than shown stale.
                ibRtn = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "IsSupportDolbyDigitalLive", null, ref oValue, typeof(UInt32));
                m_BtnDDL.IsEnabled = false;
                m_BtnDDL.IsChecked = false;
                // Index 1 of m_CanvasEncodingMode is the Dolby Digital Live canvas and index 0 is
                // the DTS one, following the order in m_PanelEncodingModeName.
                m_CanvasEncodingMode[1].Height = 0;
                m_CanvasEncodingMode[1].Width = 0;
                m_CanvasEncodingMode[1].Visibility = Visibility.Hidden;
                if (ibRtn == GlobalClass.ACL_ERROR_NO_ERROR)
                {
                    m_BtnDDL.IsEnabled = Convert.ToBoolean(oValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    if (m_BtnDDL.IsEnabled.Equals(true))
                    {
                        m_CanvasEncodingMode[1].Height = 25;
                        m_CanvasEncodingMode[1].Width = 150;
                        m_CanvasEncodingMode[1].Visibility = Visibility.Visible;
                        ibRtn = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "DolbyDigitalLiveControl", null, ref oValue, typeof(UInt32));
                        if (ibRtn == GlobalClass.ACL_ERROR_NO_ERROR)
                        {
                            m_BtnDDL.IsChecked = Convert.ToBoolean(oValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                        }
                    }
                }

                ibRtn = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "IsSupportDTSInteractive", null, ref oValue, typeof(UInt32));
                m_BtnDTS.IsEnabled = false;
                m_BtnDTS.IsChecked = false;
                m_CanvasEncodingMode[0].Height = 0;
                m_CanvasEncodingMode[0].Width = 0;
                m_CanvasEncodingMode[0].Visibility = Visibility.Hidden;
                if (ibRtn == GlobalClass.ACL_ERROR_NO_ERROR)
                {
                    m_BtnDTS.IsEnabled = Convert.ToBoolean(oValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    if (m_BtnDTS.IsEnabled.Equals(true))
                    {
                        m_CanvasEncodingMode[0].Height = 25;
                        m_CanvasEncodingMode[0].Width = 150;
                        m_CanvasEncodingMode[0].Visibility = Visibility.Visible;
                        ibRtn = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "DTSInteractiveControl", null, ref oValue, typeof(UInt32));
                        if (ibRtn == GlobalClass.ACL_ERROR_NO_ERROR)
                        {
                            m_BtnDTS.IsChecked = Convert.ToBoolean(oValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                        }
                    }
                }
                // IsChecked is a nullable bool, so Equals(true) is false for both null and false;
                // only a definite check enters the encoded-output path.
                if (m_BtnDTS.IsChecked.Equals(true) || m_BtnDDL.IsChecked.Equals(true))
                {
                    // With an encoding on, the depth is shown as 16 and both depth buttons are
                    // locked, and the rate options are rechecked against the device's current
                    // depth.
                    m_BtnBitDepth[m_BitDepthValueIndex[16]].IsChecked = true;
                    for (int i = 0; i < m_BitDepthUIControlName.Count; i++)
                    {
                        
                        m_BtnBitDepth[i].IsEnabled = false;
                    }
                    // No rate button is checked on this path; the marker lets the next rate click
                    // be written even when it matches the current rate.
                    m_BTN = "BtnDDLDTS";
                    SampleRateSupportCheck(EndpointObject.m_BitDepth);                    
                }
                else
                {
                    // Falls back to 16 bits and 48000 Hz whenever the device reports a rate or
                    // depth missing from the tables, for example 32000 Hz, since the indexers
                    // below need a known key.
                    if (!m_FrequencyValueIndex.ContainsKey(EndpointObject.m_SampleRate) || !m_BitDepthValueIndex.ContainsKey(EndpointObject.m_BitDepth))
                    {
                        GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "DevBitDepthControl", (UInt16)16, null);
                        GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "DevSampleRateControl", (uint)48000, null);
                    }
                    // Checks the buttons for the current format, then limits each list to what
                    // pairs with the other value: depths valid at this rate, rates valid at this
                    // depth.
                    m_BtnFrequency[m_FrequencyValueIndex[EndpointObject.m_SampleRate]].IsChecked = true;
                    m_BtnBitDepth[m_BitDepthValueIndex[EndpointObject.m_BitDepth]].IsChecked = true;
                    BitDepthSupportCheck(EndpointObject.m_SampleRate);
                    SampleRateSupportCheck(EndpointObject.m_BitDepth);
                }
            }
            else if (arg2 != null)
            {
                // The lighter refresh reads the encoding state only for enabled buttons, so an
                // encoding the device doesn't support keeps the unchecked state from the last full
                // refresh.
                if (m_BtnDDL.IsEnabled.Equals(true))
                {
                    ibRtn = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "DolbyDigitalLiveControl", null, ref oValue, typeof(UInt32));
                    if (ibRtn == GlobalClass.ACL_ERROR_NO_ERROR)
                    {
                        m_BtnDDL.IsChecked = Convert.ToBoolean(oValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    }
                }
                if (m_BtnDTS.IsEnabled.Equals(true))
                {
                    ibRtn = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "DTSInteractiveControl", null, ref oValue, typeof(UInt32));
                    if (ibRtn == GlobalClass.ACL_ERROR_NO_ERROR)
                    {
                        m_BtnDTS.IsChecked = Convert.ToBoolean(oValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    }
                }
                // The rate and depth indexers need the endpoint's current values to be table keys;
                // this path does not run the 16/48000 fallback first.
                m_BtnFrequency[m_FrequencyValueIndex[EndpointObject.m_SampleRate]].IsChecked = true;
                m_BtnBitDepth[m_BitDepthValueIndex[EndpointObject.m_BitDepth]].IsChecked = true;
            }
        }

        /// <summary>
        /// For each depth button, asks "IsSupportFormat" with the button's depth and the given
        /// rate, then enables and shows the buttons the device accepts.
        /// </summary>
        private void BitDepthSupportCheck(uint SampleRate)
        {
            object oSupport = null;
            Boolean flagCanvasHidden = false;
            for (int i = 0; i < m_BtnBitDepth.Length; i++)
            {
                oSupport = null;
                // oSupport is cleared before each query so a failed call can't leave the previous
                // button's answer behind; a null result converts to false.
                GlobalClass.GetPropertyValue(EndpointObject.DevInfo
                                            , "IsSupportFormat"
                                            , new object[] { (UInt16)2
                                                           , Convert.ToUInt16(m_BtnBitDepth[i].Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat)
                                                           , SampleRate}
                                            , ref oSupport
                                            , typeof(Int32), 0, false);
                // Each canvas starts collapsed to 0x0 and hidden and is widened to 120x25 only
                // once support is confirmed.
                m_CanvasBitDepth[i].Height = 0;
                m_CanvasBitDepth[i].Width = 0;
                m_CanvasBitDepth[i].Visibility = Visibility.Hidden;
                try
                {
                    // A value that can't be converted to a boolean lands in the catch and disables
                    // the button; the canvas stays collapsed from the lines above.
                    m_BtnBitDepth[i].IsEnabled = Convert.ToBoolean(oSupport, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    if (m_BtnBitDepth[i].IsEnabled.Equals(true))
                    {
                        m_CanvasBitDepth[i].Height = 25;
                        m_CanvasBitDepth[i].Width = 120;
                        m_CanvasBitDepth[i].Visibility = Visibility.Visible;
                        m_IMGBits[i].Visibility = Visibility.Visible;
                    }
                    else
                    { 
                        // Any depth not supported at this rate marks the whole depth group for
                        // hiding, not just that one option.
                        flagCanvasHidden = true;
                    }
                }
                catch (Exception)
                {
                    m_BtnBitDepth[i].IsEnabled = false;
                }
            }
            // For example, if 24-bit is rejected at 192000 Hz, the 16-bit button stays enabled but
            // both depth canvases and images are hidden, so the depth choice disappears as a
            // group.
            if (flagCanvasHidden.Equals(true))
            {
                for (int i = 0; i < m_BtnBitDepth.Length; i++)
                {
                    m_CanvasBitDepth[i].Height = 0;
                    m_CanvasBitDepth[i].Width = 0;
                    m_CanvasBitDepth[i].Visibility = Visibility.Hidden;
                    m_IMGBits[i].Visibility = Visibility.Hidden;
                }

            }
        }

        /// <summary>
        /// Same query and show/hide pattern as BitDepthSupportCheck, with the depth fixed and the
        /// rate taken from each button's Tag, except that each rate canvas is shown or hidden on
        /// its own with no group hiding.
        /// </summary>
        private void SampleRateSupportCheck(ushort BitDepth)
        {
            object oSupport = null;
            for (int i = 0; i < m_BtnFrequency.Length; i++)
            {
                oSupport = null;
                // For example, at 24 bits a device that rejects 176400 Hz gets only that canvas
                // collapsed, and the other five rates stay visible.
                GlobalClass.GetPropertyValue(EndpointObject.DevInfo
                                             , "IsSupportFormat"
                                             , new object[] { (UInt16)2
                                                            , BitDepth
                                                            , Convert.ToUInt32(m_BtnFrequency[i].Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat)
                                             }
                                             , ref oSupport
                                             , typeof(Int32), 0, false);
                m_CanvasFrequency[i].Height = 0;
                m_CanvasFrequency[i].Width = 0;
                m_CanvasFrequency[i].Visibility = Visibility.Hidden;
                try
                {
                    m_BtnFrequency[i].IsEnabled = Convert.ToBoolean(oSupport, GlobalClass.NumberFormatBy_enUS.NumberFormat);                    
                    if (m_BtnFrequency[i].IsEnabled.Equals(true))
                    {
                        m_CanvasFrequency[i].Height = 25;
                        m_CanvasFrequency[i].Width = 120;
                        m_CanvasFrequency[i].Visibility = Visibility.Visible;
                    }
                }
                catch (Exception)
                {
                    m_BtnFrequency[i].IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Detaches every click handler and nulls the control references; EventHandlerMapping must
        /// run again before GetUIValue or the support checks touch the controls, or they
        /// dereference null.
        /// </summary>
        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < m_BtnFrequency.Length; i++)
            {
                m_BtnFrequency[i].Click -= Frequency_Click;
                m_BtnFrequency[i] = null;
            }
            for (int i = 0; i < m_BtnBitDepth.Length; i++)
            {
                m_BtnBitDepth[i].Click -= BitDepth_Click;
                m_BtnBitDepth[i] = null;
                m_IMGBits[i] = null;
            }
            for (int i = 0; i < m_CanvasFrequency.Length; i++)
            {
                m_CanvasFrequency[i] = null;
            }
            for (int i = 0; i < m_CanvasBitDepth.Length; i++)
            {
                m_CanvasBitDepth[i] = null;
            }
            for (int n = 0; n < m_CanvasEncodingMode.Length; n++)
            {
                m_CanvasEncodingMode[n] = null;
            }

            m_BtnDDL.Click -= BtnDDL_Click;
            m_BtnDTS.Click -= BtnDTS_Click;
            m_BtnDDL = null;
            m_BtnDTS = null;

            // The base unload runs last, after this class has released its own references.
            base.UnloadUI(sender, e);
        }

        /// <summary>
        /// Writes the clicked rate when it differs from the device's current rate, or when an
        /// encoding was just switched on, and the write also clears the marker.
        /// </summary>
        private void Frequency_Click(object sender, RoutedEventArgs e)
        {
            uint SampleRate = Convert.ToUInt32((sender as RadioButton).Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            // Without the marker test, a click on the rate already in use after enabling an
            // encoding would write nothing.
            if (EndpointObject.m_SampleRate != SampleRate || m_BTN=="BtnDDLDTS")
            {
                m_BTN="";
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "DevSampleRateControl", SampleRate, null);

            }
        }

        /// <summary>
        /// Writes the clicked depth only when it differs from the current one; the depth buttons
        /// are disabled while an encoding is on.
        /// </summary>
        private void BitDepth_Click(object sender, RoutedEventArgs e)
        {
            ushort BitDepth = Convert.ToUInt16((sender as RadioButton).Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if (EndpointObject.m_BitDepth != BitDepth)
            {
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "DevBitDepthControl", BitDepth, null);
            }
        }

        /// <summary>
        /// Compares the device's current Dolby Digital Live value with the button's new check state
        /// and, when they differ, writes 1 and applies the encoded-output lockout on the depth
        /// buttons.
        /// </summary>
        private void BtnDDL_Click(object sender, RoutedEventArgs e)
        {
            int ibRtn = 0;
            object oValue = null;
            bool formerOneIsChecked = false;
            // If the read fails, the previous state counts as off, so a checked button always
            // counts as a change.
            ibRtn = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "DolbyDigitalLiveControl", null, ref oValue, typeof(UInt32));
            if (ibRtn == GlobalClass.ACL_ERROR_NO_ERROR)
            {
                formerOneIsChecked = Convert.ToBoolean(oValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            }

            // For example, the device reports 0 and the click has checked the button, so false
            // differs from true and the write goes ahead; with the device already at 1, nothing is
            // written.
            if (!formerOneIsChecked.Equals(m_BtnDDL.IsChecked))
            {
                // The lockout mirrors GetUIValue's encoded path: the marker is set, 16-bit is
                // checked, and every depth button is disabled.
                ibRtn = GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "DolbyDigitalLiveControl", (uint)1, null);
                m_BTN = "BtnDDLDTS";
                m_BtnBitDepth[m_BitDepthValueIndex[16]].IsChecked = true;

                for (int i = 0; i < m_BitDepthUIControlName.Count; i++)
                {
                    if (Convert.ToUInt16(m_BtnBitDepth[i].Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat) == 16)
                    {
                        m_BtnBitDepth[i].IsChecked = true;
                    }
                    m_BtnBitDepth[i].IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Same flow as BtnDDL_Click for the DTS control property: read the previous state, and
        /// when it differs from the button, write 1 and lock the depth buttons at 16 bits.
        /// </summary>
        private void BtnDTS_Click(object sender, RoutedEventArgs e)
        {
            int ibRtn = 0;
            object oValue = null;
            bool formerOneIsChecked = false;
            ibRtn = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "DTSInteractiveControl", null, ref oValue, typeof(UInt32));
            if (ibRtn == GlobalClass.ACL_ERROR_NO_ERROR)
            {
                formerOneIsChecked = Convert.ToBoolean(oValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            }

            // A failed read leaves the previous state as off, so a checked button counts as a
            // change.
            if (!formerOneIsChecked.Equals(m_BtnDTS.IsChecked))
            {
                ibRtn = GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "DTSInteractiveControl", Convert.ToUInt32(1, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
                m_BTN = "BtnDDLDTS";
                m_BtnBitDepth[m_BitDepthValueIndex[16]].IsChecked = true;

                for (int i = 0; i < m_BitDepthUIControlName.Count; i++)
                {
                    if (Convert.ToUInt16(m_BtnBitDepth[i].Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat) == 16)
                    {
                        m_BtnBitDepth[i].IsChecked = true;
                    }
                    m_BtnBitDepth[i].IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Resets both encoding buttons to unchecked, then enables and shows each one only if its
        /// support query succeeds and returns true; the two canvases open to 150x25.
        /// </summary>
        private void FormatSupportCheck()
        {
            int ibRtn = 0;
            object oValue = null;
            ibRtn = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "IsSupportDolbyDigitalLive", null, ref oValue, typeof(UInt32));
            m_BtnDDL.IsEnabled = false;
            m_BtnDDL.IsChecked = false;
            m_CanvasEncodingMode[1].Height = 0;
            m_CanvasEncodingMode[1].Width = 0;
            m_CanvasEncodingMode[1].Visibility = Visibility.Hidden;
            if (ibRtn == GlobalClass.ACL_ERROR_NO_ERROR)
            {
                m_BtnDDL.IsEnabled = Convert.ToBoolean(oValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                if (m_BtnDDL.IsEnabled.Equals(true))
                {
                    m_CanvasEncodingMode[1].Height = 25;
                    m_CanvasEncodingMode[1].Width = 150;
                    m_CanvasEncodingMode[1].Visibility = Visibility.Visible;
                }
            }

            ibRtn = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "IsSupportDTSInteractive", null, ref oValue, typeof(UInt32));
            m_BtnDTS.IsEnabled = false;
            m_BtnDTS.IsChecked = false;
            m_CanvasEncodingMode[0].Height = 0;
            m_CanvasEncodingMode[0].Width = 0;
            m_CanvasEncodingMode[0].Visibility = Visibility.Hidden;
            if (ibRtn == GlobalClass.ACL_ERROR_NO_ERROR)
            {
                m_BtnDTS.IsEnabled = Convert.ToBoolean(oValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                if (m_BtnDTS.IsEnabled.Equals(true))
                {
                    m_CanvasEncodingMode[0].Height = 25;
                    m_CanvasEncodingMode[0].Width = 150;
                    m_CanvasEncodingMode[0].Visibility = Visibility.Visible;
                }
            }
            // Same fallback as GetUIValue: if the current rate or depth is missing from the
            // tables, 16 bits and 48000 Hz are written.
            if (!m_FrequencyValueIndex.ContainsKey(EndpointObject.m_SampleRate) || !m_BitDepthValueIndex.ContainsKey(EndpointObject.m_BitDepth))
            {
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "DevBitDepthControl", (UInt16)16, null);
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "DevSampleRateControl", (uint)48000, null);
            }
            // The depth check runs at the current rate and the rate check at the current depth, so
            // each list shows only options that pair with the other current value.
            BitDepthSupportCheck(EndpointObject.m_SampleRate);
            SampleRateSupportCheck(EndpointObject.m_BitDepth);
        }

        /// <summary>
        /// Controls are looked up by the names in the tables; a name missing from the XAML yields
        /// null, and attaching the handler then throws.
        /// </summary>
        public override int EventHandlerMapping()
        {
            for (int i = 0; i < m_BitDepthUIControlName.Count; i++)
            {
                m_CanvasBitDepth[i] = (Canvas)m_UI.FindName(m_PanelBitDepthName[i]);//跟隨按鈕 顯示和 隱藏 Canvas 
                // m_CanvasEncodingMode is filled inside the bit-depth loop, which only works because
                // both tables have exactly two entries; changing either count breaks this.
                m_CanvasEncodingMode[i] = (Canvas)m_UI.FindName(m_PanelEncodingModeName[i]);
                m_BtnBitDepth[i] = (RadioButton)m_UI.FindName(m_BitDepthUIControlName[i]);
                m_BtnBitDepth[i].Click += BitDepth_Click;
                m_IMGBits[i] = (Image)m_UI.FindName(m_IMGBitDepthName[i]);
            }
            for (int i = 0; i < m_FrequencyUIControlName.Count; i++)
            {
                m_CanvasFrequency[i] = (Canvas)m_UI.FindName(m_PanelFrequencyName[i]);
                m_BtnFrequency[i] = (RadioButton)m_UI.FindName(m_FrequencyUIControlName[i]);
                m_BtnFrequency[i].Click += Frequency_Click;
            }
            // The encoding buttons must be found before FormatSupportCheck below, which
            // dereferences them.
            m_BtnDDL = (RadioButton)m_UI.FindName("BtnDDL");
            m_BtnDDL.Click += BtnDDL_Click;
            m_BtnDTS = (RadioButton)m_UI.FindName("BtnDTS");
            m_BtnDTS.Click += BtnDTS_Click;
            // The support check runs only after every array slot holds its control, and the base
            // mapping runs after it; 0 is always returned.
            FormatSupportCheck();
            base.EventHandlerMapping();
            return 0;
        }

        /// <summary>
        /// Returns 1 if the XML can't be parsed and 0 otherwise; only the children of the first
        /// ApoEffect element are read.
        /// </summary>
        public override int SetPropertyValue(String propertyValue)
        {
            XmlDocument xmlObj = new XmlDocument();
            try
            {
                xmlObj.LoadXml(propertyValue);
            }
            catch (Exception)
            {
                return 1;
            }
            // Each child node must be an element carrying all six attributes, because GetNamedItem
            // gives null for a missing attribute and .Value is then read from it.
            XmlNodeList nodesetEffect = xmlObj.GetElementsByTagName("ApoEffect");
            String[] sName = new String[nodesetEffect[0].ChildNodes.Count];
            String[] sValue = new String[nodesetEffect[0].ChildNodes.Count];
            String[] sUIName = new String[nodesetEffect[0].ChildNodes.Count];
            String[] sValueType = new String[nodesetEffect[0].ChildNodes.Count];
            String[] sArgs = new String[nodesetEffect[0].ChildNodes.Count];
            String[] sArgsType = new String[nodesetEffect[0].ChildNodes.Count];
            int iEnabledIndex = -1;
            for (int i = 0; i < nodesetEffect[0].ChildNodes.Count; i++)
            {
                sName[i] = nodesetEffect[0].ChildNodes[i].Attributes.GetNamedItem("Name").Value;
                sValue[i] = nodesetEffect[0].ChildNodes[i].Attributes.GetNamedItem("Value").Value;
                sUIName[i] = nodesetEffect[0].ChildNodes[i].Attributes.GetNamedItem("UIName").Value;
                sValueType[i] = nodesetEffect[0].ChildNodes[i].Attributes.GetNamedItem("ValueType").Value;
                sArgs[i] = nodesetEffect[0].ChildNodes[i].Attributes.GetNamedItem("Args").Value;
                sArgsType[i] = nodesetEffect[0].ChildNodes[i].Attributes.GetNamedItem("ArgsType").Value;
                // If more than one encoding entry is "1", the last one in document order is the
                // one applied.
                if (sName[i].Equals(m_PropertySet[2].Name) || sName[i].Equals(m_PropertySet[3].Name))//replace some propert with value 1
                {
                    if (sValue[i].Equals("1"))
                    {
                        iEnabledIndex = i;
                    }
                }
            }
            // An enabled encoding takes over the whole profile: only that property is written, and
            // the rate and depth entries are skipped, for example with DolbyDigitalLiveControl="1"
            // and DevSampleRateControl="44100".
            if (iEnabledIndex != -1)
            {
                Type vType = Type.GetType(sValueType[iEnabledIndex]);
                Type aType = Type.GetType(sArgsType[iEnabledIndex]);
                // An empty Args string means no index; otherwise Args is converted to the type
                // named by ArgsType, and both ValueType and ArgsType must be names Type.GetType
                // can resolve.
                Object[] index = (sArgs[iEnabledIndex].Equals("")) ? null : new Object[] { Convert.ChangeType(sArgs[iEnabledIndex], aType, GlobalClass.NumberFormatBy_enUS.NumberFormat) };
                Object oValue = null;
                int ibRtn = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, sName[iEnabledIndex], null, ref oValue, vType);
                if (ibRtn == GlobalClass.ACL_ERROR_NO_ERROR)
                {
                    // Both sides are converted to the value type before comparing, so "44100"
                    // against a device value of 48000 differs and is written, while an equal value
                    // causes no write.
                    if (!Convert.ChangeType(sValue[iEnabledIndex], vType, GlobalClass.NumberFormatBy_enUS.NumberFormat).Equals(Convert.ChangeType(oValue, vType, GlobalClass.NumberFormatBy_enUS.NumberFormat)))
                    {
                        GlobalClass.SetPropertyValue(EndpointObject.DevInfo, sName[iEnabledIndex], Convert.ChangeType(sValue[iEnabledIndex], vType, GlobalClass.NumberFormatBy_enUS.NumberFormat), index);
                    }
                }
                return 0;
            }
            // Reached only when no encoding entry is "1"; encoding entries set to 0 are skipped
            // here too, so this path never writes either encoding property.
            for (int i = 0; i < sName.Length; i++)
            {
                if (!sName[i].Equals(m_PropertySet[2].Name) && !sName[i].Equals(m_PropertySet[3].Name))//Set other propert value
                {
                    Type vType = Type.GetType(sValueType[i]);
                    Type aType = Type.GetType(sArgsType[i]);
                    Object[] index = (sArgs[i].Equals("")) ? null : new Object[] { Convert.ChangeType(sArgs[i], aType, GlobalClass.NumberFormatBy_enUS.NumberFormat) };
                    Object oValue = null;
                    int ibRtn = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, sName[i], null, ref oValue, vType);
                    if (ibRtn == GlobalClass.ACL_ERROR_NO_ERROR)
                    {
                        if (!Convert.ChangeType(sValue[i], vType, GlobalClass.NumberFormatBy_enUS.NumberFormat).Equals(Convert.ChangeType(oValue, vType, GlobalClass.NumberFormatBy_enUS.NumberFormat)))
                        {
                            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, sName[i], Convert.ChangeType(sValue[i], vType, GlobalClass.NumberFormatBy_enUS.NumberFormat), index);
                        }
                    }
                }
            }
            return 0;
        }
    }
}
