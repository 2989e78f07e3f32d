namespace Mob.Properties
{
    /// <summary>
    /// マニュアルとリリースノートの画像（Properties/Resources.resx）。
    /// 本来のページ画像はリポジトリにないため、白紙のページを置いている。
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Mob.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap Manual_1
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Manual_1"); }
        }

        internal static global::System.Drawing.Bitmap Manual_2
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Manual_2"); }
        }

        internal static global::System.Drawing.Bitmap Manual_3
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Manual_3"); }
        }

        internal static global::System.Drawing.Bitmap Manual_4
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Manual_4"); }
        }

        internal static global::System.Drawing.Bitmap Manual_5
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Manual_5"); }
        }

        internal static global::System.Drawing.Bitmap Manual_6
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Manual_6"); }
        }

        internal static global::System.Drawing.Bitmap Release_note
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Release_note"); }
        }
    }
}
