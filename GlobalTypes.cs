/*
 * Declares the types shared with the device library: endpoint structures read from native memory,
 * the enum values pages match endpoints by, the callback signature for device news, and the
 * delegate types GlobalClass uses for UI updates.
 */
using System;
using System.Runtime.InteropServices;

namespace APO_CPL
{
    //
    // Endpoint description handed over by the device library (read by Marshal.PtrToStructure).
    //
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEVICEINFO
    {
        /// <summary>
        /// With sequential layout the fields are read in declared order, so this order must match
        /// the library's structure; the string arrives as a pointer to a Unicode string.
        /// </summary>
        public string DeviceId;
        public EDataFlow DataFlow;
        public FormFactor FormFactor;
        public DEVICESTATE DeviceState;
    };

    /// <summary>
    /// MainWindow builds pages only for endpoints whose state equals Active.
    /// </summary>
    public enum DEVICESTATE
    {
        Active = 0x00000001 // as CB_EVENT_DEVICE_ACTIVE
    };

    public enum EDataFlow
    {
        eRender = 0
    };

    // Values of the endpoint form factors of MMDeviceAPI.
    public enum FormFactor
    {
        /// <summary>
        /// A page is listed for an endpoint only where its jack type equals the endpoint's form
        /// factor exactly.
        /// </summary>
        Speakers = 1,
        Headphone = 3,
        DigitalAudioDisplayDeviceJack = 9
    };

    public enum PKEY
    {
        PKEY_AMP_Control
    };

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEV_BROADCAST_DEVICEINTERFACE
    {
        public Int32 dbcc_size;
        public Int32 dbcc_devicetype;
        public Int32 dbcc_reserved;
        public Guid dbcc_classguid;
        /// <summary>
        /// Holds only the first character of the variable-length device name that follows the fixed
        /// fields.
        /// </summary>
        public char dbcc_name;
    };

    //
    // Device news from the library: a component type (CB_COMPONENTTYPE_*) and an event (CB_EVENT_*).
    //
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate void pRegCallbackRoutine(Int32 ComponentType, Int32 Event);

    //
    // Update UI delegates of GlobalClass
    //
    public delegate void pUIReload();
    public delegate void pProfileBackup();
    public delegate void pSaveCurrentSettingToProfile();
    public delegate void pLoadProfileValue();
    public delegate void pUIUpdate();
    public delegate void pLoadUI();
    public delegate void pShowDefaultFrameContent();
    public delegate void pUpdateEndpointInterface();
    public delegate void pModifyProfileImagePath();
    public delegate void pLoadUIStyle();
    public delegate void pLoadDevice();
    public delegate void pLoadMainPanel();
    public delegate void pRemoveAllUIComponentFromVistualTree();
    public delegate void pLoadEndpointButton();
    public delegate void pChangeSelectDevice();
}
