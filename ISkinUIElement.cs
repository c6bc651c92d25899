using System;
using System.Collections.Generic;
using System.Windows;

namespace APO_CPL
{
    /// <summary>
    /// Base of every page: its name, its view file (under GlobalClass.SkinPath), the view loaded
    /// from it and the device properties the page stores.
    /// </summary>
    public abstract class ISkinUIElement
    {
        public string Name;
        public string m_UIFileName;
        public FrameworkElement m_UI;
        public Dictionary<int, ProfilePropertySet> m_PropertySet;

        /// <summary>
        /// One device property of a page. Name is the property name the device library knows.
        /// </summary>
        public class ProfilePropertySet
        {
            public string Name;

            public ProfilePropertySet(string name, string configName, Type configType, Object defaultConfigValue, string refName = "", Type refType = null)
            {
                Name = name;
            }
        }

        /// <summary>
        /// Pages look up their controls in m_UI first and call this last: the view's Unloaded runs
        /// UnloadUI.
        /// </summary>
        public virtual int EventHandlerMapping()
        {
            m_UI.Unloaded += UnloadUI;
            return 0;
        }

        /// <summary>
        /// Pages release their controls first and call this last, which lets go of the view.
        /// </summary>
        public virtual void UnloadUI(object sender, RoutedEventArgs e)
        {
            m_UI.Unloaded -= UnloadUI;
            m_UI = null;
        }
    }
}
