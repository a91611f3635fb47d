/*
 * Does the hosting page's part: loads the presentation from the site given as the argument
 * (e.g. http://127.0.0.1:8000/, or a local folder such as examples/site/) and prints what the
 * player's views would show.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Browser;
using System.Windows.Media.Imaging;
using PresentationLibrary;

namespace Player
{
    /// <summary>
    /// Runs the player once from the command line: it loads the site named by the first argument,
    /// waits for the loader to finish, and prints the settings, chapters, captions, resources and
    /// the thumbnail strip.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // A local folder is loaded from disk, anything else over HTTP.
            string site = args[0];
            DataLoaderStartupType startupType = DataLoaderStartupType.Http;
            if (Directory.Exists(site))
            {
                // The full path is needed because new Uri throws on a relative path.
                // Path.GetFullPath keeps the trailing separator, so the later concatenations still
                // work.
                site = Path.GetFullPath(site);
                startupType = DataLoaderStartupType.File;
            }
            // Set the page address before loading. Bare resource names resolve beside this
            // address, so here they land under the site's resources/ folder.
            HtmlPage.Document.DocumentUri = new Uri(site + "index.html");
            DataLoader loader = new DataLoader(site + "media/", site + "data/", "Config.xml", "TOC.xml",
                "captions.xml", "resources.xml", startupType);

            PresentationReadyEventArgs loaded = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            // Subscribe before BeginGetPresentation so that a raise that comes early is not
            // missed. The handler may run on another thread, so it hands its result over through
            // the event.
            loader.PresentationReady += delegate(object sender, PresentationReadyEventArgs e)
            {
                loaded = e;
                ready.Set();
            };
            loader.BeginGetPresentation();
            // Waits with no timeout. If PresentationReady were never raised, the program would
            // block here forever.
            ready.WaitOne();

            Presentation p = loaded.Presentation;
            Configurations c = loaded.Configurations;
            Console.WriteLine("Title: " + c.PresentationTitle);
            Console.WriteLine("Main media: " + c.MainMediaUri);
            Console.WriteLine("Demo icon: " + c.DemoIconUri);
            // Logo and BackgroundImg are typed as ImageSource, but the loader fills them with
            // BitmapImage, whose UriSource holds the address.
            Console.WriteLine("Logo: " + ((BitmapImage)c.Logo).UriSource);
            Console.WriteLine("Background: " + ((BitmapImage)c.BackgroundImg).UriSource);
            Console.WriteLine("Training mode: " + c.TrainingMode + ", timer: " + c.ShowPresentationTimer
                + ", fast forward: " + c.EnableFastForward);
            Console.WriteLine("Skin colour: A=" + c.SkinColor.A + " R=" + c.SkinColor.R + " G=" + c.SkinColor.G
                + " B=" + c.SkinColor.B);

            Console.WriteLine("Chapters:");
            foreach (Section s in p.AllSections)
            {
                // Two spaces per nesting level on top of a base of two: a top chapter gets 2
                // spaces and a subchapter 4.
                string indent = new string(' ', 2 + 2 * s.NestingLevel);
                Console.WriteLine(indent + s.Title + " at " + s.StartTime);
                foreach (Slide slide in s.Slides)
                {
                    // For a demo slide, Asset shows the configured demo icon rather than AssetUri,
                    // so the two addresses printed can differ.
                    Console.WriteLine(indent + "  - " + slide.Type + " " + slide.AssetUri + " at " + slide.StartTime
                        + ", shows " + ((BitmapImage)slide.Asset).UriSource);
                }
            }

            Console.WriteLine("Captions:");
            foreach (Caption caption in p.AllCaptions)
                Console.WriteLine("  " + caption.StartTime + " " + caption.CaptionText);

            Console.WriteLine("Resources:");
            foreach (Resource r in p.Resources)
                Console.WriteLine("  " + r.DisplayTxt + ": " + r.ResourceUri);

            // The guard skips an empty presentation; indexing Count - 1 would throw. Setting
            // CurrentSlide repositions the strip that CurrentSlides returns.
            if (p.AllSlides.Count > 0)
                p.CurrentSlide = p.AllSlides[p.AllSlides.Count - 1];
            Console.WriteLine("Thumbnail strip at the last slide:");
            foreach (Slide slide in p.CurrentSlides)
                Console.WriteLine("  " + slide.VideoName);
        }
    }
}
