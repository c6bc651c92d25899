using System;
using System.Collections;
using System.Windows.Interop;
using System.Windows;
using System.Threading;
using System.Globalization;

namespace APO_CPL
{
    //
    // Global variable and struct, enum
    // 
    public class GlobalClass
    {
        public static IConfigLibrary ConfLib;
        public static ConfLibProperty PropertyValue = new ConfLibProperty();
        public static Mutex GlobalMutex;

        //property lock
        public static object PropertyCriticalSection;
        public static object UILoadCriticalSection;


        //for Device notifiaction event
        public static HwndSource MHWND = null;
        public static HwndSourceHook WinProc = null;

        //
        // Return codes
        //
        public const Int32 ACL_ERROR_NOT_SUPPORT = -1;
        public const Int32 ACL_ERROR_NO_ERROR = 0;
        public const Int32 ACL_ERROR_GENERAL = 1;
        public const Int32 ACL_ERROR_DEVICE_NOT_FOUND = 0x00000001; // The specified device was not found
        //
        // Error codes revolved around property access.
        //
        public const Int32 ACL_ERROR_PROPERTY_ACCESS_PREPARE = 0x00010001;// Fail to prepare property access.
        public const Int32 ACL_ERROR_PROPERTY_INVALID_PARAMETER = 0x00010002;// A general failure that invalid parameters to access the property;
        public const Int32 ACL_ERROR_SET_PROPERTY = 0x00010003;// Fail to set property.
        public const Int32 ACL_ERROR_GET_PROPERTY = 0x00010004;// Fail to get property.
        public const Int32 ACL_ERROR_INITIAL = 0x00020001; // Fail to initialize audio configuration library
        public const Int32 ACL_ERROR_FREE_DEVICE_LIST = 0x00020002; // Fail to free the device list
        public const Int32 ACL_ERROR_GET_RENDER_DEVICE_LIST = 0x00020003; // Fail to get the render device list from MMDeviceAPI.
        public const Int32 ACL_ERROR_GET_CAPTURE_DEVICE_LIST = 0x00020004; // Fail to get the capture device list from MMDeviceAPI.
        public const Int32 ACL_ERROR_GET_JACK_TYPE = 0x00020005; // get jack type fail when parsing topology
        public const Int32 ACL_ERROR_TOPOLOGY_TRAVERSAL = 0x00020006;// topology traversal is ended abruptly
        public const Int32 ACL_ERROR_GET_DEVICE_LIST_POSITION_BY_ID = 0x00020007;//Fail to get the position of device in device list by given id
        public const Int32 ACL_ERROR_GET_DIRECTSHOW_CAPTURE_FILTER = 0x00030001; // Fail to get the capture filter from DirectShow
        public const Int32 ACL_ERROR_GET_DIRECTSHOW_DEFAULT_RENDER_FILTER = 0x00030002; // Fail to get the defalut rendern filter from DirectShow
        public const Int32 ACL_ERROR_BUILD_DIRECTSHOW_GRAPH = 0x00030003; // Fail to bulid a DShow graph from a given capture and render filter.
        public const Int32 ACL_ERROR_START_LISTEN_DEVICE = 0x00030004; // Fail to start listening the device.
        public const Int32 ACL_ERROR_STOP_LISTEN_DEVICE = 0x00030005; // Fail to stop listening the device.

        //
        // For Component, defined in design step:
        //  Basic: Volume and Mute
        //  AA   : Volume, Mute, Aagc, and Loudness.
        //  Enh  : Agc, and Loudness
        //
        public const Int32 CB_COMPONENTTYPE_MANUAL = -1; //For only update selected (calls by user click OR initial) device information
        public const Int32 CB_COMPONENTTYPE_VOLUMEANDMUTE = 0;
        public const Int32 CB_COMPONENTTYPE_AAVOLUME = 1;
        public const Int32 CB_COMPONENTTYPE_AAMUTE = 2;
        public const Int32 CB_COMPONENTTYPE_AAAGC = 3;
        public const Int32 CB_COMPONENTTYPE_AALOUDNESS = 4;
        public const Int32 CB_COMPONENTTYPE_AGC = 5;
        public const Int32 CB_COMPONENTTYPE_LOUDNESS = 6;
        public const Int32 CB_COMPONENTTYPE_SYSTEM_MONITOR = 7;
        public const Int32 CB_COMPONENTTYPE_PLAYWAVE_COMPLETE = 8;
        public const Int32 CB_COMPONENTTYPE_AMPLIFIER = 9;

