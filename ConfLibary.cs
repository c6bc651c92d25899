/*
 * Loads a native configuration library chosen by Windows version, binds its exports to delegates,
 * and forwards the control panel's device, property and test-sound requests to it through the
 * IConfigLibrary contract. The constructor runs LoadSubConfLibrary first and builds the type-size
 * table and the four unmanaged buffers only when every step of loading succeeded, so m_isInit
 * tells whether the other members can be used. Property access packs managed value arrays into
 * those shared buffers with CopyPropertyDataToPointer and hands the buffer addresses to the single
 * native PropertyControl export, with a read/write flag telling GetValue and SetValue apart.
 * GetDeviceList asks the native side to build its list, then copies each native device record into
 * a managed DEVICEINFO.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;


namespace APO_CPL
{
    //
    // Structure of property value and extra value is opaque to library. 
    // It's left to the driver or API to determine. Thus, the boxing/unboxing 
    // should be happened within the implementation of the property control. 
    // Note that the first element of each array means property value or extra data
    public struct ConfLibProperty
    {
        public DEVICEINFO DeviceInfo;
        public string PropertyName;
        /// <summary>
        /// Holds the managed values that SetValue packs; after a successful GetValue its only
        /// element is the IntPtr of the read buffer, not a converted value.
        /// </summary>
        public object[] Value;
        /// <summary>
        /// Packed into the extra buffer before both reads and writes; a null or empty array leaves
        /// that buffer holding whatever the previous call packed.
        /// </summary>
        public object[] ExtraData;
    };
    /// <summary>
    /// The abstract interface for the control panel to call the configuration library
    /// </summary>
    public abstract class IConfigLibrary
    {
        public ArrayList DeviceList;
        /// <summary>
        /// Implementations in this document append to the list they are given and never clear it
        /// first.
        /// </summary>
        public abstract Int32 GetDeviceList(ref ArrayList deviceList);
        public abstract Int32 GetValue(ref ConfLibProperty propertyValue);
        public abstract Int32 SetValue(ConfLibProperty propertyValue);
        public abstract Int32 PlayTestSound(string wFileName, UInt32 ChannelMask, DEVICEINFO DevInfo);
        public abstract Int32 StopTestSound();
        public abstract Int32 CloseTestSound();
        public abstract Int32 ShowAsioPanel();
        public abstract Int32 RegisterCallbackFunction(pRegCallbackRoutine RegCallbackRoutine, IntPtr hWnd);
    }
    /// <summary>
    /// Check m_isInit after construction, because a failed load returns early and leaves the size
    /// table, the buffers and some delegates unset.
    /// </summary>
    public class ConfLibary : IConfigLibrary
    {

        //
        // Windows Message: Used as Application-defined message
        //
        public const Int32 WM_EXIT_CPL = 0X401;
        /// <summary>
        /// These ids sit just above WM_USER (0x400), the range Windows leaves for
        /// application-defined messages.
        /// </summary>
        public const Int32 WM_SHOW_CPL = 0X402;
        public const Int32 WM_DIRECTSHOW_NOTIFY = 0x403;

        //
        // Define the delegate function pointer.
        //
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osConfLibInit();
        /// <summary>
        /// Every export is declared StdCall with a Unicode character set, so string parameters such
        /// as PropertyName and FileName cross as UTF-16.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osCreateDeviceList();
        /// <summary>
        /// type is the device flow (1 or 0 in GetDeviceList), id is the position within that flow,
        /// and DeviceList receives a pointer to one native device record.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osGetDeviceById(int type, int id, ref IntPtr DeviceList);
        /// <summary>
        /// Both ref IntPtr parameters pass the buffer fields by reference, so the native side
        /// receives the buffer addresses and can write a different pointer back into them; RorW is
        /// 0 from GetValue and 1 from SetValue.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osPropertyControl(DEVICEINFO DevInfo, String PropertyName, ref IntPtr Value, ref IntPtr ExtraData, byte RorW);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osRegisterCallbackFunction(pRegCallbackRoutine RegCallbackRoutine, IntPtr hWnd);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osGetDeviceCount(int type);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osGetDeviceListSize(int type);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osPlayTestSound(string FileName, UInt32 ChannelMask, DEVICEINFO DevInfo);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osStopTestSound();
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osCloseTestSound();
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osShowAsioPanel();
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osStopListen2Device(DEVICEINFO DevInfo);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osRunListen2Device(DEVICEINFO DevInfo);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate void osDirectShowNotifyProc();
        

        //
        // Define library function delegate
        //
        public osGetDeviceById m_osGetDeviceById;
        /// <summary>
        /// Each delegate field is set in LoadSubConfLibrary in export order; when an export is
        /// missing, that field and every later one stay null while the earlier ones are already
        /// set.
        /// </summary>
        public osPropertyControl m_osPropertyControl;
        public osRegisterCallbackFunction m_osRegisterCallbackFunction;
        public osGetDeviceCount m_osGetDeviceCount;
        public osCreateDeviceList m_osCreateDeviceList;
        public osPlayTestSound m_osPlayTestSound;
        public osStopTestSound m_osStopTestSound;
        public osCloseTestSound m_osCloseTestSound;
        public osShowAsioPanel m_osShowAsioPanel;
        public osStopListen2Device m_osStopListen2Device;
        public osRunListen2Device m_osRunListen2Device;
        public osDirectShowNotifyProc m_osDirectShowNotifyProc;

        /// <summary>
        /// Set to true only after the library loaded, ConfLibInit succeeded, every export resolved
        /// and the buffers were allocated.
        /// </summary>
        public bool m_isInit;

        /// <summary>
        /// Byte size written for each supported element type name in CopyPropertyDataToPointer;
        /// String is absent because its size depends on its length.
        /// </summary>
        Dictionary<string, int> TypeSizeMapping;

        //
        // Define API from kernel32.
        //
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
        internal static extern IntPtr LoadLibrary(String dllname);
        /// <summary>
        /// With no CharSet given, the export name marshals as ANSI, which is the only form
        /// GetProcAddress accepts.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, String procname);
        [DllImport("kernel32.dll", EntryPoint = "GetLastError")]
        public static extern UInt32 GetLastError();

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
        public static extern Int32 CloseHandle(IntPtr hObject);

        [DllImport("User32.dll", SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotificationW
        (
            IntPtr hRecipient,
            ref DEV_BROADCAST_DEVICEINTERFACE NotificationFilter,
            UInt32 Flags
        );
        //
        // Define API from user32 to be used in shoting main window
        //
        [DllImport("User32.dll", SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("User32.dll", SetLastError = true)]
        public static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Returning false from this callback stops the EnumThreadWindows enumeration early.
        /// </summary>
        public delegate Boolean EnumWindowsProc(IntPtr hWnd, IntPtr lParam);
        [DllImport("User32.dll", SetLastError = true)]
        public static extern bool EnumThreadWindows(UInt32 dwThreadId, EnumWindowsProc lpfn, IntPtr lParam);
        [DllImport("User32.dll", SetLastError = true)]
        public static extern UInt32 RegisterWindowMessage(string lpString);
        [DllImport("User32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, UInt32 SetWindowPosFlags);

        //
        // Inter-Process call
        //
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr OpenProcess(UInt32 dwDesiredAccess, Int32 bInheritHandle, UInt32 dwProcessId);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern Int32 TerminateProcess(IntPtr hProcess, UInt32 uExitCode);

        /// <summary>
        /// Four unmanaged blocks owned by this object, SET_VALUE_BUFFER_SIZE or
        /// GET_VALUE_BUFFER_SIZE bytes each; every property call reuses them, so each call
        /// overwrites the data packed by the one before, and they remain IntPtr.Zero when loading
        /// fails.
        /// </summary>
        public IntPtr m_setValueBuffer = IntPtr.Zero;
        public IntPtr m_getValueBuffer = IntPtr.Zero;
        public IntPtr m_setExtraBuffer = IntPtr.Zero;
        public IntPtr m_getExtraBuffer = IntPtr.Zero;

        public ConfLibary()
        {
            m_isInit = false;

            // On any load failure the constructor returns at once, so m_isInit stays false and
            // TypeSizeMapping and the buffers are never created.
            if (LoadSubConfLibrary() != GlobalClass.ACL_ERROR_NO_ERROR)
            {
                return;
            }

            // The sizes match the byte widths of the managed primitives, except that Boolean is 1
            // because CopyPropertyDataToPointer writes a single byte for it.
            TypeSizeMapping = new Dictionary<string, int>();
            TypeSizeMapping.Add("Boolean", 1);
            TypeSizeMapping.Add("Int16", 2);
            TypeSizeMapping.Add("UInt16", 2);
            TypeSizeMapping.Add("Int32", 4);
            TypeSizeMapping.Add("UInt32", 4);
            TypeSizeMapping.Add("Single", 4);
            TypeSizeMapping.Add("Int64", 8);
            TypeSizeMapping.Add("UInt64", 8);
            TypeSizeMapping.Add("Double", 8);
            // PROCESSOR_ARCHITECTURE sets the IntPtr width: "x86" gives 4 and any other value
            // gives 8.
            string processor_architecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE").ToLowerInvariant();
            TypeSizeMapping.Add("IntPtr", (processor_architecture.Equals("x86")) ? 4 : 8);

            m_setValueBuffer = Marshal.AllocHGlobal(GlobalClass.SET_VALUE_BUFFER_SIZE);
            m_setExtraBuffer = Marshal.AllocHGlobal(GlobalClass.SET_VALUE_BUFFER_SIZE);
            m_getValueBuffer = Marshal.AllocHGlobal(GlobalClass.GET_VALUE_BUFFER_SIZE);
            m_getExtraBuffer = Marshal.AllocHGlobal(GlobalClass.GET_VALUE_BUFFER_SIZE);

            m_isInit = true;
        }
        /// <summary>
        /// Returns ACL_ERROR_NO_ERROR only after the library loads, ConfLibInit succeeds and all
        /// twelve remaining exports resolve; otherwise it returns a nonzero code from the first
        /// step that fails.
        /// </summary>
        private Int32 LoadSubConfLibrary()
        {
            OperatingSystem os = Environment.OSVersion;
            String strLibPath = null;

            IntPtr hSubConDll = IntPtr.Zero;
            IntPtr funcAddr = IntPtr.Zero;

            // Only major version 5 with minor 1 or higher, or major version 6, is accepted. Every
            // other version returns ACL_ERROR_NOT_SUPPORT, so the constructor leaves m_isInit
            // false.
            if (os.Version.Major == 5 && os.Version.Minor >= 1)
            {
                // xp  major = 5, minor = 1
                // xp64 major = 5, minor = 2
                strLibPath = AppDomain.CurrentDomain.BaseDirectory + "conf\\xp\\osConfLib.dll";

            }
            else if (os.Version.Major == 6)
            {
                // vista   major = 6
                strLibPath = AppDomain.CurrentDomain.BaseDirectory + "conf\\vista\\osConfLib.dll";
            }
            else
            {
                // OS NOT SUPPORT
                return GlobalClass.ACL_ERROR_NOT_SUPPORT;
            }

            if (strLibPath == null)
            {
                return GlobalClass.ACL_ERROR_NOT_SUPPORT;
            }

            // The path is absolute under the application base directory: with a base of C:\App\ on
            // major version 6 it loads C:\App\conf\vista\osConfLib.dll.
            hSubConDll = LoadLibrary(strLibPath);
            if (hSubConDll == IntPtr.Zero)
            {
                // Issue: LoadLibrary fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }

            funcAddr = GetProcAddress(hSubConDll, "ConfLibInit");
            if (funcAddr == IntPtr.Zero)
            {
                // Issue: GetProcAddress fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }
            // ConfLibInit runs as soon as it is found, before any other export is looked up, and
            // its delegate is kept only in this local.
            osConfLibInit osInit = (osConfLibInit)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(osConfLibInit));
            int ret = osInit();
            if (ret != GlobalClass.ACL_ERROR_NO_ERROR)
            {
                // Issue: ConfLibInit fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }

            funcAddr = IntPtr.Zero;
            funcAddr = GetProcAddress(hSubConDll, "GetDeviceById");
            if (funcAddr == IntPtr.Zero)
            {
                // Issue: GetProcAddress fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }
            m_osGetDeviceById = (osGetDeviceById)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(osGetDeviceById));

            funcAddr = IntPtr.Zero;
            funcAddr = GetProcAddress(hSubConDll, "PropertyControl");
            if (funcAddr == IntPtr.Zero)
            {
                // Issue: GetProcAddress fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }
            m_osPropertyControl = (osPropertyControl)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(osPropertyControl));

            //
            // Register Callback function
            //
            funcAddr = IntPtr.Zero;
            funcAddr = GetProcAddress(hSubConDll, "RegisterCallbackFunction");
            if (funcAddr == IntPtr.Zero)
            {
                // Issue: GetProcAddress fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }
            m_osRegisterCallbackFunction = (osRegisterCallbackFunction)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(osRegisterCallbackFunction));

            //
            // Get Device COunt
            //
            funcAddr = IntPtr.Zero;
            funcAddr = GetProcAddress(hSubConDll, "GetDeviceCount");
            if (funcAddr == IntPtr.Zero)
            {
                // Issue: GetProcAddress fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }
            m_osGetDeviceCount = (osGetDeviceCount)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(osGetDeviceCount));

            //
            // Create Device list
            //
            funcAddr = IntPtr.Zero;
            funcAddr = GetProcAddress(hSubConDll, "CreateDeviceList");
            if (funcAddr == IntPtr.Zero)
            {
                // Issue: GetProcAddress fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }
            m_osCreateDeviceList = (osCreateDeviceList)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(osCreateDeviceList));

            //
            // Play Sound
            //
            funcAddr = IntPtr.Zero;
            funcAddr = GetProcAddress(hSubConDll, "PlayTestSound");
            if (funcAddr == IntPtr.Zero)
            {
                // Issue: GetProcAddress fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }
            m_osPlayTestSound = (osPlayTestSound)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(osPlayTestSound));

            //
            // Show Asio Panel
            //
            funcAddr = IntPtr.Zero;
            funcAddr = GetProcAddress(hSubConDll, "ShowAsioPanel");
            if (funcAddr == IntPtr.Zero)
            {
                // Issue: GetProcAddress fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }
            m_osShowAsioPanel = (osShowAsioPanel)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(osShowAsioPanel));

            //
            // Stop Play Sound
            //
            funcAddr = IntPtr.Zero;
            funcAddr = GetProcAddress(hSubConDll, "StopTestSound");
            if (funcAddr == IntPtr.Zero)
            {
                // Issue: GetProcAddress fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }
            m_osStopTestSound = (osStopTestSound)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(osStopTestSound));

            //
            // Close Test Sound
            //
            funcAddr = IntPtr.Zero;
            funcAddr = GetProcAddress(hSubConDll, "CloseTestSound");
            if (funcAddr == IntPtr.Zero)
            {
                // Issue: GetProcAddress fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }
            m_osCloseTestSound = (osCloseTestSound)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(osCloseTestSound));

            //
            // Stop Listen2Device
            //
            funcAddr = IntPtr.Zero;
            funcAddr = GetProcAddress(hSubConDll, "StopListen2Device");
            if (funcAddr == IntPtr.Zero)
            {
                //Issue: GetProcAddress fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }

            m_osStopListen2Device = (osStopListen2Device)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(osStopListen2Device));

            //
            // Run Listen2Device
            //
            funcAddr = IntPtr.Zero;
            funcAddr = GetProcAddress(hSubConDll, "RunListen2Device");
            if (funcAddr == IntPtr.Zero)
            {
                //Issue: GetProcAddress fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }
            m_osRunListen2Device = (osRunListen2Device)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(osRunListen2Device));

            //
            // Create Dshow Graph and Dshow Notify Processor
            //
            funcAddr = IntPtr.Zero;
            funcAddr = GetProcAddress(hSubConDll, "DirectShowNotifyProc");
            if (funcAddr == IntPtr.Zero)
            {
                // Issue: GetProcAddress fail
                return GlobalClass.ACL_ERROR_INITIAL;
            }
            m_osDirectShowNotifyProc = (osDirectShowNotifyProc)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(osDirectShowNotifyProc));


            return GlobalClass.ACL_ERROR_NO_ERROR;
        }
        /// <summary>
        /// Rebuilds the native list, then reads flow 1 before flow 0 and appends each device to the
        /// caller's list without clearing it.
        /// </summary>
        public override Int32 GetDeviceList(ref ArrayList deviceList)
        {
            IntPtr tmp=IntPtr.Zero;
            int err = 0;
            try
            {
                err = m_osCreateDeviceList();
                if (err != GlobalClass.ACL_ERROR_NO_ERROR)
                {
                    return GlobalClass.ACL_ERROR_GENERAL;
                }
                
                // DeviceFlow counts down from 1 to 0, so every flow-1 device comes before every
                // flow-0 device in deviceList.
                for (int DeviceFlow = 1; DeviceFlow >= 0; DeviceFlow--)
                {
                    // A count of zero or less skips that flow without calling GetDeviceById.
                    int size = m_osGetDeviceCount(DeviceFlow);
                    for (int Order = 0; Order < size; Order++)
                    {
                        tmp = IntPtr.Zero;
                        err = m_osGetDeviceById(DeviceFlow, Order, ref tmp);
                        if (err == GlobalClass.ACL_ERROR_NO_ERROR)
                        {
                            DEVICEINFO current = new DEVICEINFO();
                            // PtrToStructure copies the native record into a managed DEVICEINFO,
                            // so nothing read later depends on the native block.
                            current = (DEVICEINFO)Marshal.PtrToStructure(tmp, typeof(DEVICEINFO));

                            //Convert device id to lower case
                            current.DeviceId = current.DeviceId.ToLowerInvariant();

                            // Each returned block is freed exactly once, after its contents have
                            // been copied out.
                            Marshal.FreeHGlobal(tmp);
                            deviceList.Add(current);
                        }
                        else
                        {
                            // A failed lookup ends the walk and returns 2, and the devices already
                            // added stay in deviceList.
                            return 2;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the native calls or the marshalling is reported as
                // ACL_ERROR_GENERAL, again leaving the devices already added in the list.
                return GlobalClass.ACL_ERROR_GENERAL;
            }

            return GlobalClass.ACL_ERROR_NO_ERROR;
        }
        public override int GetValue(ref ConfLibProperty propertyValue)
        {
            int err = 0;

            // Only devices in the Active state are read; any other state returns
            // ACL_ERROR_NOT_SUPPORT before a buffer is touched.
            if (propertyValue.DeviceInfo.DeviceState != DEVICESTATE.Active)
            {
                return GlobalClass.ACL_ERROR_NOT_SUPPORT;
            }

            // The pack result is ignored, so a null or empty ExtraData sends whatever the extra
            // buffer held from the previous read. An unsupported element type throws here, outside
            // the try block.
            CopyPropertyDataToPointer(ref m_getExtraBuffer, propertyValue.ExtraData);
            try
            {

                // RorW 0 requests a read; an exception from the native call becomes
                // ACL_ERROR_GET_PROPERTY.
                err = m_osPropertyControl(propertyValue.DeviceInfo,
                    propertyValue.PropertyName, ref m_getValueBuffer,
                    ref m_getExtraBuffer, 0);
            }
            catch (Exception)
            {
                err = GlobalClass.ACL_ERROR_GET_PROPERTY;
            }

            if (err == GlobalClass.ACL_ERROR_NO_ERROR)
            {
                // On success Value is replaced by a one-element array holding the buffer pointer,
                // which the native call may have rewritten; GlobalClass.GetPropertyValue reads it
                // as a UTF-16 string. On failure Value keeps its earlier contents.
                propertyValue.Value = new object[1];
                propertyValue.Value[0] = m_getValueBuffer;
            }

            return err;
        }

        /// <summary>
        /// Packs ObjectList into the block at pointer, element by element with no padding, and puts
        /// pointer back at its starting address before returning.
        /// </summary>
        public Int32 CopyPropertyDataToPointer(ref IntPtr pointer, object[] ObjectList)
        {
            Type T;
            int totalsize = 0;
            int curptr = 0, cursize = 0;

            // The first pass only sums byte sizes, and a null array sums to zero.
            if (ObjectList != null)
            {
                foreach (object O in ObjectList)
                {
                    T = O.GetType();

                    if (T.Name != "String")
                    {
                        // An element whose type name is not in TypeSizeMapping makes this lookup
                        // throw KeyNotFoundException, and a null element throws on GetType;
                        // neither is caught in this method.
                        totalsize += TypeSizeMapping[T.Name];
                    }
                    else
                    {
                        // A string takes two bytes per UTF-16 char plus a two-byte terminator, so
                        // "abc" counts as 8 bytes.
                        totalsize += (((string)O).Length + 1) * 2;
                    }

                    T=null;
                }
            }

            // Null or empty input writes nothing and returns ACL_ERROR_GENERAL, before the loop
            // below would dereference ObjectList.
            if (totalsize == 0)
            {
                return GlobalClass.ACL_ERROR_GENERAL;
            }

            curptr = 0;
            while (curptr < ObjectList.Length)
            {
                T = ObjectList[curptr].GetType();

                switch (T.Name)
                {
                    case "Boolean":
                        byte[] tb = new byte[1];
                        // Convert.ToByte turns true into 1 and false into 0.
                        tb[0] = Convert.ToByte(ObjectList[curptr], GlobalClass.NumberFormatBy_enUS.NumberFormat);
                        Marshal.Copy(tb, 0, pointer, 1);

                        tb = null;
                        break;

                    case "Int16":
                    case "UInt16":
                        short[] ts = new short[1];
                        // Unsigned values above the signed range keep their bits: they are widened,
                        // then cut to the element's width.
                        ts[0] = unchecked((short)Convert.ToInt32(ObjectList[curptr], GlobalClass.NumberFormatBy_enUS.NumberFormat));
                        Marshal.Copy(ts, 0, pointer, 1);

                        ts = null;
                        break;

                    case "Int32":
                    case "UInt32":
                        int[] ti = new int[1];
                        // A UInt32 above Int32.MaxValue keeps its bits: 4294967295 widens to a
                        // long and then becomes -1, written as 0xFFFFFFFF.
                        ti[0] = unchecked((int)Convert.ToInt64(ObjectList[curptr], GlobalClass.NumberFormatBy_enUS.NumberFormat));
                        Marshal.Copy(ti, 0, pointer, 1);

                        ti = null;
                        break;
                    case "Single":
                        float[] tf = new float[1];
                        tf[0] = Convert.ToSingle(ObjectList[curptr], GlobalClass.NumberFormatBy_enUS.NumberFormat);
                        Marshal.Copy(tf, 0, pointer, 1);

                        tf = null;
                        break;
                    case "Int64":
                    case "UInt64":
                        long[] tl = new long[1];
                        // UInt64 is cast directly because Convert.ToInt64 throws OverflowException
                        // above Int64.MaxValue, while the unchecked cast keeps the bit pattern.
                        tl[0] = (T.Name == "UInt64") ? unchecked((long)(UInt64)ObjectList[curptr]) : Convert.ToInt64(ObjectList[curptr], GlobalClass.NumberFormatBy_enUS.NumberFormat);
                        Marshal.Copy(tl, 0, pointer, 1);

                        tl = null;
                        break;
                    case "Double":
                        double[] td = new double[1];
                        td[0] = Convert.ToDouble(ObjectList[curptr], GlobalClass.NumberFormatBy_enUS.NumberFormat);
                        Marshal.Copy(td, 0, pointer, 1);

                        td = null;
                        break;
                    case "String":
                        // ToCharArray yields Length + 1 UTF-16 chars including the appended zero,
                        // which fills exactly the (Length + 1) * 2 bytes counted in the first
                        // pass.
                        Marshal.Copy((((string)ObjectList[curptr]) + "\0").ToCharArray(), 0, pointer, ((string)ObjectList[curptr]).Length + 1);

                        break;
                }

                // The advance follows the same size rule as the first pass, so the bytes written
                // add up to totalsize.
                if (T.Name != "String")
                {
                    cursize = TypeSizeMapping[T.Name];
                }
                else
                {
                    cursize = (((string)ObjectList[curptr]).Length + 1) * 2;
                }

                // Advances by the element's byte size.
                pointer = IntPtr.Add(pointer, cursize);

                curptr++;

                T = null;
            }

            // For { (Int32)5, "ab" }, totalsize is 4 + 3 * 2 = 10: the int sits at offset 0 and
            // 'a', 'b' and the zero at offsets 4 to 9, and moving back by 10 returns the field to
            // the block start. Without this, the native call and the next pack would start at the
            // wrong address.
            pointer = IntPtr.Subtract(pointer, totalsize);

            return GlobalClass.ACL_ERROR_NO_ERROR;
        }

        /// <summary>
        /// Packs both arrays and calls PropertyControl with RorW 1; unlike GetValue, it does not
        /// check the device state first.
        /// </summary>
        public override Int32 SetValue(ConfLibProperty propertyValue)
        {
            int err = 0;
            

            // Both pack results are ignored, so a null Value or ExtraData leaves that buffer's
            // previous contents in place, and they are passed to the native call again.
            CopyPropertyDataToPointer(ref m_setValueBuffer, propertyValue.Value);
            CopyPropertyDataToPointer(ref m_setExtraBuffer, propertyValue.ExtraData);
            
                try
                {
                    // An exception from the native call is returned as ACL_ERROR_SET_PROPERTY,
                    // while exceptions raised during packing reach the caller.
                    err = m_osPropertyControl(propertyValue.DeviceInfo,
                        propertyValue.PropertyName, ref m_setValueBuffer,
                        ref m_setExtraBuffer, 1);
                }
                catch (Exception)
                {
                    err = GlobalClass.ACL_ERROR_SET_PROPERTY;
                }
           

            return err;
        }

        public override Int32 RegisterCallbackFunction(pRegCallbackRoutine RegCallbackRoutine, IntPtr hWnd)
        {
            // The caller must keep RegCallbackRoutine alive for as long as native code may invoke it.
            return m_osRegisterCallbackFunction(RegCallbackRoutine, hWnd);
        }

        /// <summary>
        /// These wrappers call their delegates directly without checking m_isInit, so they depend
        /// on a successful load.
        /// </summary>
        public override Int32 PlayTestSound(string wFileName, uint ChannelMask, DEVICEINFO DevInfo)
        {
            return m_osPlayTestSound(wFileName, ChannelMask, DevInfo);
        }

        public override Int32 StopTestSound()
        {
            return m_osStopTestSound();
        }

        public override Int32 CloseTestSound()
        {
            return m_osCloseTestSound();
        }

        public override Int32 ShowAsioPanel()
        {
            return m_osShowAsioPanel();            
        }
    }
}
