/*
 * Stand-in for the Silverlight host's media types: a colour, and an image source that only keeps
 * its address (nothing is downloaded or drawn here).
 */
using System;

namespace System.Windows.Media
{
    public struct Color
    {
        byte a, r, g, b;

        public byte A { get { return a; } }
        public byte R { get { return r; } }
        public byte G { get { return g; } }
        public byte B { get { return b; } }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            Color c = new Color();
            c.a = a; c.r = r; c.g = g; c.b = b;
            return c;
        }
    }

    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        Uri uriSource;

        public BitmapImage(Uri uriSource)
        {
            this.uriSource = uriSource;
        }

        public Uri UriSource
        {
            get { return uriSource; }
            set { uriSource = value; }
        }
    }
}
