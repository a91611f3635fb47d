/*
 * One test for each job the library offers, through DataLoader as the player page uses it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using PresentationLibrary;
using Xunit;

namespace PresentationLibrary.Tests
{
    /// <summary>
    /// Each test loads through Host with the shared files below and checks one part of the
    /// resulting model.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Two top chapters. A has two slides and two subchapters; A1 has one slide, A2 has none,
        /// and B has one. That makes four sections and four slides in document order. "DEMO" and
        /// "slide" check that types are matched regardless of case, and the backslashed source
        /// checks normalisation.
        /// </summary>
        public const string Toc = @"<sections>
  <section title='A' startTime='00:00:10'>
    <slides>
      <slide source='a.png' startTime='00:00:10' />
      <slide type='DEMO' source='http:\\host\media\demo.png' startTime='00:00:20' />
    </slides>
    <subsections>
      <section title='A1'><slides><slide type='slide' source='a1.png' /></slides></section>
      <section title='A2' />
    </subsections>
  </section>
  <section title='B'><slides><slide source='b.png' /></slides></section>
</sections>";
        public const string Captions = @"<captions>
  <caption text='Hello' startTime='00:00:05' /><caption text='Bye' startTime='00:01:00' />
</captions>";
        /// <summary>
        /// One bare file name and one absolute URL, which resolve differently.
        /// </summary>
        public const string Resources = @"<resources>
  <resource text='Guide' uri='guide.pdf' /><resource text='Site' uri='http://host/docs/' />
</resources>";
        /// <summary>
        /// FFEnabled "yes" is expected to read as false. #336699 gives R=0x33=51, G=0x66=102,
        /// B=0x99=153, with A=255 since no alpha is given.
        /// </summary>
        public const string Config = @"<PresentationConfigurations>
  <PresentationTitle>Tour</PresentationTitle><MainMediaSource>video/main.mp4</MainMediaSource>
  <DemoIcon>demo.png</DemoIcon><LogoSource>logo.png</LogoSource><BackgroundImage>bg.png</BackgroundImage>
  <TrainingMode>TRUE</TrainingMode><ShowTimer>true</ShowTimer><FFEnabled>yes</FFEnabled><SkinColor>#336699</SkinColor>
</PresentationConfigurations>";

        /// <summary>
        /// Builds a single chapter with count slides named s0.png to s{count-1}.png and no start
        /// times.
        /// </summary>
        public static string Strip(int count)
        {
            string slides = "";
            for (int i = 0; i < count; i++)
                slides += "<slide source='s" + i + ".png' />";
            return "<sections><section title='A'><slides>" + slides + "</slides></section></sections>";
        }

        [Fact]
        public void LoadsOverHttpAndHandsOverTheFilledModelOnce()
        {
            // Expects exactly one raise, no alerts, and a model whose slides point back to the
            // very same Presentation and Configurations objects.
            PresentationReadyEventArgs e = Host.Serve(Toc, Captions, Resources, Config);
            Assert.Equal(1, Host.Fired);
            Assert.Equal("", Host.Alerts);
            Assert.Equal("Tour", e.Configurations.PresentationTitle);
            Assert.Equal(4, e.Presentation.AllSlides.Count);
            Assert.Same(e.Presentation, e.Presentation.AllSlides[0].Presentation);
            Assert.Same(e.Configurations, e.Presentation.AllSlides[0].Configurations);
        }

        [Fact]
        public void TocGivesNestedChaptersAndTheirSlides()
        {
            Presentation p = Host.Serve(Toc, Captions, Resources, Config).Presentation;
            // TOC holds only the top chapters, while AllSections is depth-first in document order:
            // A, then its children A1 and A2, then B.
            Assert.Equal(new[] { "A", "B" }, p.TOC.Select(s => s.Title));
            Assert.Equal(new[] { "A", "A1", "A2", "B" }, p.AllSections.Select(s => s.Title));
            Section a = p.TOC[0], a1 = p.AllSections[1];
            Assert.Same(a, a1.Parent);
            Assert.Equal(0, a.NestingLevel);
            Assert.Equal(1, a1.NestingLevel);
            Assert.Equal(TimeSpan.FromSeconds(10), a.StartTime);

            List<Slide> slides = p.AllSlides;
            // A chapter's Slides holds only its own slides, not those of its subchapters; A1's
            // slide is the third in AllSlides.
            Assert.Equal(slides.Take(2), a.Slides);
            Assert.Same(a1, slides[2].Section);
            Assert.Equal(new[] { SlideTypes.Slide, SlideTypes.Demo, SlideTypes.Slide, SlideTypes.Slide }, slides.Select(s => s.Type));
            Assert.IsType<ImageSlide>(slides[0]);
            Assert.IsType<DemoSlide>(slides[1]);
            // A relative source resolves against the media folder, but VideoName keeps it as
            // written.
            Assert.Equal(new Uri(Host.Site + "media/a.png"), slides[0].AssetUri);
            Assert.Equal("a.png", slides[0].VideoName);
            // Backslashes become slashes, in both the address and VideoName.
            Assert.Equal(new Uri("http://host/media/demo.png"), slides[1].AssetUri);
            Assert.Equal("http://host/media/demo.png", slides[1].VideoName);
            Assert.Equal(TimeSpan.FromSeconds(20), slides[1].StartTime);
        }

        [Fact]
        public void CaptionsAreReadInOrder()
        {
            Presentation p = Host.Serve(Toc, Captions, Resources, Config).Presentation;
            Assert.Equal(new[] { "Hello", "Bye" }, p.AllCaptions.Select(c => c.CaptionText));
            Assert.Equal(TimeSpan.FromMinutes(1), p.AllCaptions[1].StartTime);
        }

        [Fact]
        public void BareResourceNamesResolveBesideTheHostingPage()
        {
            Presentation p = Host.Serve(Toc, Captions, Resources, Config).Presentation;
            Assert.Equal(new[] { "Guide", "Site" }, p.Resources.Select(r => r.DisplayTxt));
            // "guide.pdf" resolves beside player/index.html, giving site +
            // "player/resources/guide.pdf".
            Assert.Equal(new Uri(Host.Site + "player/resources/guide.pdf"), p.Resources[0].ResourceUri);
            Assert.Equal(new Uri("http://host/docs/"), p.Resources[1].ResourceUri);
        }

        [Fact]
        public void ConfigGivesThePlayerSettings()
        {
            Configurations c = Host.Serve(Toc, Captions, Resources, Config).Configurations;
            // The main media resolves against the site root, while the icon, logo and background
            // resolve against media/.
            Assert.Equal(new Uri(Host.Site + "video/main.mp4"), c.MainMediaUri);
            Assert.Equal(new Uri(Host.Site + "media/demo.png"), c.DemoIconUri);
            Assert.Equal(new Uri(Host.Site + "media/logo.png"), c.LogoUri);
            Assert.Equal(new Uri(Host.Site + "media/bg.png"), c.BackgroundImgUri);
            Assert.True(c.TrainingMode);
            Assert.True(c.ShowPresentationTimer);
            Assert.False(c.EnableFastForward);
            Assert.Equal(new byte[] { 255, 51, 102, 153 }, new[] { c.SkinColor.A, c.SkinColor.R, c.SkinColor.G, c.SkinColor.B });
        }

        [Fact]
        public void CurrentSlideMovesTheThumbnailStrip()
        {
            // Eight slides, so the six-wide strip has room to move.
            Presentation p = Host.Serve(Strip(8), null, null, Config).Presentation;
            List<string> announced = new List<string>();
            p.PropertyChanged += (sender, e) => announced.Add(e.PropertyName);
            List<Slide> slides = p.AllSlides;

            // With the first slide current, the strip shows slides 0 to 5.
            Assert.Equal(slides.Take(6), p.CurrentSlides);
            p.MoveToNextThumb();
            Assert.Same(slides[1], p.FirstSlideThumb);
            // Making slide 6 current moves the strip to start at 2, so it shows slides 2 to 7, the
            // last six.
            p.CurrentSlide = slides[6];
            Assert.Equal(slides.Skip(2), p.CurrentSlides);
            Assert.Contains("CurrentSlide", announced);
            Assert.Contains("FirstSlideThumb", announced);
            Assert.Contains("CurrentSlides", announced);
            // Moving the strip one way and back shifts only FirstSlideThumb; CurrentSlide stays at
            // slide 6.
            p.MoveToNextThumb();
            Assert.Same(slides[2], p.FirstSlideThumb);
            p.MoveToPrevThumb();
            Assert.Same(slides[1], p.FirstSlideThumb);
            Assert.Same(slides[6], p.CurrentSlide);

            p.CurrentSlide = slides[0];
            // The strip cannot move before the first slide, so MoveToPrevThumb at slide 0 leaves
            // it there.
            p.MoveToPrevThumb();
            Assert.Same(slides[0], p.FirstSlideThumb);
            p.MoveToNextThumb();
            // One step forward from the start shows slides 1 to 6.
            Assert.Equal(slides.Skip(1).Take(6), p.CurrentSlides);
        }

        [Fact]
        public void ChaptersLeadToTheNextAndCurrentValuesAreAnnouncedOnChange()
        {
            Presentation p = Host.Serve(Toc, Captions, Resources, Config).Presentation;
            List<Section> all = p.AllSections;
            // NextSection follows AllSections order across levels: A leads to A1, A2 leads to B,
            // and B, the last, has none.
            Assert.Same(all[1], all[0].NextSection);
            Assert.Same(all[3], all[2].NextSection);
            Assert.Null(all[3].NextSection);
            Assert.True(all[0].HasSubSections);
            Assert.False(all[3].HasSubSections);
            Assert.True(all[3].HasSlides);
            Assert.False(all[2].HasSlides);

            List<string> announced = new List<string>();
            p.PropertyChanged += (sender, e) => announced.Add(e.PropertyName);
            p.CurrentSection = all[1];
            // Each value is set twice. The expected list holds one name per property, so a
            // repeated set with the same value is not announced.
            p.CurrentSection = all[1];
            p.CurrentCaption = p.AllCaptions[0];
            p.CurrentCaption = p.AllCaptions[0];
            Assert.Same(all[1], p.CurrentSection);
            Assert.Same(p.AllCaptions[0], p.CurrentCaption);
            Assert.Equal(new[] { "CurrentSection", "CurrentCaption" }, announced);
        }

        [Fact]
        public void LoadsFromALocalFolder()
        {
            // A random temp folder with a trailing slash. The media folder is not created because
            // assets are only addresses here.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            Directory.CreateDirectory(folder + "data");
            File.WriteAllText(folder + "data/TOC.xml", Toc);
            File.WriteAllText(folder + "data/captions.xml", Captions);
            File.WriteAllText(folder + "data/resources.xml", Resources);
            File.WriteAllText(folder + "data/Config.xml", Config);
            try
            {
                PresentationReadyEventArgs e = Host.Load(folder, DataLoaderStartupType.File);
                Assert.Equal(1, Host.Fired);
                Assert.Equal(4, e.Presentation.AllSections.Count);
                Assert.Equal(2, e.Presentation.AllCaptions.Count);
                Assert.Equal("Tour", e.Configurations.PresentationTitle);
                // File loading yields file URIs built from the folder path.
                Assert.Equal(new Uri(folder + "media/a.png"), e.Presentation.AllSlides[0].AssetUri);
            }
            finally
            {
                // Recursive delete, run even when an assertion fails.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ViewsGetTheImagesOfSlidesLogoAndBackground()
        {
            PresentationReadyEventArgs e = Host.Serve(Toc, Captions, Resources, Config);
            List<Slide> slides = e.Presentation.AllSlides;
            Configurations c = e.Configurations;
            Assert.Equal(slides[0].AssetUri, ((BitmapImage)slides[0].Asset).UriSource);
            // A demo slide's image is the configured demo icon, not its own source.
            Assert.Equal(c.DemoIconUri, ((BitmapImage)slides[1].Asset).UriSource);
            Assert.Equal(c.LogoUri, ((BitmapImage)c.Logo).UriSource);
            Assert.Equal(c.BackgroundImgUri, ((BitmapImage)c.BackgroundImg).UriSource);
        }
    }
}