        // Test sound status, as the component type of the news that a test sound finished
        public enum eTestSoundQueryStatus
        {
            AUDCLNT_ENDPOINT_PLAY_STATUS_STOPPED = CB_COMPONENTTYPE_PLAYWAVE_COMPLETE
        }

        //
        // For Event, defined in design step:
        //
        public const Int32 CB_EVENT_DEVICE_UI_RELOAD = -3;
        public const Int32 CB_EVENT_FIRST_LOAD = -2; // For Load function be called by first time
        public const Int32 CB_EVENT_UPDATE_BY_USER_CLICK = -1; //For Load function be called by user change device from choicelist
        public const Int32 CB_EVENT_DEFAULT = 0;
        public const Int32 CB_EVENT_DEVICE_ACTIVE = 0x00000001;
        public const Int32 CB_EVENT_DEVICE_DISABLED = 0x00000002;
        public const Int32 CB_EVENT_DEVICE_NOTPRESENT = 0x00000004;
        public const Int32 CB_EVENT_DEVICE_UNPLUGGED = 0x00000008;
        public const Int32 CB_EVENT_DEVICE_ADD = 0x00000010;
        public const Int32 CB_EVENT_DEVICE_REMOVE = 0x00000020;
        public const Int32 CB_EVENT_DEFAULT_DEVICE = 0x00000040;
        public const Int32 CB_EVENT_DEVICE_PROPERTY = 0x00000080;
        public const Int32 CB_EVENT_DEVICE_FORMAT = 0x00000100;

        //
        // Internal value
        //
        public const Int32 GET_VALUE_BUFFER_SIZE = 1024;
        public const Int32 SET_VALUE_BUFFER_SIZE = 1024;
        public static string ProductId = "";
        public static string VendorId = "";
        public static string CurrentDeviceId = "";

        //For speaker-in, headphonem spdif-out, mic-in or line-in, spidf-in
        public static DEVICEINFO CurrentSpeakerDevInfo;
        public static DEVICEINFO CurrentSpdifOutDevInfo;
        public static DEVICEINFO CurrentHeadPhoneDevInfo;
        public static DEVICEINFO CurrentMicInDevInfo;
        public static DEVICEINFO CurrentLinInDevInfo;
        public static DEVICEINFO CurrentSpdifInDevInfo;

        public static int DefaultRenderDevIndex = -1; //The value -1 means no Default device 
        public static int DefaultCaptureDevIndex = -1; //The value -1 means no Default device 

        //Jack count of device
        public static int CurrentJackItemCount = 0;

        public static System.Collections.ArrayList EndpointList;
        public static System.Collections.ArrayList DevInfoList;
        public static System.Collections.ArrayList ValidDeviceList;


        //
        // Dynamic Attribute
        //
        public static string SkinName;
        public static string PreviousSkinName;
        public static string SkinBasePath;
        public static string SkinPath;
        public static string Language;
        public static string LanguageBasePath;
        public static string LanguagePath;

        //Profile
        public static string ProfileBasePath;

        //
        // Update UI delegate
        //
        public static pUIReload UIReload;
        public static pProfileBackup ProfileBackup;
        public static pSaveCurrentSettingToProfile SaveCurrentSettingToProfile;
        public static pLoadProfileValue LoadProfileValue;
        public static pUIUpdate UIUpdate;
        public static pLoadUI LoadUI;
        public static pShowDefaultFrameContent ShowDefaultFrameContent;
        public static pUpdateEndpointInterface UpdateEndpointInterface;
        public static pModifyProfileImagePath ModifyProfileImagePath;
        public static pLoadUIStyle LoadUIStyle;
        public static pLoadDevice LoadDevice;
        public static pLoadMainPanel LoadMainPanel;
        public static pRemoveAllUIComponentFromVistualTree RemoveAllUIComponentFromVistualTree;
        public static pLoadEndpointButton LoadEndpointButton;
        public static pChangeSelectDevice ChangeSelectDevice;

        //
        // Dialog
        //
        public static object DialogWelcomeMsg;
        public static object DialogAppSetting;
        public static object DialogWindow;
        public static object StatusPanel;
        public static object PeakMeterPanel;
        public static object ProfilePanel;
        public static object DialogMessageBox;

