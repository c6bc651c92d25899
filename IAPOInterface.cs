using System;
using System.Xml;

namespace APO_CPL
{
    /// <summary>
    /// Base of the five pages: the endpoint a page serves and how it shows and sets its values.
    /// </summary>
    public abstract class IAPOInterface : ISkinUIElement
    {
        // A page is listed for the devices of this data flow and form factor.
        public EDataFlow m_DataFlow;
        public FormFactor m_JackType;
        // Rows of an enable property and its effect-status name.
        public string[,] EnablePropertyName;
        public EndpointInterface EndpointObject;

        /// <summary>
        /// Shows the device's values. arg1 is a CB_COMPONENTTYPE_* and arg2 a CB_EVENT_* value.
        /// </summary>
        public abstract void GetUIValue(object arg1, object arg2);

        public virtual bool IsSupported(DEVICEINFO DevInfo)
        {
            return true;
        }

        /// <summary>
        /// Applies a profile: the ApoEffect element given as XML, whose children carry Name, Value,
        /// ValueType, Args and ArgsType. Each entry whose device value differs is written. Returns 1
        /// for malformed XML, else 0.
        /// </summary>
        public virtual int SetPropertyValue(String propertyValue)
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
            foreach (XmlNode node in xmlObj.GetElementsByTagName("ApoEffect")[0].ChildNodes)
            {
                String sName = node.Attributes.GetNamedItem("Name").Value;
                String sArgs = node.Attributes.GetNamedItem("Args").Value;
                Type vType = Type.GetType(node.Attributes.GetNamedItem("ValueType").Value);
                Type aType = Type.GetType(node.Attributes.GetNamedItem("ArgsType").Value);
                Object[] index = (sArgs.Equals("")) ? null : new Object[] { Convert.ChangeType(sArgs, aType, GlobalClass.NumberFormatBy_enUS.NumberFormat) };
                Object value = Convert.ChangeType(node.Attributes.GetNamedItem("Value").Value, vType, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                Object oValue = null;
                int ibRtn = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, sName, index, ref oValue, vType);
                if (ibRtn == GlobalClass.ACL_ERROR_NO_ERROR && !value.Equals(Convert.ChangeType(oValue, vType, GlobalClass.NumberFormatBy_enUS.NumberFormat)))
                {
                    GlobalClass.SetPropertyValue(EndpointObject.DevInfo, sName, value, index);
                }
            }
            return 0;
        }
    }
}
