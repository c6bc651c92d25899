/*
 * Drives a WPF speaker-setup panel for a render endpoint. It reads the channel-count and
 * channel-routing properties from EndpointObject.DevInfo, shows or collapses controls to match
 * them, and writes each change back on a click. EventHandlerMapping must run first: it finds the
 * controls in the loaded XAML by name, subscribes the click handlers and runs FormatSupportCheck,
 * and UnloadUI undoes both. GetUIValue rebuilds the visible state and also steps the test-sound
 * sequence. The click handlers fill m_PlayTestSoundOrder and call it with null arguments, and each
 * later call carrying the play-complete code plays the next entry. The m_IsPlaying, m_IsStoping
 * and m_IsStartPlaying flags carry that sequence state between calls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace APO_CPL
{
    public class apoSpeakerSetting : IAPOInterface
    {

        /**********RadioButton*********/
        private RadioButton m_HeadPhone;
        /// <summary>
        /// Channel-count choices. ChannelNumber_Click reads their Tag as the count to store, and
        /// FormatSupportCheck leaves each one disabled unless the device reports its format as
        /// supported.
        /// </summary>
        private RadioButton m_Channels2;
        private RadioButton m_Channels4;
        private RadioButton m_Channels6;
        private RadioButton m_Channels8;
        
        /**********CheckBox*********/
        private CheckBox m_SideBackSwap;
        /// <summary>
        /// Routing options mirrored to their Enable_* properties as 1 or 0. GetUIValue enables each
        /// one only for the channel counts whose switch case turns it on.
        /// </summary>
        private CheckBox m_WooferCenterSwap;
        private CheckBox m_ChannelCopy;
        private Button m_BtnSpeakerTest;
        /// <summary>
        /// Last channel count read or clicked, with 0 for headphone and 2, 4, 6 or 8 otherwise.
        /// BtnSpeakerTest_Click picks its test sequence from this value.
        /// </summary>
        private uint m_ChannelNumber;

        /**********Image*********/
        private RadioButton m_ImgLF;
        /// <summary>
        /// Speaker icons that double as test buttons. Clicking one queues its Tag as a channel
        /// mask, and GetUIValue checks one to highlight the channel being played.
        /// </summary>
        private RadioButton m_ImgRF;
        private RadioButton m_ImgLB;
        private RadioButton m_ImgRB;
        private RadioButton m_ImgLS;
        private RadioButton m_ImgRS;
        private RadioButton m_ImgCenter;
        private RadioButton m_ImgWoofer;
        /// <summary>
        /// Headphone icons share SingleChannelTest_Click with the speaker icons, so their Tag is
        /// queued as a channel mask the same way.
        /// </summary>
        private RadioButton m_LHP;
        private RadioButton m_RHP;
        private RadioButton m_LastPlayChannel;
        /// <summary>
        /// GetUIValue shows exactly one of these two panels: the headphone one for channel count 0
        /// and the speaker one otherwise.
        /// </summary>
        private Border m_SpeakerTestView;
        private Border m_HeadphoneTestView;
        
        /// <summary>
        /// Set by PlayTestSoundThread once playback is started, and cleared on play-complete or on
        /// reset. PlayTestSound reads it to stop a running sound before starting another.
        /// </summary>
        private bool m_IsPlaying;
        /// <summary>
        /// Set when PlayTestSound stops a running sound. The next GetUIValue call clears it and
        /// returns before the queue step, so that call neither plays the next entry nor clears the
        /// highlights.
        /// </summary>
        private bool m_IsStoping;
        /// <summary>
        /// Set by the click handlers just before they call GetUIValue, so that call plays the first
        /// queued entry without any play-complete code. It is cleared as soon as it is used.
        /// </summary>
        private bool m_IsStartPlaying;
        /// <summary>
        /// These hold the arguments for PlayTestSoundThread, which as a ThreadStart takes none.
        /// PlayTestSound writes both fields before it queues that call.
        /// </summary>
        private uint m_ChannelMask;
        private string m_WaveFileName;

        /// <summary>
        /// Filled by EventHandlerMapping from m_Canvas_AllName, index for index. Slots 0 to 3 hold
        /// the 2, 4, 6 and 8 channel rows, 4 the channel-copy row, 5 the woofer/center row and 6
        /// the side/back row. A shown row is 280 by 27, and a hidden row is 0 by 0 so it takes no
        /// space.
        /// </summary>
        private Canvas[] m_Canvas_All;
        private Dictionary<int, string> m_Canvas_AllName;
        /// <summary>
        /// Test channels stored as boxed UInt32 masks and used as a stack. GetUIValue always plays
        /// and removes the last entry, so the handlers add masks in the reverse of playback order.
        /// </summary>
        private ArrayList m_PlayTestSoundOrder;

        /// <summary>
        /// Sets the panel's data flow, form factor, XAML file and profile properties with their
        /// defaults. No control is touched here, because the fields stay unset until
        /// EventHandlerMapping finds the controls.
        /// </summary>
        public apoSpeakerSetting()
        {
            //設定DialogObject的初始值
            Name = "SpeakerSetting";
            m_UIFileName = "apoSpeakerSetting.xaml";
            m_DataFlow = EDataFlow.eRender;
            m_JackType = FormFactor.Speakers;
            m_PlayTestSoundOrder = new ArrayList();
            
            /**********Property*********/ //ISkinUIElement.ProfilePropertySet(string name, string configName, Type configType, Object defaultConfigValue, string refName, Type refType)
            m_PropertySet = new Dictionary<int, ISkinUIElement.ProfilePropertySet>();
            // Key 0 uses the same UInt16 type and default of 2 as the DevChannelNumControl reads
            // in GetUIValue and ChannelNumber_Click. Keys 1 to 5 are UInt32 flags defaulting to 0.
            m_PropertySet.Add(0, new ISkinUIElement.ProfilePropertySet("DevChannelNumControl", "", typeof(UInt16), (UInt16)2, "", null));
            m_PropertySet.Add(1, new ISkinUIElement.ProfilePropertySet("Enable_SwapSrBk_LFX", "", typeof(UInt32), (UInt32)0, "", null));
            m_PropertySet.Add(2, new ISkinUIElement.ProfilePropertySet("Enable_SwapLfeCn_LFX", "", typeof(UInt32), (UInt32)0, "", null));
            m_PropertySet.Add(3, new ISkinUIElement.ProfilePropertySet("Enable_Channel_COPY_LFX", "", typeof(UInt32), (UInt32)0, "", null));
            m_PropertySet.Add(4, new ISkinUIElement.ProfilePropertySet("Enable_SMART_VOLUME_GFX", "", typeof(UInt32), (UInt32)0, "", null));
            m_PropertySet.Add(5, new ISkinUIElement.ProfilePropertySet("EXControl", "", typeof(UInt32), (UInt32)0, "", null));
            
            m_IsPlaying = false;
            m_IsStoping = false;
            m_IsStartPlaying = false;

            // Five rows by two columns, but only column 0 is filled here. It holds the same names
            // as keys 1 to 5 of m_PropertySet, in the same order.
            EnablePropertyName = new String[5, 2];
            EnablePropertyName[0, 0] = "Enable_SwapSrBk_LFX";
            EnablePropertyName[1, 0] = "Enable_SwapLfeCn_LFX";
            EnablePropertyName[2, 0] = "Enable_Channel_COPY_LFX";
            EnablePropertyName[3, 0] = "Enable_SMART_VOLUME_GFX";
            EnablePropertyName[4, 0] = "EXControl";

            // Each key is an index into m_Canvas_All, and the array is sized from this map. Every
            // slot is dereferenced later, so each name needs a matching canvas in the loaded UI.
            m_Canvas_AllName = new Dictionary<int, string>();
            m_Canvas_AllName.Add(0, "Canvas_Channels2");
            m_Canvas_AllName.Add(1, "Canvas_Channels4");
            m_Canvas_AllName.Add(2, "Canvas_Channels6");
            m_Canvas_AllName.Add(3, "Canvas_Channels8");
            m_Canvas_AllName.Add(4, "Canvas_ChannelCopy");
            m_Canvas_AllName.Add(5, "Canvas_WooferCenterSwap");
            m_Canvas_AllName.Add(6, "Canvas_SideBackSwap");
            m_Canvas_All = new Canvas[m_Canvas_AllName.Count];
        }

        /// <summary>
        /// arg1 is compared with CB_COMPONENTTYPE_PLAYWAVE_COMPLETE and arg2 with
        /// CB_EVENT_UPDATE_BY_USER_CLICK, both through Convert.ToInt32, so null counts as 0. The
        /// first half refreshes the controls from the device on every call. The second half
        /// advances, or clears, the test-sound queue.
        /// </summary>
        public override void GetUIValue(Object arg1, Object arg2)
        {
            Object value = null;
            Boolean Enable_SwapSrBk_LFX, Enable_SwapLfeCn_LFX, Enable_Channel_COPY_LFX;
            UInt32 channelNumber;

            // value is reused through ref for every read, so each result is converted before the
            // next read replaces it. Convert.ToBoolean turns any nonzero UInt32 into a checked
            // box.
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "Enable_SwapSrBk_LFX", null, ref value, typeof(UInt32), (UInt32)0, true);
            Enable_SwapSrBk_LFX = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_SideBackSwap.IsChecked = Enable_SwapSrBk_LFX;

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "Enable_SwapLfeCn_LFX", null, ref value, typeof(UInt32), (UInt32)0, true);
            Enable_SwapLfeCn_LFX = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_WooferCenterSwap.IsChecked = Enable_SwapLfeCn_LFX;

            // Bit 0x80 of m_FeatureSupportDSP0 gates the channel-copy row. The lines below later
            // collapse canvas 4 unconditionally, and only the 4/6/8-channel cases re-show it. So
            // the row's final state follows the channel count, while this bit only decides whether
            // the checkbox state is loaded.
            if ((EndpointObject.m_FeatureSupportDSP0 & 0x80u)!=0)
            {
                GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "Enable_Channel_COPY_LFX", null, ref value, typeof(UInt32), (UInt32)0, true);
                Enable_Channel_COPY_LFX = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                m_ChannelCopy.IsChecked = Enable_Channel_COPY_LFX;

                m_Canvas_All[4].Width = 280;
                m_Canvas_All[4].Height = 27;
                m_Canvas_All[4].Visibility = Visibility.Visible;
            }
            else
            {
                m_Canvas_All[4].Width = 0;
                m_Canvas_All[4].Height = 0;
                m_Canvas_All[4].Visibility = Visibility.Hidden;
            }

            //DevChannelNumControl: 用來判斷目前使用者設定的Channel，為0:Headphone, 2:2Ch, 4:4Ch, 6:6Ch, 8:8Ch
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "DevChannelNumControl", null, ref value, typeof(UInt16), (UInt16)2, false);
            // Read with a default of 2 and narrowed to UInt16. channelNumber then selects the
            // switch case below and is kept in m_ChannelNumber for the test button.
            channelNumber = Convert.ToUInt16(value,GlobalClass.NumberFormatBy_enUS.NumberFormat);

            // All three options start disabled and only the switch re-enables them. Any count
            // other than 4, 6 or 8 therefore leaves all three disabled.
            m_ChannelCopy.IsEnabled = false;
            m_SideBackSwap.IsEnabled = false;
            m_WooferCenterSwap.IsEnabled = false;
            m_ChannelNumber = channelNumber;

            // Baseline before the switch: speaker view, every speaker icon shown and rows 4 to 6
            // collapsed. Each case changes only what differs, so a value outside the cases, such
            // as 3, keeps this layout and checks no radio button.
            m_SpeakerTestView.Visibility = Visibility.Visible;
            m_HeadphoneTestView.Visibility = Visibility.Hidden;
            m_ImgLB.Visibility = Visibility.Visible;
            m_ImgRB.Visibility = Visibility.Visible;
            m_ImgLS.Visibility = Visibility.Visible;
            m_ImgRS.Visibility = Visibility.Visible;
            m_ImgCenter.Visibility = Visibility.Visible;
            m_ImgWoofer.Visibility = Visibility.Visible;
            m_ChannelCopy.Visibility = Visibility.Visible;

            m_Canvas_All[4].Width = 0;
            m_Canvas_All[4].Height = 0;
            m_Canvas_All[4].Visibility = Visibility.Hidden;
            m_Canvas_All[5].Width = 0;
            m_Canvas_All[5].Height = 0;
            m_Canvas_All[5].Visibility = Visibility.Hidden;
            m_Canvas_All[6].Width = 0;
            m_Canvas_All[6].Height = 0;
            m_Canvas_All[6].Visibility = Visibility.Hidden;

            // Worked example for 6: Channels6 is checked, and LS and RS are hidden, leaving LF,
            // RF, LB, RB, center and woofer. The copy and woofer/center rows are shown and
            // enabled, while the side/back row stays collapsed and disabled. A count of 4 keeps
            // the four corner icons, and 2 keeps only the front pair.
            switch (channelNumber)
            {
                // Headphone setting: only the view is swapped and the copy checkbox hidden. No
                // radio button is checked here.
                case 0:
                    m_SpeakerTestView.Visibility = Visibility.Hidden;
                    m_HeadphoneTestView.Visibility = Visibility.Visible;
                    m_ChannelCopy.Visibility = Visibility.Hidden;
                    break;
                case 2:
                    m_Channels2.IsChecked = true;
                    m_ImgLB.Visibility = Visibility.Hidden;
                    m_ImgRB.Visibility = Visibility.Hidden;
                    m_ImgLS.Visibility = Visibility.Hidden;
                    m_ImgRS.Visibility = Visibility.Hidden;
                    m_ImgCenter.Visibility = Visibility.Hidden;
                    m_ImgWoofer.Visibility = Visibility.Hidden;
                    m_ChannelCopy.Visibility = Visibility.Hidden;
                    break;
                case 4:
                    m_Channels4.IsChecked = true;
                    m_ImgLS.Visibility = Visibility.Hidden;
                    m_ImgRS.Visibility = Visibility.Hidden;
                    m_ImgCenter.Visibility = Visibility.Hidden;
                    m_ImgWoofer.Visibility = Visibility.Hidden;
                    m_ChannelCopy.IsEnabled = true;

                    m_Canvas_All[4].Width = 280;
                    m_Canvas_All[4].Height = 27;
                    m_Canvas_All[4].Visibility = Visibility.Visible;
                    break;
                case 6:
                    m_Channels6.IsChecked = true;
                    m_ImgLS.Visibility = Visibility.Hidden;
                    m_ImgRS.Visibility = Visibility.Hidden;
                    m_ChannelCopy.IsEnabled = true;

                    m_Canvas_All[4].Width = 280;
                    m_Canvas_All[4].Height = 27;
                    m_Canvas_All[4].Visibility = Visibility.Visible;
                    m_WooferCenterSwap.IsEnabled = true;

                    m_Canvas_All[5].Width = 280;
                    m_Canvas_All[5].Height = 27;
                    m_Canvas_All[5].Visibility = Visibility.Visible;
                    break;
                case 8:
                    m_Channels8.IsChecked = true;
                    m_ChannelCopy.IsEnabled = true;

                    m_Canvas_All[4].Width = 280;
                    m_Canvas_All[4].Height = 27;
                    m_Canvas_All[4].Visibility = Visibility.Visible;
                    m_WooferCenterSwap.IsEnabled = true;

                    m_Canvas_All[5].Width = 280;
                    m_Canvas_All[5].Height = 27;
                    m_Canvas_All[5].Visibility = Visibility.Visible;
                    m_SideBackSwap.IsEnabled = true;

                    m_Canvas_All[6].Width = 280;
                    m_Canvas_All[6].Height = 27;
                    m_Canvas_All[6].Visibility = Visibility.Visible;
                    break;
            }

            // CB_COMPONENTTYPE_PLAYWAVE_COMPLETE is "the test sound finished". The sound is closed
            // and m_IsPlaying is reset before deciding whether to play the next queued channel.
            if (Convert.ToInt32(arg1, GlobalClass.NumberFormatBy_enUS.NumberFormat) == GlobalClass.CB_COMPONENTTYPE_PLAYWAVE_COMPLETE)
            {
                m_IsPlaying = false;
                GlobalClass.ConfLib.CloseTestSound();
            }

            // The completion handling above has already run by this point, so only the queue step
            // is skipped. The queue keeps its entries for the following call.
            if (m_IsStoping)
            {
                m_IsStoping = false;
                return;
            }
            
            // Plays the next queued speaker when a PLAYWAVE_COMPLETE notification arrives while the
            // queue is non-empty, or when a button click has just set m_IsStartPlaying. && binds
            // tighter than ||, so m_IsStartPlaying alone is enough. The calls from the click
            // handlers pass null, and Convert.ToInt32(null) returns 0, so they never match the
            // PLAYWAVE_COMPLETE test.
            if (m_PlayTestSoundOrder.Count != 0 && Convert.ToInt32(arg1, GlobalClass.NumberFormatBy_enUS.NumberFormat) == GlobalClass.CB_COMPONENTTYPE_PLAYWAVE_COMPLETE || m_IsStartPlaying)
            {
                // Cleared before playing, so that from here on only play-complete calls advance
                // the queue.
                m_IsStartPlaying = false;
                // The entries are boxed UInt32, so this (uint) unbox matches them. Each case
                // checks its icon as the highlight and plays the matching file with the same mask;
                // for example, 16 checks ImgLB and plays L-BackSurround.wav on mask 0x10. A value
                // with no case plays nothing but is still removed below.
                switch ((uint)m_PlayTestSoundOrder[m_PlayTestSoundOrder.Count - 1])//PLAYTESTSND_LOCATION_FRONT_LEFT 1//PLAYTESTSND_LOCATION_FRONT_RIGHT  2//PLAYTESTSND_LOCATION_CENTER 4//PLAYTESTSND_LOCATION_WOOFER 8// PLAYTESTSND_LOCATION_SIDE_LEFT 512//PLAYTESTSND_LOCATION_SIDE_RIGHT 1024//PLAYTESTSND_LOCATION_LEFTREAR 16//PLAYTESTSND_LOCATION_RIGHTREAR 32
                {
                    case 1:
                        m_ImgLF.IsChecked = true;
                        PlayTestSound("sound\\L-Front.wav", 0x1);
                        break;
                    case 2:
                        m_ImgRF.IsChecked = true;
                        PlayTestSound("sound\\R-Front.wav", 0x2);
                        break;
                    case 4:
                        m_ImgCenter.IsChecked = true;
                        PlayTestSound("sound\\Center.wav", 0x4);
                        break;
                    case 8:
                        m_ImgWoofer.IsChecked = true;
                        PlayTestSound("sound\\Subwoofer.wav", 0x8);
                        break;
                    case 16:
                        m_ImgLB.IsChecked = true;
                        PlayTestSound("sound\\L-BackSurround.wav", 0x10);
                        break;
                    case 32:
                        m_ImgRB.IsChecked = true;
                        PlayTestSound("sound\\R-BackSurround.wav", 0x20);
                        break;
                    case 512:
                        m_ImgLS.IsChecked = true;
                        PlayTestSound("sound\\L-Surround.wav", 0x200);
                        break;
                    case 1024:
                        m_ImgRS.IsChecked = true;
                        PlayTestSound("sound\\R-Surround.wav", 0x400);
                        break;
                }
                // Remove deletes the first entry equal to the last one. Each list built here holds
                // every value once, so this removes the last entry. It runs after PlayTestSound,
                // which has already copied the file and mask into fields.
                m_PlayTestSoundOrder.Remove(m_PlayTestSoundOrder[m_PlayTestSoundOrder.Count - 1]);
            }
            else
            {
                // Resets all speaker highlights once the queue has drained after the last sound
                // ends, or on CB_EVENT_UPDATE_BY_USER_CLICK. With null args Convert gives 0, so a
                // click with an empty queue never reaches this reset.
                if (m_PlayTestSoundOrder.Count == 0 && Convert.ToInt32(arg1, GlobalClass.NumberFormatBy_enUS.NumberFormat) == GlobalClass.CB_COMPONENTTYPE_PLAYWAVE_COMPLETE || Convert.ToInt32(arg2, GlobalClass.NumberFormatBy_enUS.NumberFormat) == GlobalClass.CB_EVENT_UPDATE_BY_USER_CLICK)
                {
                    // This reset also runs when a user click arrives while entries are still
                    // queued, so the rest of the sequence is dropped and every speaker icon loses
                    // its highlight.
                    m_PlayTestSoundOrder.Clear();
                    m_IsPlaying = false;
                    m_ImgLF.IsChecked = false;
                    m_ImgRF.IsChecked = false;
                    m_ImgCenter.IsChecked = false;
                    m_ImgWoofer.IsChecked = false;
                    m_ImgLB.IsChecked = false;
                    m_ImgRB.IsChecked = false;
                    m_ImgLS.IsChecked = false;
                    m_ImgRS.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Collapses all seven rows, then asks the device about four formats that differ only in
        /// the first argument: 2, 4, 6 and 8. A choice is enabled and its row shown only for a
        /// result of exactly 1. Rows 4 to 6 stay collapsed here and are laid out by GetUIValue.
        /// This needs the canvases and radio buttons already found, so EventHandlerMapping calls it
        /// after its lookups.
        /// </summary>
        private void FormatSupportCheck()
        {
            Object value = null;
            int retV = 0;

            for (int i = 0; i < m_Canvas_All.Length; i++)
            {
                m_Canvas_All[i].Width = 0;
                m_Canvas_All[i].Height = 0;
                m_Canvas_All[i].Visibility = Visibility.Hidden;
            }
            // The default passed is 0, so a result other than 1 leaves the choice disabled with
            // its row already collapsed by the loop above.
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "IsSupportFormat", new Object[] { (UInt16)2, (UInt16)16, (UInt32)44100 }, ref value, typeof(int), 0, false);
            retV = Convert.ToInt32(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if (retV == 1)
            {//Suppport
                m_Channels2.IsEnabled = true;
                m_Canvas_All[0].Width = 280;
                m_Canvas_All[0].Height = 27;
                m_Canvas_All[0].Visibility = Visibility.Visible;
            }
            else
            {// Not
                m_Channels2.IsEnabled = false;
            }

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "IsSupportFormat", new Object[] { (UInt16)4, (UInt16)16, (UInt32)44100 }, ref value, typeof(int), 0, false);
            retV = Convert.ToInt32(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if (retV == 1)
            {//Suppport
                m_Channels4.IsEnabled = true;
                m_Canvas_All[1].Width = 280;
                m_Canvas_All[1].Height = 27;
                m_Canvas_All[1].Visibility = Visibility.Visible;
            }
            else
            {// Not
                m_Channels4.IsEnabled = false;
            }

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "IsSupportFormat", new Object[] { (UInt16)6, (UInt16)16, (UInt32)44100 }, ref value, typeof(int), 0, false);
            retV = Convert.ToInt32(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if (retV == 1)
            {//Suppport
                m_Channels6.IsEnabled = true;
                m_Canvas_All[2].Width = 280;
                m_Canvas_All[2].Height = 27;
                m_Canvas_All[2].Visibility = Visibility.Visible;
            }
            else
            {// Not
                m_Channels6.IsEnabled = false;
            }

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "IsSupportFormat", new Object[] { (UInt16)8, (UInt16)16, (UInt32)44100 }, ref value, typeof(int), 0, false);
            retV = Convert.ToInt32(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if (retV == 1)
            {//Suppport
                m_Channels8.IsEnabled = true;
                m_Canvas_All[3].Width = 280;
                m_Canvas_All[3].Height = 27;
                m_Canvas_All[3].Visibility = Visibility.Visible;
            }
            else
            {// Not
                m_Channels8.IsEnabled = false;
            }
        }

        /// <summary>
        /// Accepts every device, whatever DEVICEINFO holds.
        /// </summary>
        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            return true;
        }

        /// <summary>
        /// Unsubscribes first, while the fields still point at the controls. A new delegate for the
        /// same method and target compares equal, so -= removes the one added in
        /// EventHandlerMapping. Every control reference is then dropped before the base class runs.
        /// </summary>
        public override void UnloadUI(Object sender, RoutedEventArgs e)
        {
            /**********RadioButton*********/
            m_Channels2.Click-= new RoutedEventHandler(ChannelNumber_Click);
            m_Channels4.Click-= new RoutedEventHandler(ChannelNumber_Click);
            m_Channels6.Click-= new RoutedEventHandler(ChannelNumber_Click);
            m_Channels8.Click-= new RoutedEventHandler(ChannelNumber_Click);
            m_BtnSpeakerTest.Click-= new RoutedEventHandler(BtnSpeakerTest_Click);
            
            /**********CheckBox*********/
            m_SideBackSwap.Click-= new RoutedEventHandler(SideBackSwap_Click);
            m_WooferCenterSwap.Click-= new RoutedEventHandler(WooferCenterSwap_Click);
            m_ChannelCopy.Click-= new RoutedEventHandler(ChannelCopy_Click);

            /**********Image*********/
            m_ImgLF.Click-= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgRF.Click-= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgLB.Click-= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgRB.Click-= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgLS.Click-= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgRS.Click-= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgCenter.Click-= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgWoofer.Click-= new RoutedEventHandler(SingleChannelTest_Click);
            m_LHP.Click-= new RoutedEventHandler(SingleChannelTest_Click);
            m_RHP.Click-= new RoutedEventHandler(SingleChannelTest_Click);
            
            /**********執行UnLoadUI()必須做的事，請勿刪減*********/
            m_HeadPhone = null;
            m_Channels2 = null;
            m_Channels4 = null;
            m_Channels6 = null;
            m_Channels8 = null;
            m_SideBackSwap = null;
            m_WooferCenterSwap = null;
            m_ChannelCopy = null;
            m_BtnSpeakerTest = null;
            m_ImgLF = null;
            m_ImgRF = null;
            m_ImgLB = null;
            m_ImgRB = null;
            m_ImgLS = null;
            m_ImgRS = null;
            m_ImgCenter = null;
            m_ImgWoofer = null;
            m_LHP = null;
            m_RHP = null;
            m_SpeakerTestView = null;
            m_HeadphoneTestView = null;
            // Only the slots are cleared. m_Canvas_AllName and the array stay, so a later
            // EventHandlerMapping can fill them again.
            for (int i = 0; i < m_Canvas_AllName.Count; i++)
            {
                m_Canvas_All[i] = null;
            }
            base.UnloadUI(sender, e);
        }

        /// <summary>
        /// Reads the stored count and the clicked button's Tag, both as UInt16. The property is
        /// written only when they differ, so clicking the already chosen count makes no write.
        /// </summary>
        private void ChannelNumber_Click(Object sender, RoutedEventArgs e)
        {
            RadioButton item = (RadioButton)sender;
            Object value = null;
            UInt16 storageValue = 2, radiobuttonValue = 2;

            //DevChannelNumControl: 用來判斷目前使用者設定的Channel，為0:Headphone, 2:2Ch, 4:4Ch, 6:6Ch, 8:8Ch
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "DevChannelNumControl", null, ref value, typeof(UInt16), (UInt16)2, false);
            storageValue = Convert.ToUInt16(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            //Channel number
            radiobuttonValue = Convert.ToUInt16(item.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            if (storageValue != radiobuttonValue)
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "DevChannelNumControl", radiobuttonValue, null);

            // Updated even when nothing was written, so the test button uses the clicked count at
            // once. This handler does not lay the panel out again.
            m_ChannelNumber = Convert.ToUInt32(item.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
        }

        /// <summary>
        /// Convert.ToUInt32 on a double rounds to the nearest whole number, with halves going to
        /// the even neighbour: 2.5 becomes 2 and 3.5 becomes 4. It throws OverflowException when
        /// the rounded value is negative.
        /// </summary>
        private void DelayCenter_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "SpeakerDelay_C", Convert.ToUInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        /// <summary>
        /// Same rounding as the center delay, written to SpeakerDelay_B.
        /// </summary>
        private void DelayBack_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "SpeakerDelay_B", Convert.ToUInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        /// <summary>
        /// Same rounding as the center delay, written to SpeakerDelay_S.
        /// </summary>
        private void DelaySide_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "SpeakerDelay_S", Convert.ToUInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        /// <summary>
        /// Builds the test sequence for m_ChannelNumber in reverse, since GetUIValue plays from the
        /// end. For 4 channels the list is 32, 16, 2, 1, so the sounds play as 1, 2, 16, 32. For 8
        /// channels the order is 1, 2, 16, 32, 4, 8, 512, 1024. Headphone (0) shares the
        /// two-channel pair.
        /// </summary>
        private void BtnSpeakerTest_Click(Object sender, RoutedEventArgs e)
        {
            // Clearing discards any unfinished sequence. A sound already playing keeps going until
            // the next PlayTestSound call stops it.
            m_PlayTestSoundOrder.Clear();
            if (m_ChannelNumber == 2 || m_ChannelNumber == 0)
            {
                m_PlayTestSoundOrder.Add((UInt32)2);
                m_PlayTestSoundOrder.Add((UInt32)1);
            }
            if (m_ChannelNumber == 4)
            {
                m_PlayTestSoundOrder.Add((UInt32)32);
                m_PlayTestSoundOrder.Add((UInt32)16);
                m_PlayTestSoundOrder.Add((UInt32)2);
                m_PlayTestSoundOrder.Add((UInt32)1);
            }
            if (m_ChannelNumber == 6)
            {
                m_PlayTestSoundOrder.Add((UInt32)8);
                m_PlayTestSoundOrder.Add((UInt32)4);
                m_PlayTestSoundOrder.Add((UInt32)32);
                m_PlayTestSoundOrder.Add((UInt32)16);
                m_PlayTestSoundOrder.Add((UInt32)2);
                m_PlayTestSoundOrder.Add((UInt32)1);
            }
            if (m_ChannelNumber == 8)
            {
                m_PlayTestSoundOrder.Add((UInt32)1024);
                m_PlayTestSoundOrder.Add((UInt32)512);
                m_PlayTestSoundOrder.Add((UInt32)8);
                m_PlayTestSoundOrder.Add((UInt32)4);
                m_PlayTestSoundOrder.Add((UInt32)32);
                m_PlayTestSoundOrder.Add((UInt32)16);
                m_PlayTestSoundOrder.Add((UInt32)2);
                m_PlayTestSoundOrder.Add((UInt32)1);
            }
            m_IsStartPlaying = true;
            // Null args make the PLAYWAVE_COMPLETE test false, so only m_IsStartPlaying triggers the
            // first sound. Later sounds follow from the end notifications.
            GetUIValue(null, null);
        }

        /// <summary>
        /// IsChecked is a bool?, and Convert.ToUInt32 gives 1 for true and 0 for false or null.
        /// That matches the nonzero test GetUIValue uses when reading the flag back.
        /// </summary>
        private void SideBackSwap_Click(Object sender, RoutedEventArgs e)
        {
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "Enable_SwapSrBk_LFX", Convert.ToUInt32(m_SideBackSwap.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        /// <summary>
        /// Same 1-or-0 conversion, written to the woofer/center swap flag.
        /// </summary>
        private void WooferCenterSwap_Click(Object sender, RoutedEventArgs e)
        {
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "Enable_SwapLfeCn_LFX", Convert.ToUInt32(m_WooferCenterSwap.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        /// <summary>
        /// Same 1-or-0 conversion, written to the channel-copy flag.
        /// </summary>
        private void ChannelCopy_Click(Object sender, RoutedEventArgs e)
        {
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "Enable_Channel_COPY_LFX", Convert.ToUInt32(m_ChannelCopy.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        /// <summary>
        /// Replaces any queued sequence with the single mask from the clicked icon's Tag.
        /// PlayTestSound then overwrites m_ChannelMask with the mask from the matching case.
        /// </summary>
        private void SingleChannelTest_Click(Object sender, RoutedEventArgs e)
        {
            FrameworkElement item = (FrameworkElement)sender;
            m_ChannelMask = Convert.ToUInt32(item.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            m_PlayTestSoundOrder.Clear();
            m_PlayTestSoundOrder.Add(m_ChannelMask);
            m_IsStartPlaying = true;
            GetUIValue(null, null);
        }

        /// <summary>
        /// Stores both arguments in fields and queues PlayTestSoundThread with BeginInvoke, so this
        /// returns before playback starts. m_IsPlaying turns true only when the queued call runs.
        /// If a sound is still marked as playing, it is stopped first and m_IsStoping set. A second
        /// call before the queued one runs replaces the stored file and mask.
        /// </summary>
        private void PlayTestSound(String WaveFileName, uint ChannelMask)
        {
            m_ChannelMask = ChannelMask;
            m_WaveFileName = WaveFileName;

            if (m_IsPlaying)
            {
                GlobalClass.ConfLib.StopTestSound();
                m_IsStoping = true;
            }
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(this.PlayTestSoundThread));
        }

        private void PlayTestSoundThread()
        {
            // Runs on the application dispatcher. m_IsPlaying is set only after the play call
            // returns.
            GlobalClass.ConfLib.PlayTestSound(m_WaveFileName, m_ChannelMask, EndpointObject.DevInfo); //將wav送出播放
            m_IsPlaying = true;
        }
        /**********尋找UI元件的EventHandler，並做事件註冊*********/
        public override int EventHandlerMapping()
        {
            /**********RadioButton*********/
            m_HeadPhone = (RadioButton)m_UI.FindName("HeadPhone");
            // These lookups must come before the Click subscriptions and before
            // FormatSupportCheck, since both use these fields. Each cast expects the named element
            // to have exactly that control type.
            m_Channels2 = (RadioButton)m_UI.FindName("Channels2");
            m_Channels4 = (RadioButton)m_UI.FindName("Channels4");
            m_Channels6 = (RadioButton)m_UI.FindName("Channels6");
            m_Channels8 = (RadioButton)m_UI.FindName("Channels8");
            
            /**********CheckBox*********/
            m_SideBackSwap = (CheckBox)m_UI.FindName("SideBackSwap");
            m_WooferCenterSwap = (CheckBox)m_UI.FindName("WooferCenterSwap");
            m_ChannelCopy = (CheckBox)m_UI.FindName("ChannelCopy");
            m_BtnSpeakerTest = (Button)m_UI.FindName("BtnSpeakerTest");
            /**********Image*********/
            m_ImgLF = (RadioButton)m_UI.FindName("ImgLF");
            m_ImgRF = (RadioButton)m_UI.FindName("ImgRF");
            m_ImgLB = (RadioButton)m_UI.FindName("ImgLB");
            m_ImgRB = (RadioButton)m_UI.FindName("ImgRB");
            m_ImgLS = (RadioButton)m_UI.FindName("ImgLS");
            m_ImgRS = (RadioButton)m_UI.FindName("ImgRS");
            m_ImgCenter = (RadioButton)m_UI.FindName("ImgCenter");
            m_ImgWoofer = (RadioButton)m_UI.FindName("ImgWoofer");
            m_LHP = (RadioButton)m_UI.FindName("LHP");
            m_RHP = (RadioButton)m_UI.FindName("RHP");
            m_SpeakerTestView = (Border)m_UI.FindName("SpeakerTestView");
            m_HeadphoneTestView = (Border)m_UI.FindName("HeadphoneTestView");

            // Fills each canvas slot from the name with the same key in m_Canvas_AllName.
            for (int i = 0; i < m_Canvas_AllName.Count; i++)
            {
                m_Canvas_All[i] = (Canvas)m_UI.FindName(m_Canvas_AllName[i]);
            }

            /**********RadioButton*********/
            m_Channels2.Click += new RoutedEventHandler(ChannelNumber_Click);
            m_Channels4.Click += new RoutedEventHandler(ChannelNumber_Click);
            m_Channels6.Click += new RoutedEventHandler(ChannelNumber_Click);
            m_Channels8.Click += new RoutedEventHandler(ChannelNumber_Click);
            m_BtnSpeakerTest.Click += new RoutedEventHandler(BtnSpeakerTest_Click);

            /**********CheckBox*********/
            m_SideBackSwap.Click += new RoutedEventHandler(SideBackSwap_Click);
            m_WooferCenterSwap.Click += new RoutedEventHandler(WooferCenterSwap_Click);
            m_ChannelCopy.Click += new RoutedEventHandler(ChannelCopy_Click);

            /**********Image*********/
            m_ImgLF.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgRF.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgLB.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgRB.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgLS.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgRS.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgCenter.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgWoofer.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_LHP.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_RHP.Click += new RoutedEventHandler(SingleChannelTest_Click);

            // Runs after every lookup because it writes to all the canvases and channel radio
            // buttons. The base mapping runs last and 0 is returned.
            FormatSupportCheck();
            base.EventHandlerMapping();
            return 0;
        }
    }
}
