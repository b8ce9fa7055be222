/*
 * Keeps the last window width and height as user-scoped settings, reached through the single
 * synchronized Default instance.
 */
using System.Configuration;

namespace Velnetix.NewWordList.Properties
{
    /// <summary>
    /// 用户设置：关闭窗口时保存的窗口大小（0表示还没有保存过）
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int lastWidth
        {
            // The cast expects an int; the settings system converts the default "0" to the
            // property's int type.
            get { return (int)this["lastWidth"]; }
            set { this["lastWidth"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int lastHeight
        {
            get { return (int)this["lastHeight"]; }
            set { this["lastHeight"] = value; }
        }
    }
}
