/*
 * The loader's error paths: bad values get their default and an alert, missing optional files give
 * nothing, a missing TOC or config gives an alert, and loading goes on. Also the thumbnail strip
 * with fewer slides than it shows.
 */
using System;
using System.Linq;
using PresentationLibrary;
using Xunit;

namespace PresentationLibrary.Tests
{
    /// <summary>
    /// Each test serves crafted files through Host.Serve and then checks both the fallback values
    /// in the model and the alert text captured in Host.Alerts.
    /// </summary>
    public class ErrorPathTests
    {
        [Fact]
        public void BadTocValuesGetDefaultsAndAlerts()
        {
            // One chapter with an unparsable start, a slide with an unknown type and a bad time,
            // and a slide whose source lacks the colon after http.
            PresentationReadyEventArgs e = Host.Serve(@"<sections><section title='A' startTime='later'><slides>
  <slide type='Video' source='a.png' startTime='soon' /><slide source='http//bad' />
</slides></section></sections>", null, null, "<PresentationConfigurations />");
            Presentation p = e.Presentation;
            Assert.Equal(TimeSpan.Zero, p.TOC[0].StartTime);
            Assert.Equal(2, p.AllSlides.Count);
            // An unrecognised type is not rejected. The slide becomes an ordinary image slide of
            // type Slide.
            Assert.IsType<ImageSlide>(p.AllSlides[0]);
            Assert.Equal(SlideTypes.Slide, p.AllSlides[0].Type);
            Assert.Equal(TimeSpan.Zero, p.AllSlides[0].StartTime);
            // An invalid source makes the asset fall back to the background image address, while
            // VideoName keeps the raw text as written.
            Assert.Equal(e.Configurations.BackgroundImgUri, p.AllSlides[1].AssetUri);
            Assert.Equal("http//bad", p.AllSlides[1].VideoName);
            Assert.Contains("The startTime for one of your Chapters is invalid.", Host.Alerts);
            Assert.Contains("The Type for one of your Slides is invalid.", Host.Alerts);
            Assert.Contains("The startTime for one of your Slides is invalid.", Host.Alerts);
            Assert.Contains("The Source for one of your Slides is invalid.", Host.Alerts);
        }

        [Fact]
        public void BadCaptionResourceSwitchAndColourValuesGetDefaults()
        {
            // TrainingMode "yes" and a colour with the non-hex digit Z both trigger fallbacks.
            PresentationReadyEventArgs e = Host.Serve(JobTests.Toc,
                "<captions><caption text='Hi' startTime='soon' /></captions>",
                "<resources><resource text='Guide' uri='docs/guide.pdf' /></resources>",
                "<PresentationConfigurations><TrainingMode>yes</TrainingMode><SkinColor>#33669Z</SkinColor></PresentationConfigurations>");
            Assert.Equal(TimeSpan.Zero, e.Presentation.AllCaptions[0].StartTime);
            Assert.Equal("Guide", e.Presentation.Resources[0].DisplayTxt);
            // A resource with a folder in its relative path gets a null URL and an alert. A bare
            // name, as in JobTests, resolves instead.
            Assert.Null(e.Presentation.Resources[0].ResourceUri);
            // Only "true", in any case, switches a flag on; "yes" leaves it false.
            Assert.False(e.Configurations.TrainingMode);
            // The fallback colour is default(Color), with all four bytes zero.
            Assert.Equal(new System.Windows.Media.Color(), e.Configurations.SkinColor);
            Assert.Contains("The startTime for one of your Captions is invalid.", Host.Alerts);
            Assert.Contains("The URL for one of your Resources is invalid.", Host.Alerts);
            Assert.Contains("The SkinColor for your Presentation is invalid.", Host.Alerts);
        }

        [Fact]
        public void MissingCaptionsAndResourcesFilesGiveNone()
        {
            // Null files are answered with 404. A missing captions or resources file gives an
            // empty list with no alert and still exactly one raise.
            PresentationReadyEventArgs e = Host.Serve(JobTests.Toc, null, null, JobTests.Config);
            Assert.Equal(1, Host.Fired);
            Assert.Empty(e.Presentation.AllCaptions);
            Assert.Empty(e.Presentation.Resources);
            Assert.Equal("", Host.Alerts);
        }

        [Fact]
        public void MissingTocAndBrokenConfigAlertAndStillGetReady()
        {
            // Both the TOC and the configuration fail, yet PresentationReady is still raised once,
            // with no sections and default settings.
            PresentationReadyEventArgs e = Host.Serve(null, null, null, "<broken");
            Assert.Equal(1, Host.Fired);
            Assert.Empty(e.Presentation.AllSections);
            Assert.False(e.Configurations.TrainingMode);
            Assert.Contains("TOC.xml is either invalid or missing.", Host.Alerts);
            Assert.Contains("Config.xml is either invalid or missing.", Host.Alerts);
        }

        [Fact]
        public void StripOfFewerThanSixSlidesStartsAtTheFirst()
        {
            // Only three slides exist, so the strip starts at the first even when the last is
            // current. MoveToNextThumb then leaves all three in view.
            Presentation p = Host.Serve(JobTests.Strip(3), null, null, JobTests.Config).Presentation;
            p.CurrentSlide = p.AllSlides[2];
            Assert.Same(p.AllSlides[0], p.FirstSlideThumb);
            p.MoveToNextThumb();
            Assert.Equal(p.AllSlides, p.CurrentSlides);
        }
    }
}
