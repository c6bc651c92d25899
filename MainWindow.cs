using System;
using System.IO;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Xml;

namespace APO_CPL
{
    /// <summary>
    /// Lists the pages of every active device, shows the chosen one and hands it the device news.
    /// </summary>
    public class MainWindow : Window
    {
        private ListBox m_PageList = new ListBox();
        private ContentControl m_PageView = new ContentControl();
        // Kept here, since the device library calls it for as long as the window lives.
        private pRegCallbackRoutine m_DeviceCallback;

        public MainWindow(string ProfileFileName)
        {
            Title = "APO_CPL";
            Width = 800;
            Height = 500;
            GlobalClass.MainWindow = this;
            GlobalClass.SkinPath = AppDomain.CurrentDomain.BaseDirectory + "skin\\";
            GlobalClass.DevInfoList = new ArrayList();
            GlobalClass.EndpointList = new ArrayList();
            GlobalClass.ConfLib.GetDeviceList(ref GlobalClass.DevInfoList);

            foreach (DEVICEINFO DevInfo in GlobalClass.DevInfoList)
            {
                if (DevInfo.DeviceState != DEVICESTATE.Active)
                {
                    continue;
                }
                EndpointInterface Endpoint = new EndpointInterface(DevInfo);
                GlobalClass.EndpointList.Add(Endpoint);
                IAPOInterface[] Pages = { new apoSpeakerSetting(), new apoSpeakerKaraoke(), new apoHeadPhoneSetting(), new apoHeadPhoneXearSurround(), new apoSPDIFOutSamplingRate() };
                foreach (IAPOInterface Page in Pages)
                {
                    // IsSupported reads the endpoint object.
                    Page.EndpointObject = Endpoint;
                    if (Page.m_DataFlow == DevInfo.DataFlow && Page.m_JackType == DevInfo.FormFactor && Page.IsSupported(DevInfo))
                    {
                        m_PageList.Items.Add(new ListBoxItem { Content = Page.Name + " - " + DevInfo.DeviceId, Tag = Page });
                    }
                }
            }

            if (ProfileFileName != null)
            {
                LoadProfile(ProfileFileName);
            }

            m_PageList.SelectionChanged += PageList_SelectionChanged;
            DockPanel Panel = new DockPanel();
            DockPanel.SetDock(m_PageList, Dock.Left);
            Panel.Children.Add(m_PageList);
            Panel.Children.Add(m_PageView);
            Content = Panel;
        }

        /// <summary>
        /// Hands each listed page the ApoEffect element of the profile named as the page.
        /// </summary>
        private void LoadProfile(string ProfileFileName)
        {
            XmlDocument Profile = new XmlDocument();
            Profile.Load(ProfileFileName);
            foreach (ListBoxItem Item in m_PageList.Items)
            {
                IAPOInterface Page = (IAPOInterface)Item.Tag;
                foreach (XmlElement Effect in Profile.GetElementsByTagName("ApoEffect"))
                {
                    if (Effect.GetAttribute("Name") == Page.Name)
                    {
                        Page.SetPropertyValue(Effect.OuterXml);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the chosen page's view and shows its values. Showing it unloads the former view,
        /// whose Unloaded runs that page's UnloadUI.
        /// </summary>
        private void PageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IAPOInterface Page = (IAPOInterface)((ListBoxItem)m_PageList.SelectedItem).Tag;
            using (FileStream View = File.OpenRead(GlobalClass.SkinPath + Page.m_UIFileName))
            {
                Page.m_UI = (FrameworkElement)XamlReader.Load(View);
            }
            Page.EventHandlerMapping();
            // The page's support check may have written a format.
            Page.EndpointObject.Update();
            Page.GetUIValue(GlobalClass.CB_COMPONENTTYPE_MANUAL, GlobalClass.CB_EVENT_UPDATE_BY_USER_CLICK);
            m_PageView.Content = Page.m_UI;
            GlobalClass.CurrentSelectedPage = Page;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            m_DeviceCallback = new pRegCallbackRoutine(DeviceCallback);
            GlobalClass.ConfLib.RegisterCallbackFunction(m_DeviceCallback, new WindowInteropHelper(this).Handle);
        }

        /// <summary>
        /// Called by the device library on its own thread: the shown page reads the news on the UI
        /// thread, after its endpoint has read its values again.
        /// </summary>
        private void DeviceCallback(Int32 ComponentType, Int32 Event)
        {
            Dispatcher.BeginInvoke(new Action(delegate
            {
                IAPOInterface Page = (IAPOInterface)GlobalClass.CurrentSelectedPage;
                if (Page != null)
                {
                    Page.EndpointObject.Update();
                    Page.GetUIValue(ComponentType, Event);
                }
            }));
        }
    }
}
