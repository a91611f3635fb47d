/*
 * Stand-in for the Silverlight host: the browser page that hosts the library. Alert writes its
 * message to standard error, as the browser would show it; DocumentUri is the hosting page's
 * address, set by whoever hosts the library.
 */
using System;

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        static HtmlWindow window = new HtmlWindow();
        static HtmlDocument document = new HtmlDocument();

        public static HtmlWindow Window
        {
            get { return window; }
        }

        public static HtmlDocument Document
        {
            get { return document; }
        }
    }

    public class HtmlWindow
    {
        public void Alert(string alertText)
        {
            Console.Error.WriteLine(alertText);
        }
    }

    public class HtmlDocument
    {
        Uri documentUri;

        public Uri DocumentUri
        {
            get { return documentUri; }
            set { documentUri = value; }
        }
    }
}
