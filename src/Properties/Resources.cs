using System.Drawing;

namespace MivoDex.Properties
{
    //The status images, embedded from the PNG files beside this one
    internal static class Resources
    {
        internal static Bitmap green => Load("green");
        internal static Bitmap light_green => Load("light_green");
        internal static Bitmap yellow => Load("yellow");
        internal static Bitmap red => Load("red");

        private static Bitmap Load(string name)
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream(name + ".png"));
        }
    }
}