        public static object MainWindow;
        public static object CurrentSelectedPage;
        
        //For reload UI operation
        public static System.Windows.Threading.DispatcherOperation ReloadSkinOperation;
        public static System.Windows.Threading.DispatcherOperation ReloadUIOperation;

        public static Boolean IsShutdown = false;
        
        //Specific culture info for number format
        public static CultureInfo NumberFormatBy_enUS = new CultureInfo("en-US");

        /// <summary>
        /// Generic function to get device propery value. 
        /// </summary>
        /// <param name="DevInfo">Device Info of target device</param>
        /// <param name="PropertyName">The property we want to set value.</param>
        /// <param name="ExtraData">For special cave that need additional information.</param>
        /// <param name="Value">The value that get from property page</param>
        /// <param name="type">The type of value</param>
        /// <returns>The error code about get property value action</returns>
        public static int GetPropertyValue(DEVICEINFO DevInfo, string PropertyName, object[] ExtraData, ref object Value, Type type)
        {
            // Shares the static PropertyValue with every other property call, so the fields set
            // here stay in place for the next caller. Callers need to serialize access themselves.
            int ret = 0;
            IntPtr CurrentBuffer = IntPtr.Zero;

            PropertyValue.DeviceInfo = DevInfo;

            // Null ExtraData leaves whatever ExtraData the previous call stored in PropertyValue.
            // That stale data then goes to the native side again.
            if (ExtraData != null)
            {
                PropertyValue.ExtraData = ExtraData;
            }


            PropertyValue.PropertyName = PropertyName;
            ret = ConfLib.GetValue(ref PropertyValue);

            // Value[0] holds the library's reusable get buffer. It is read here as a
            // null-terminated UTF-16 string.
            if (ret == ACL_ERROR_NO_ERROR && (IntPtr)PropertyValue.Value[0] != IntPtr.Zero)
            {

                // Possible Exception: Alignment error, Bad pointer, Exception during data-copy
                try
                {
                    CurrentBuffer = (IntPtr)PropertyValue.Value[0];
                    string stringValue = System.Runtime.InteropServices.Marshal.PtrToStringUni(CurrentBuffer);
                    // Parses with en-US number formatting, so values such as "0.5" read the same
                    // under any user locale. A failed parse counts as not supported.
                    Value = Convert.ChangeType(stringValue, type, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                }
                catch (Exception)
                {
                    // Value is left untouched on this path, and a non-zero code from GetValue is
                    // passed back unchanged.
                    ret = GlobalClass.ACL_ERROR_NOT_SUPPORT;
                }

            }

            return ret;
        }


        /// <summary>
        /// Generic function to get device propery value. 
        /// </summary>
        /// <param name="DevInfo">Device Info of target device</param>
        /// <param name="PropertyName">The property we want to set value.</param>
        /// <param name="ExtraData">For speical cace that need additional information.</param>
        /// <param name="Value">The value that get from property page</param>
        /// <param name="type">The type of value</param>
        /// <param name="DefaultValue">The value will be used when get property fail</param>
        /// <param name="InitValue">If need to be set by DefaultValue when get fail</param>
        /// <returns>The error code about get property value action</returns>
        public static int GetPropertyValue(DEVICEINFO DevInfo, string PropertyName, object[] ExtraData, ref object Value, Type type, Object DefaultValue, Boolean InitValue = false)
        {
            int ret = 0;
            IntPtr CurrentBuffer = IntPtr.Zero;

            PropertyValue.DeviceInfo = DevInfo;

            if (ExtraData != null)
            {
                PropertyValue.ExtraData = ExtraData;
            }


            PropertyValue.PropertyName = PropertyName;
            ret = ConfLib.GetValue(ref PropertyValue);


            // The else branch runs for any failure, including an inactive device, which GetValue
            // reports as ACL_ERROR_NOT_SUPPORT.
            if (ret == ACL_ERROR_NO_ERROR && (IntPtr)PropertyValue.Value[0] != IntPtr.Zero)
            {

                // Possible Exception: Alignment error, Bad pointer, Exception during data-copy
                try
                {
                    CurrentBuffer = (IntPtr)PropertyValue.Value[0];
                    string stringValue = System.Runtime.InteropServices.Marshal.PtrToStringUni(CurrentBuffer);
                    Value = Convert.ChangeType(stringValue, type, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                }
                catch (Exception)
                {
                    // The caller always gets a usable value here, but the return code still
                    // reports the failure.
                    Value = DefaultValue;
                    ret = GlobalClass.ACL_ERROR_NOT_SUPPORT;
                }
            }
            else
            {
                // Writes the default back to the device only when asked to and when the device is
                // active. The returned code is then the set result, not the get failure.
                if (InitValue == true && DevInfo.DeviceState == DEVICESTATE.Active)
                {
                    ret = SetPropertyValue(DevInfo, PropertyName, DefaultValue, ExtraData);
                }

                // Value becomes DefaultValue even when the write-back succeeds or is skipped.
                Value = DefaultValue;
            }
            return ret;
        }

        /// <summary>
        /// Generic function to set device propery value. 
        /// </summary>
        /// <param name="DevInfo">Device Info of target device</param>
        /// <param name="PropertyName">The property we want to set value.</param>
        /// <param name="ExtraData">For speical cace that need additional information.</param>
        /// <param name="Value">The value from panel</param>
        /// <returns>The error code about set property value action</returns>
        public static int SetPropertyValue(DEVICEINFO DevInfo, string PropertyName, Object Value, object[] ExtraData = null)
        {
            int ret = 0;
            PropertyValue.DeviceInfo = DevInfo;


            if (ExtraData != null)
            {
                PropertyValue.ExtraData = ExtraData;
            }

            // A null Value keeps the previous call's Value array, so the last value set or read is
            // sent again.
            if (Value != null)
            {
                PropertyValue.Value = new object[1];
                PropertyValue.Value[0] = Value;
            }


            PropertyValue.PropertyName = PropertyName;
            // The shared PropertyValue is passed by value, and SetValue serializes its Value and
            // ExtraData into the library's fixed 1024-byte buffers.
            ret = ConfLib.SetValue(PropertyValue);

            return ret;
        }


        /// <summary>
        /// To converting Base value to Scala value for device volume control
        /// </summary>
        /// <param name="MinGain">Gain(db) of device min volume value (Device Property)</param>
        /// <param name="MaxGain">Gain(db) of device max volume value (Device Property)</param>
        /// <param name="Decibel">The Y of UI volume control </param>
        /// <returns></returns>
        public static float GetVolumeScalarByDecibel(float MinGain, float MaxGain, float Decibel)
        {
            // Turns decibels into a linear amplitude and places it on a 0..100 scale between
            // MinGain and MaxGain. For example, with Min 0, Max 1 and -6 dB, Base is about 0.501
            // and the result is about 50.1.
            float Base = (float)Math.Pow(10, (Decibel / 20.0));
            // MaxGain equal to MinGain gives a zero step, and the division yields infinity or NaN.
            float Stair = ((MaxGain - MinGain) / 100);
            float Scala = ((Base - MinGain) / Stair);

            return Scala;
        }


        /// <summary>
        /// To converting Scala value to Decibel value for device volume control
        /// </summary>
        /// <param name="MinGain">Gain(db) of device min volume value (Device Property)</param>
        /// <param name="MaxGain">Gain(db) of device max volume value (Device Property)</param>
        /// <param name="Scalar">The Y of UI volume control </param>
        /// <returns></returns>
        public static float GetDecibelByVolumeScalar(float MinGain, float MaxGain, float Scalar)
        {

            // Inverse of GetVolumeScalarByDecibel. With Min 0, Max 1 and Scalar 50, Scala is 0.5
            // and the result is about -6.02 dB.
            float Stair = ((MaxGain - MinGain) / 100);
            float Scala = (float)(MinGain + (Stair * Scalar));
            // A Scala of zero gives negative infinity, and a negative one gives NaN.
            float Decibel = 20 * (float)(Math.Log10(Scala));

            return Decibel;
        }


        /// <summary>
        /// Encode the string value by "replacing strings" for xaml to convert to object
        /// </summary>
        /// <param name="SourceString">The string from panel</param>
        /// <returns>The encoded string</returns>
        public static String XamlEncoder(String SourceString)
        {
            // The ampersand must be replaced first. Otherwise the ampersands introduced by the
            // later replacements would be escaped a second time.
            String TargetString = SourceString.Replace("&", "&amp;");
            TargetString = TargetString.Replace("<", "&lt;");
            TargetString = TargetString.Replace(">", "&gt;");
            TargetString = TargetString.Replace("\"", "&quot;");

            return TargetString;
        }
    }

}
