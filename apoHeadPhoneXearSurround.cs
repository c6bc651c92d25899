/*
 * Connects a headphone surround-effect panel to three uint endpoint properties: an enable flag, an
 * effect mode and a room size. EventHandlerMapping finds the controls in the loaded UI, stores
 * them in arrays indexed by the property value they stand for, and attaches click handlers.
 * GetUIValue reads each property and checks the matching control, each click writes a value back,
 * and UnloadUI detaches handlers and drops references. EventHandlerMapping must run before
 * GetUIValue or any handler, since they all dereference the control fields.
 */
namespace APO_CPL
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;

	public class apoHeadPhoneXearSurround : IAPOInterface
	{
		private CheckBox m_BtnEnableXearSurround;

		/// <summary>
		/// The index equals the CONLAB_HPSPK_USEHP value: 1 is the HP button and 0 the SPK button.
		/// </summary>
		private RadioButton[] m_XearEffectSelector;

		/// <summary>
		/// The index equals the CONLAB_HPSPK_ROOMSIZE value: L is 0, M is 1, S is 2 and A is 3.
		/// </summary>
		private RadioButton[] m_RoomSizeSelector;

		public apoHeadPhoneXearSurround()
		{
			base.Name = "HeadPhoneXearSurround";
			base.m_UIFileName = "apoHeadPhoneXearSurround.xaml";
			this.m_DataFlow = EDataFlow.eRender;
			this.m_JackType = FormFactor.Headphone;
			base.m_PropertySet = new Dictionary<int, ProfilePropertySet>();
			// Keys 0 to 2 are the indices every method below uses. The defaults are effect off,
			// mode 1 and room size 0.
			base.m_PropertySet.Add(0, new ProfilePropertySet("Enable_CONLAB_HPSPK_LFX", string.Empty, typeof(uint), 0u, string.Empty, null));
			base.m_PropertySet.Add(1, new ProfilePropertySet("CONLAB_HPSPK_USEHP", string.Empty, typeof(uint), 1u, string.Empty, null));
			base.m_PropertySet.Add(2, new ProfilePropertySet("CONLAB_HPSPK_ROOMSIZE", string.Empty, typeof(uint), 0u, string.Empty, null));
			this.EnablePropertyName = new string[1, 2];
			this.EnablePropertyName[0, 0] = "Enable_CONLAB_HPSPK_LFX";
			this.EnablePropertyName[0, 1] = "EffectStatus_XS";
			this.m_XearEffectSelector = new RadioButton[2];
			this.m_RoomSizeSelector = new RadioButton[4];
		}

		public override bool IsSupported(DEVICEINFO DevInfo)
		{
			// Bit 0x20 of the DSP0 feature mask decides support. For example, 0x24 passes and 0x04
			// fails.
			return (this.EndpointObject.m_FeatureSupportDSP0 & 32u) == 32u;
		}

		public override void GetUIValue(object arg1, object arg2)
		{
			object value = null;
			// One variable holds all three reads, and each call overwrites it. Any nonzero enable
			// value checks the box.
			GlobalClass.GetPropertyValue(this.EndpointObject.DevInfo, base.m_PropertySet[0].Name, null, ref value, typeof(uint), 0u, true);
			this.m_BtnEnableXearSurround.IsChecked = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
			GlobalClass.GetPropertyValue(this.EndpointObject.DevInfo, base.m_PropertySet[1].Name, null, ref value, typeof(uint), 1u, true);
			// The stored value is used directly as an index, so anything other than 0 or 1 throws
			// IndexOutOfRangeException.
			this.m_XearEffectSelector[Convert.ToInt32(value, GlobalClass.NumberFormatBy_enUS.NumberFormat)].IsChecked = true;
			GlobalClass.GetPropertyValue(this.EndpointObject.DevInfo, base.m_PropertySet[2].Name, null, ref value, typeof(uint), 0u, true);
			// Only 0 to 3 are valid indices here.
			this.m_RoomSizeSelector[Convert.ToInt32(value, GlobalClass.NumberFormatBy_enUS.NumberFormat)].IsChecked = true;
		}

		public override void UnloadUI(object sender, RoutedEventArgs e)
		{
			// Handlers are removed first, because once the fields are nulled the controls can no
			// longer be reached to detach them.
			this.m_BtnEnableXearSurround.Click -= this.BtnEnableXearSurround_Click;
			this.m_XearEffectSelector[0].Click -= this.XearEffectSelector_Click;
			this.m_XearEffectSelector[1].Click -= this.XearEffectSelector_Click;
			this.m_RoomSizeSelector[1].Click -= this.RoomSizeSelector_Click;
			this.m_RoomSizeSelector[2].Click -= this.RoomSizeSelector_Click;
			this.m_RoomSizeSelector[3].Click -= this.RoomSizeSelector_Click;
			this.m_RoomSizeSelector[0].Click -= this.RoomSizeSelector_Click;
			this.m_BtnEnableXearSurround = null;
			this.m_XearEffectSelector[1] = null;
			this.m_XearEffectSelector[0] = null;
			this.m_RoomSizeSelector[2] = null;
			this.m_RoomSizeSelector[1] = null;
			this.m_RoomSizeSelector[0] = null;
			this.m_RoomSizeSelector[3] = null;
			base.UnloadUI(sender, e);
		}

		public override int EventHandlerMapping()
		{
			this.m_BtnEnableXearSurround = (CheckBox)base.m_UI.FindName("BtnEnableXearSurround");
			this.m_XearEffectSelector[1] = (RadioButton)base.m_UI.FindName("BtnEnableXearHP");
			this.m_XearEffectSelector[0] = (RadioButton)base.m_UI.FindName("BtnEnableXearSPK");
			this.m_RoomSizeSelector[2] = (RadioButton)base.m_UI.FindName("RoomSizeS");
			this.m_RoomSizeSelector[1] = (RadioButton)base.m_UI.FindName("RoomSizeM");
			this.m_RoomSizeSelector[0] = (RadioButton)base.m_UI.FindName("RoomSizeL");
			this.m_RoomSizeSelector[3] = (RadioButton)base.m_UI.FindName("RoomSizeA");
			this.m_BtnEnableXearSurround.Click += this.BtnEnableXearSurround_Click;
			this.m_XearEffectSelector[0].Click += this.XearEffectSelector_Click;
			this.m_XearEffectSelector[1].Click += this.XearEffectSelector_Click;
			this.m_RoomSizeSelector[1].Click += this.RoomSizeSelector_Click;
			this.m_RoomSizeSelector[2].Click += this.RoomSizeSelector_Click;
			this.m_RoomSizeSelector[3].Click += this.RoomSizeSelector_Click;
			this.m_RoomSizeSelector[0].Click += this.RoomSizeSelector_Click;
			// The base mapping runs after the local wiring, and the method returns 0 in every
			// case.
			base.EventHandlerMapping();
			return 0;
		}

		private void BtnEnableXearSurround_Click(object sender, RoutedEventArgs e)
		{
			// IsChecked is a bool?. Boxed true converts to 1, and false or null converts to 0.
			GlobalClass.SetPropertyValue(this.EndpointObject.DevInfo, base.m_PropertySet[0].Name, Convert.ToUInt32(this.m_BtnEnableXearSurround.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
			// Turning the effect on also forces mode 1, but the mode radio buttons are not updated
			// to match.
			if (this.m_BtnEnableXearSurround.IsChecked == true)
			{
				GlobalClass.SetPropertyValue(this.EndpointObject.DevInfo, base.m_PropertySet[1].Name, Convert.ToUInt32(1, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
			}
		}

		private void XearEffectSelector_Click(object sender, RoutedEventArgs e)
		{
			RadioButton radioButton = (RadioButton)sender;
			// The written value comes from the button's Tag. The Tag must equal the button's array
			// index, or GetUIValue will check a different button on reload.
			GlobalClass.SetPropertyValue(this.EndpointObject.DevInfo, base.m_PropertySet[1].Name, Convert.ToUInt32(radioButton.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
		}

		private void RoomSizeSelector_Click(object sender, RoutedEventArgs e)
		{
			RadioButton radioButton = (RadioButton)sender;
			// As with the mode, each room-size Tag must match that button's array index.
			GlobalClass.SetPropertyValue(this.EndpointObject.DevInfo, base.m_PropertySet[2].Name, Convert.ToUInt32(radioButton.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
		}
	}
}
