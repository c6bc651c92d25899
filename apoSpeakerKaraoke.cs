/*
 * Connects a speaker karaoke panel to two device effects, key shifting and vocal cancellation,
 * each with an on/off flag and a level. The constructor registers four default properties and
 * pairs each enable property with a status name. EventHandlerMapping finds the XAML controls and
 * hooks their handlers, so it has to run before GetUIValue, which uses those controls. GetUIValue
 * copies device values into the controls with the slider handlers detached, so loading does not
 * write back. The slider and checkbox handlers write each user change straight to the device, and
 * UnloadUI unhooks the handlers before the base cleanup.
 */
using APO_CPL;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace APO_CPL
{
    /// <summary>
    /// Targets render endpoints with a speaker form factor and loads its controls from the named
    /// XAML file.
    /// </summary>
    public class apoSpeakerKaraoke : IAPOInterface
    {
        private Button m_BtnReset = null;
        private CheckBox m_BtnEnableKeyShifting = null;
        private CheckBox m_BtnEnableVocalCanellation = null;
        private Slider m_KeyShifting = null;
        private Slider m_VocalCanellation = null;
        private TextBox m_KeyShiftValue = null;
        private TextBox m_VocalCancelValue = null;
        private Image m_XearLogoBW = null;
        public apoSpeakerKaraoke()
        {
            Name = "SpeakerKaraoke";
            m_UIFileName = "apoSpeakerKaraoke.xaml";

            m_DataFlow = EDataFlow.eRender;
            m_JackType = FormFactor.Speakers;

            // Keys 0 to 3 hold the defaults: both effects off, key shift level 0 and vocal cancel
            // level 50.
            m_PropertySet = new Dictionary<int, ProfilePropertySet>();
            m_PropertySet.Add(0, new ProfilePropertySet("Enable_KEYSHIFT_GFX", "", typeof(UInt32), (UInt32)0));
            m_PropertySet.Add(1, new ProfilePropertySet("Enable_VOCALCANCEL_GFX", "", typeof(UInt32), (UInt32)0));
            m_PropertySet.Add(2, new ProfilePropertySet("KEYSHIFT_LEVEL", "", typeof(UInt32), (UInt32)0));
            m_PropertySet.Add(3, new ProfilePropertySet("VOCALCANCEL_LEVEL", "", typeof(UInt32), (UInt32)50));
            
            // Each row pairs an enable property (column 0) with a status name (column 1), one row
            // per effect.
            EnablePropertyName = new string[2, 2];
            EnablePropertyName[0, 0] = "Enable_KEYSHIFT_GFX";
            EnablePropertyName[0, 1] = "EffectStatus_KS";
            EnablePropertyName[1, 0] = "Enable_VOCALCANCEL_GFX";
            EnablePropertyName[1, 1] = "EffectStatus_VC";
        }

        public override void GetUIValue(object Param1, object Param2)
        {
            object outValue = null;
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "KEYSHIFT_LEVEL", null, ref outValue, typeof(Int32), (Int32)0);
            // Detached so that setting Value here does not fire KeyShifting_ValueChanged and write
            // the value just read back to the device.
            m_KeyShifting.ValueChanged -= KeyShifting_ValueChanged;
            m_KeyShifting.Value = (int)outValue;
            m_KeyShifting.ValueChanged += KeyShifting_ValueChanged;
            // Set by hand because the handler that normally updates this text box was detached.
            m_KeyShiftValue.Text = m_KeyShifting.Value.ToString();

            // outValue is reused, and the fallback of 50 matches the constructor default.
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "VOCALCANCEL_LEVEL", null, ref outValue, typeof(UInt32), (UInt32)50);
            m_VocalCanellation.ValueChanged -= VocalCanellation_ValueChanged;
            m_VocalCanellation.Value = (UInt32)outValue;
            m_VocalCanellation.ValueChanged += VocalCanellation_ValueChanged;
            m_VocalCancelValue.Text = m_VocalCanellation.Value.ToString();

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "Enable_KEYSHIFT_GFX", null, ref outValue, typeof(UInt32), (UInt32)0);
            // Any nonzero stored value checks the box.
            m_BtnEnableKeyShifting.IsChecked = Convert.ToBoolean(outValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "Enable_VOCALCANCEL_GFX", null, ref outValue, typeof(UInt32), (UInt32)0);
            m_BtnEnableVocalCanellation.IsChecked = Convert.ToBoolean(outValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            // The logo is enabled when at least one effect is on and disabled when both are off.
            if ((m_BtnEnableKeyShifting.IsChecked == true) || (m_BtnEnableVocalCanellation.IsChecked == true))
            {
                m_XearLogoBW.IsEnabled = true;
            }
            else
            {
                m_XearLogoBW.IsEnabled = false;
            }
        }

        public override Boolean IsSupported(DEVICEINFO DevInfo)
        {
            // Mask is bits 13 and 14 (8192 + 16384 = 24576), and both must be set. If only bit 13
            // is set, the AND gives 8192, which is not equal to Mask, so the method returns false.
            UInt32 Mask = (1 << 13)
                        | (1 << 14);
            if ((EndpointObject.m_FeatureSupportDSP0 & Mask) == Mask)
                return true;
            return false;
        }

        public override void UnloadUI(Object sender, RoutedEventArgs e)
        {
            // Handlers are removed before the references are cleared, so the controls no longer
            // call into this object.
            m_BtnReset.Click -= BtnReset_Click;
            m_BtnEnableKeyShifting.Click -= BtnEnableKeyShifting_Click;
            m_BtnEnableVocalCanellation.Click -= BtnEnableVocalCanellation_Click;
            m_KeyShifting.ValueChanged -= KeyShifting_ValueChanged;
            m_VocalCanellation.ValueChanged -= VocalCanellation_ValueChanged;

            m_BtnReset = null;
            m_BtnEnableKeyShifting = null;
            m_BtnEnableVocalCanellation = null;
            m_KeyShifting = null;
            m_VocalCanellation = null;
            m_KeyShiftValue = null;
            m_VocalCancelValue = null;

            base.UnloadUI(sender, e);
        }

        public override int EventHandlerMapping()
        {
            // The names must match the x:Name values in the XAML, because a missing name returns
            // null and the handler hookup below would then throw.
            m_BtnReset = (Button)m_UI.FindName("BtnReset");
            m_BtnEnableKeyShifting = (CheckBox)m_UI.FindName("BtnEnableKeyShifting");
            m_BtnEnableVocalCanellation = (CheckBox)m_UI.FindName("BtnEnableVocalCanellation");
            m_KeyShifting = (Slider)m_UI.FindName("KeyShifting");
            m_VocalCanellation = (Slider)m_UI.FindName("VocalCanellation");
            m_KeyShiftValue = (TextBox)m_UI.FindName("KeyShiftValue");
            m_VocalCancelValue = (TextBox)m_UI.FindName("VocalCancelValue");
            m_XearLogoBW = (System.Windows.Controls.Image)m_UI.FindName("XearLogoBW");

            m_BtnReset.Click += BtnReset_Click;
            m_BtnEnableKeyShifting.Click += BtnEnableKeyShifting_Click;
            m_BtnEnableVocalCanellation.Click += BtnEnableVocalCanellation_Click;
            m_KeyShifting.ValueChanged += KeyShifting_ValueChanged;
            m_VocalCanellation.ValueChanged += VocalCanellation_ValueChanged;

            base.EventHandlerMapping();
            return 0;
        }

        private void KeyShifting_ValueChanged(Object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Convert.ToInt32 rounds to the nearest even integer, so 2.5 becomes 2 and 3.5 becomes
            // 4, and only whole levels reach the text box and the device.
            Int32 Value = Convert.ToInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_KeyShiftValue.Text = Math.Round((float)Value, 0).ToString();
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "KEYSHIFT_LEVEL", Value);
        }

        private void VocalCanellation_ValueChanged(Object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // A slider value below -0.5 makes Convert.ToUInt32 throw an OverflowException, so the
            // slider minimum has to stay at zero or above.
            UInt32 Value = Convert.ToUInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_VocalCancelValue.Text = Math.Round((float)Value, 0).ToString();
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "VOCALCANCEL_LEVEL", Value);
        }

        private void BtnReset_Click(Object sender, RoutedEventArgs e)
        {
            // Levels are reset only for effects that are currently checked. The new values go to
            // the device only; the sliders and text boxes keep their old values until GetUIValue
            // runs again.
            if (m_BtnEnableVocalCanellation.IsChecked == true)
            {
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "VOCALCANCEL_LEVEL", Convert.ToUInt32(50, GlobalClass.NumberFormatBy_enUS.NumberFormat));
            }
            if (m_BtnEnableKeyShifting.IsChecked == true)
            {
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "KEYSHIFT_LEVEL", Convert.ToInt32(0, GlobalClass.NumberFormatBy_enUS.NumberFormat));
            }
        }

        void BtnEnableKeyShifting_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool: true converts to 1, while false and null convert to 0.
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "Enable_KEYSHIFT_GFX", Convert.ToUInt32(m_BtnEnableKeyShifting.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat));
        }

        void BtnEnableVocalCanellation_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "Enable_VOCALCANCEL_GFX", Convert.ToUInt32(m_BtnEnableVocalCanellation.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat));
        }
    }
}
