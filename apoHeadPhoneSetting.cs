/*
 * Shows a headphone settings page for a render endpoint: it displays and writes the amplifier
 * level, switches between the speaker and headphone test views, and plays left and right test
 * tones in sequence. EventHandlerMapping finds the named controls and wires their handlers, and
 * UnloadUI unwires and releases them. A test click fills m_PlayTestSoundOrder and calls
 * GetUIValue. GetUIValue also receives a playback status in arg1; it takes the last queued
 * channel, checks its button and calls PlayTestSound. PlayTestSound stops any tone still playing
 * and queues the new one on the dispatcher, and each later stopped status moves on to the next
 * entry until the queue is empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Threading;
using System.Collections;
using System.Collections.Generic;

namespace APO_CPL
{
    public class apoHeadPhoneSetting : IAPOInterface
    {
        private RadioButton m_HeadPhone;
        private RadioButton m_Channels2;
        private Button m_BtnSpeakerTest;
        private RadioButton m_ImgLF;
        private RadioButton m_ImgRF;
        private RadioButton m_LHP;
        private RadioButton m_RHP;
        private RadioButton m_LastPlayChannel;
        private Border m_SpeakerTestView;
        private Border m_HeadphoneTestView;
        private ComboBox m_Amplifier;

        /// <summary>
        /// True once PlayTestSoundThread has started a tone; cleared on a stopped status or when
        /// the test ends.
        /// </summary>
        private bool m_IsPlaying;
        /// <summary>
        /// Set when PlayTestSound stops a tone that is still playing, so that the next GetUIValue
        /// call is used up without moving the queue on.
        /// </summary>
        private bool m_IsStoping;
        /// <summary>
        /// Makes the first queue step run on the call made straight from a click, where arg1
        /// carries no stopped status.
        /// </summary>
        private bool m_IsStartPlaying;
        /// <summary>
        /// Channel mask handed to the library; a single-channel click sets it from the button Tag,
        /// and PlayTestSound overwrites it.
        /// </summary>
        private uint m_ChannelMask = 0;
        private string m_WaveFileName;
        /// <summary>
        /// Queue of channel numbers (1 left, 2 right), read and removed from the end.
        /// </summary>
        private ArrayList m_PlayTestSoundOrder = new ArrayList();

        public apoHeadPhoneSetting()
        {
            Name = "HeadPhoneSetting";
            m_UIFileName = "apoHeadPhoneSetting.xaml";
            m_DataFlow = EDataFlow.eRender;
            m_JackType = FormFactor.Headphone;

            m_PropertySet = new Dictionary<int, ISkinUIElement.ProfilePropertySet>();
            // Registers AmplifierControl with a UInt16 default of 2, while GetUIValue reads the
            // same name as a float with a default of 0.
            m_PropertySet.Add((int)PKEY.PKEY_AMP_Control, new ISkinUIElement.ProfilePropertySet("AmplifierControl", "", typeof(UInt16), (UInt16)2, "", null)); // Amplifier Setting
            m_IsPlaying = false;
            m_IsStoping = false;
            m_IsStartPlaying = false;
        }

        public override void GetUIValue(object arg1, object arg2)
        {
            object value = null;
            // Reads the level as a float with a default of 0.0f, so a missing value selects index
            // 2.
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "AmplifierControl", null, ref value, typeof(float), 0.0f, false);
            // Detached while the index is set, so that showing the stored value does not write it
            // back through Amplifier_SelectionChanged.
            m_Amplifier.SelectionChanged -= Amplifier_SelectionChanged;
            // Index 0 is also the fallback for any value other than 0, -6 or -12; for example -6
            // gives index 1 and 0 gives index 2.
            m_Amplifier.SelectedIndex = 0;
            if ((float)value == 0)
            {
                m_Amplifier.SelectedIndex = 2;
            }
            else if ((float)value == -6)
            {
                m_Amplifier.SelectedIndex = 1;
            }
            else if ((float)value == -12)
            {
                m_Amplifier.SelectedIndex = 0;
            }
            m_Amplifier.SelectionChanged += Amplifier_SelectionChanged;

            m_SpeakerTestView.Visibility = m_Channels2.IsChecked == true ? Visibility.Visible : Visibility.Hidden;
            m_HeadphoneTestView.Visibility = m_HeadPhone.IsChecked == true ? Visibility.Visible : Visibility.Hidden;

            // A stopped status marks playback idle and closes the test sound before the queue
            // logic runs.
            if (Convert.ToInt32(arg1, GlobalClass.NumberFormatBy_enUS.NumberFormat) == (int)GlobalClass.eTestSoundQueryStatus.AUDCLNT_ENDPOINT_PLAY_STATUS_STOPPED)
            {
                m_IsPlaying = false;
                GlobalClass.ConfLib.CloseTestSound();
            }

            if (m_IsStoping)
            {
                m_IsStoping = false;
                return;
            }
            // && binds tighter than ||, so a start request always runs; otherwise the queue must
            // be non-empty and the status must be stopped.
            if (m_PlayTestSoundOrder.Count != 0 && Convert.ToInt32(arg1, GlobalClass.NumberFormatBy_enUS.NumberFormat) == (int)GlobalClass.eTestSoundQueryStatus.AUDCLNT_ENDPOINT_PLAY_STATUS_STOPPED || m_IsStartPlaying)
            {
                m_IsStartPlaying = false;
                // Takes the last entry: for the speaker test queue [2, 1], channel 1 (left) plays
                // first and channel 2 follows on the next stopped status.
                switch ((uint)m_PlayTestSoundOrder[m_PlayTestSoundOrder.Count - 1])
                {
                    case 1://Left Front
                        // In headphone mode the LHP button is checked, otherwise the left speaker
                        // image.
                        m_LastPlayChannel = m_HeadPhone.IsChecked == true ? m_LHP : m_ImgLF;
                        m_LastPlayChannel.IsChecked = true;
                        PlayTestSound("sound\\L-Front.wav", 1);
                        break;
                    case 2://Right Front
                        m_LastPlayChannel = m_HeadPhone.IsChecked == true ? m_RHP : m_ImgRF;
                        m_LastPlayChannel.IsChecked = true;
                        PlayTestSound("sound\\R-Front.wav", 2);
                        break;
                    // Any other channel value plays nothing, but it is still removed below.
                    default:
                        break;
                }
                // ArrayList.Remove deletes the first equal value; the queued values are distinct,
                // so this drops the entry just played.
                m_PlayTestSoundOrder.Remove(m_PlayTestSoundOrder[m_PlayTestSoundOrder.Count - 1]);
                return;
            }

            // CB_COMPONENTTYPE_MANUAL, or a stop with nothing left to play, ends the test. It
            // clears the queue and all channel selections.
            if (m_PlayTestSoundOrder.Count == 0 && Convert.ToInt32(arg1, GlobalClass.NumberFormatBy_enUS.NumberFormat) == (int)GlobalClass.eTestSoundQueryStatus.AUDCLNT_ENDPOINT_PLAY_STATUS_STOPPED
              || Convert.ToInt32(arg1, GlobalClass.NumberFormatBy_enUS.NumberFormat) == GlobalClass.CB_COMPONENTTYPE_MANUAL)
            {
                m_PlayTestSoundOrder.Clear();
                m_IsPlaying = false;
                m_ImgLF.IsChecked = false;
                m_ImgRF.IsChecked = false;
                m_LHP.IsChecked = false;
                m_RHP.IsChecked = false;
            }
        }

        /// <summary>
        /// Handlers are removed before the fields are nulled; removing a newly built delegate works
        /// because delegates with the same target and method are equal.
        /// </summary>
        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            m_HeadPhone.Click -= new RoutedEventHandler(ChannelNumber_Click);
            m_Channels2.Click -= new RoutedEventHandler(ChannelNumber_Click);
            m_BtnSpeakerTest.Click -= new RoutedEventHandler(BtnSpeakerTest_Click);
            m_ImgLF.Click -= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgRF.Click -= new RoutedEventHandler(SingleChannelTest_Click);
            m_LHP.Click -= new RoutedEventHandler(SingleChannelTest_Click);
            m_RHP.Click -= new RoutedEventHandler(SingleChannelTest_Click);
            m_Amplifier.SelectionChanged -= Amplifier_SelectionChanged;

            m_HeadPhone = null;
            m_Channels2 = null;
            m_BtnSpeakerTest = null;
            m_ImgLF = null;
            m_ImgRF = null;
            m_LHP = null;
            m_RHP = null;
            m_Amplifier = null;
            m_SpeakerTestView = null;
            m_HeadphoneTestView = null;
            base.UnloadUI(sender, e);
        }
        /// <summary>
        /// Keeps the two test views in step with the mode radio buttons.
        /// </summary>
        private void ChannelNumber_Click(object sender, RoutedEventArgs e)
        {
            m_SpeakerTestView.Visibility = m_Channels2.IsChecked == true ? Visibility.Visible : Visibility.Hidden;
            m_HeadphoneTestView.Visibility = m_HeadPhone.IsChecked == true ? Visibility.Visible : Visibility.Hidden;
        }

        private void BtnSpeakerTest_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first drops any sequence still in progress, then queues right and left so
            // that left plays first.
            m_PlayTestSoundOrder.Clear();
            m_PlayTestSoundOrder.Add((uint)2);
            m_PlayTestSoundOrder.Add((uint)1);
            m_IsStartPlaying = true;
            this.GetUIValue(null, null);
        }

        private void SingleChannelTest_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            // The Tag is parsed as a uint with en-US formatting; only 1 and 2 lead to a tone in
            // GetUIValue.
            m_ChannelMask = Convert.ToUInt32(element.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_PlayTestSoundOrder.Clear();
            m_PlayTestSoundOrder.Add(m_ChannelMask);
            m_IsStartPlaying = true;
            this.GetUIValue(null, null);
        }

        private void PlayTestSound(string WaveFileName, uint ChannelMask)
        {
            // Kept in fields because the dispatched PlayTestSoundThread reads them later.
            m_ChannelMask = ChannelMask;
            m_WaveFileName = WaveFileName;
            if (m_IsPlaying)
            {
                GlobalClass.ConfLib.StopTestSound();
                m_IsStoping = true;
            }
            // BeginInvoke queues the call on the application dispatcher, so PlayTestSoundThread
            // runs later on the UI thread, not on a new thread, after the stop above has been
            // issued.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(this.PlayTestSoundThread));
        }

        private void PlayTestSoundThread()
        {
            GlobalClass.ConfLib.PlayTestSound(m_WaveFileName, m_ChannelMask, EndpointObject.DevInfo);
            m_IsPlaying = true;
        }

        private void Amplifier_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = (ComboBoxItem)m_Amplifier.SelectedItem;
            if (m_Amplifier.Items.Count != 0 && item != null)
            {
                // The item Tag is parsed as a float and stored as AmplifierControl; GetUIValue
                // recognises only 0, -6 and -12 when it reads the value back.
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "AmplifierControl", Convert.ToSingle(item.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
            }
        }

        public override int EventHandlerMapping()
        {
            // FindName returns null for a missing name, and the casts keep that null, so the
            // handler subscriptions below would then throw a NullReferenceException.
            m_HeadPhone = (RadioButton)m_UI.FindName("HeadPhone");
            m_Channels2 = (RadioButton)m_UI.FindName("Channels2");
            m_BtnSpeakerTest = (Button)m_UI.FindName("BtnSpeakerTest");
            m_ImgLF = (RadioButton)m_UI.FindName("ImgLF");
            m_ImgRF = (RadioButton)m_UI.FindName("ImgRF");
            m_LHP = (RadioButton)m_UI.FindName("LHP");
            m_RHP = (RadioButton)m_UI.FindName("RHP");
            m_Amplifier = (ComboBox)m_UI.FindName("Amplifier");
            m_SpeakerTestView = (Border)m_UI.FindName("SpeakerTestView");
            m_HeadphoneTestView = (Border)m_UI.FindName("HeadphoneTestView");
            m_HeadPhone.Click += new RoutedEventHandler(ChannelNumber_Click);
            m_Channels2.Click += new RoutedEventHandler(ChannelNumber_Click);
            m_BtnSpeakerTest.Click += new RoutedEventHandler(BtnSpeakerTest_Click);
            m_ImgLF.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgRF.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_LHP.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_RHP.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_Amplifier.SelectionChanged += Amplifier_SelectionChanged;
            base.EventHandlerMapping();
            return 0;
        }
    }
}
