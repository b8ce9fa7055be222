using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Velnetix.NewWordList.Properties
{
    /// <summary>
    /// 强类型资源类，读取Properties/Resources.resx中的图片和图标
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Velnetix.NewWordList.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static Bitmap alert
        {
            get { return (Bitmap)ResourceManager.GetObject("alert", resourceCulture); }
        }

        internal static Bitmap error
        {
            get { return (Bitmap)ResourceManager.GetObject("error", resourceCulture); }
        }

        internal static Bitmap success
        {
            get { return (Bitmap)ResourceManager.GetObject("success", resourceCulture); }
        }

        internal static Bitmap headBG
        {
            get { return (Bitmap)ResourceManager.GetObject("headBG", resourceCulture); }
        }

        internal static Bitmap NWLlogo
        {
            get { return (Bitmap)ResourceManager.GetObject("NWLlogo", resourceCulture); }
        }

        internal static Bitmap winActBG
        {
            get { return (Bitmap)ResourceManager.GetObject("winActBG", resourceCulture); }
        }

        internal static Bitmap Close_N
        {
            get { return (Bitmap)ResourceManager.GetObject("Close_N", resourceCulture); }
        }

        internal static Bitmap Close_H
        {
            get { return (Bitmap)ResourceManager.GetObject("Close_H", resourceCulture); }
        }

        internal static Bitmap Mini_N
        {
            get { return (Bitmap)ResourceManager.GetObject("Mini_N", resourceCulture); }
        }

        internal static Bitmap Mini_H
        {
            get { return (Bitmap)ResourceManager.GetObject("Mini_H", resourceCulture); }
        }

        internal static Icon NewWordList
        {
            get { return (Icon)ResourceManager.GetObject("NewWordList", resourceCulture); }
        }
    }
}
