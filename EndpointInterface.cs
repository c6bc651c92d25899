using System;

namespace APO_CPL
{
    /// <summary>
    /// One active endpoint and the values the pages read of it. Update reads them from the device
    /// again; until a value can be read it keeps the default a page would write.
    /// </summary>
    public class EndpointInterface
    {
        public DEVICEINFO DevInfo;
        // Bit mask of the DSP features the endpoint supports.
        public uint m_FeatureSupportDSP0;
        public uint m_SampleRate;
        public ushort m_BitDepth;

        public EndpointInterface(DEVICEINFO DevInfo)
        {
            this.DevInfo = DevInfo;
            Update();
        }

        public void Update()
        {
            object value = null;
            GlobalClass.GetPropertyValue(DevInfo, "FeatureSupportDSP0", null, ref value, typeof(UInt32), (UInt32)0);
            m_FeatureSupportDSP0 = (UInt32)value;
            GlobalClass.GetPropertyValue(DevInfo, "DevSampleRateControl", null, ref value, typeof(UInt32), (UInt32)48000);
            m_SampleRate = (UInt32)value;
            GlobalClass.GetPropertyValue(DevInfo, "DevBitDepthControl", null, ref value, typeof(UInt16), (UInt16)16);
            m_BitDepth = (UInt16)value;
        }
    }
}
