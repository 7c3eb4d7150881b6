namespace SNShare.Properties
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new System.Resources.ResourceManager("SNShare.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Icon z0
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("z0", resourceCulture); }
        }

        internal static System.Drawing.Icon z1
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("z1", resourceCulture); }
        }

        internal static System.Drawing.Icon z2
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("z2", resourceCulture); }
        }

        internal static System.Drawing.Icon z3
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("z3", resourceCulture); }
        }

        internal static System.Drawing.Bitmap file
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("file", resourceCulture); }
        }
    }
}
