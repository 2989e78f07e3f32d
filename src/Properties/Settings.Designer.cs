namespace Mob.Properties
{
    /// <summary>
    /// ユーザー設定（user.config に保存）。既定値は DefaultSettingValue のみで与える。
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastPlaylistFolder
        {
            get
            {
                return ((string)(this["LastPlaylistFolder"]));
            }
            set
            {
                this["LastPlaylistFolder"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int colorThemeMode
        {
            get
            {
                return ((int)(this["colorThemeMode"]));
            }
            set
            {
                this["colorThemeMode"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool shouldAutoAdvanceOnStop
        {
            get
            {
                return ((bool)(this["shouldAutoAdvanceOnStop"]));
            }
            set
            {
                this["shouldAutoAdvanceOnStop"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CheckBox_Ready
        {
            get
            {
                return ((bool)(this["CheckBox_Ready"]));
            }
            set
            {
                this["CheckBox_Ready"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CheckBox_Repeat
        {
            get
            {
                return ((bool)(this["CheckBox_Repeat"]));
            }
            set
            {
                this["CheckBox_Repeat"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RadioButton_All
        {
            get
            {
                return ((bool)(this["RadioButton_All"]));
            }
            set
            {
                this["RadioButton_All"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RadioButton_Single
        {
            get
            {
                return ((bool)(this["RadioButton_Single"]));
            }
            set
            {
                this["RadioButton_Single"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RadioButton_Play
        {
            get
            {
                return ((bool)(this["RadioButton_Play"]));
            }
            set
            {
                this["RadioButton_Play"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RadioButton_Stop
        {
            get
            {
                return ((bool)(this["RadioButton_Stop"]));
            }
            set
            {
                this["RadioButton_Stop"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3000")]
        public int FadeInTimeMs
        {
            get
            {
                return ((int)(this["FadeInTimeMs"]));
            }
            set
            {
                this["FadeInTimeMs"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public float TextBox_Fo
        {
            get
            {
                return ((float)(this["TextBox_Fo"]));
            }
            set
            {
                this["TextBox_Fo"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Medium")]
        public string LastSizeMode
        {
            get
            {
                return ((string)(this["LastSizeMode"]));
            }
            set
            {
                this["LastSizeMode"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("140")]
        public int LatencyValue
        {
            get
            {
                return ((int)(this["LatencyValue"]));
            }
            set
            {
                this["LatencyValue"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastImportFolder
        {
            get
            {
                return ((string)(this["LastImportFolder"]));
            }
            set
            {
                this["LastImportFolder"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastExportFolder
        {
            get
            {
                return ((string)(this["LastExportFolder"]));
            }
            set
            {
                this["LastExportFolder"] = value;
            }
        }
    }
}
