namespace RTX64Monitor.Properties
{
    /// <summary>
    /// The settings that this version uses beside those of Settings.Designer.cs.
    /// </summary>
    internal sealed partial class Settings
    {
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection EventTriggerValues
        {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["EventTriggerValues"])); }
            set { this["EventTriggerValues"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection CustumEventDataList
        {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["CustumEventDataList"])); }
            set { this["CustumEventDataList"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int CustomEventsGroup
        {
            get { return ((int)(this["CustomEventsGroup"])); }
            set { this["CustomEventsGroup"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int CustomEventsRadioButton
        {
            get { return ((int)(this["CustomEventsRadioButton"])); }
            set { this["CustomEventsRadioButton"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SetButtonEnable
        {
            get { return ((bool)(this["SetButtonEnable"])); }
            set { this["SetButtonEnable"] = value; }
        }
    }
}
