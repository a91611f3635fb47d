/*
 * Downloads four XML files from the web server and builds one Presentation and one Configurations
 * object from them. BeginGetPresentation starts all four downloads at once. Each completion
 * callback parses its text, fills its part of the model and sets its own ready flag; the callback
 * that finds all four flags set raises PresentationReady with both objects. The TOC file gives
 * nested chapters with their slides, the captions and resources files may be missing, and the
 * config file supplies the title, media locations and switches. Bad values get a default and a
 * browser alert, and loading continues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Browser;

namespace PresentationLibrary
{
    public sealed class DataLoader
    {
        /// <summary>
        /// Base for relative slide sources and for the demo icon, logo and background image;
        /// LoadConfig also derives homePath from it.
        /// </summary>
        string mediaPath;
        string dataPath;

        Uri captionsUri;
        Uri configUri;
        Uri resourcesUri;
        Uri tocUri;
        DataLoaderStartupType startupType = DataLoaderStartupType.Http;

        Presentation presentation;
        Configurations configurations;

        public event PresentationReadyEventHandler PresentationReady;

        bool isTOCReady = false;
        bool isCaptionsReady = false;
        bool isResourcesReady = false;
        bool isConfigurationsReady = false;
        /// <summary>
        /// Each flag is set at the end of its Load method, so this becomes true only after the
        /// fourth file has been processed, whatever order the downloads finish in.
        /// </summary>
        bool IsPresentationReady
        {
            get
            {
                return isTOCReady &&
                    isResourcesReady &&
                    isCaptionsReady &&
                    isConfigurationsReady;
            }
        }

        /// <summary>
        /// File names are appended to dataPath by plain concatenation, so dataPath must already end
        /// with a separator and form an absolute URI; new Uri throws UriFormatException otherwise.
        /// The Presentation and Configurations created here are the only instances the load methods
        /// write into and the event hands out.
        /// </summary>
        public DataLoader(string mediaPath, string dataPath, string configXMLFile, string tocXMLFile, string captionsXMLFile, string resourcesXMLFile, DataLoaderStartupType startupType)
        {
            this.mediaPath = mediaPath;
            this.dataPath = dataPath;
            captionsUri = new Uri(dataPath + captionsXMLFile);
            configUri = new Uri(dataPath + configXMLFile);
            resourcesUri = new Uri(dataPath + resourcesXMLFile);
            tocUri = new Uri(dataPath + tocXMLFile);
            this.startupType = startupType;

            // Initialize the Presentation Data
            presentation = new Presentation();
            configurations = new Configurations();
        }

        private void OnPresentationReady()
        {
            if (PresentationReady != null)
            {
                // Hands out the same instances the load methods filled, so handlers receive the
                // finished model.
                PresentationReady(this, new PresentationReadyEventArgs(this.presentation, this.configurations));
            }
        }
        public void BeginGetPresentation()
        {
            // Http and File start the same four downloads: WebClient reads http addresses and file
            // addresses (or absolute paths) alike.
            if (startupType == DataLoaderStartupType.Http || startupType == DataLoaderStartupType.File)
            {

                // Each file gets its own WebClient, so the four requests run concurrently and each
                // completion goes to its own callback.
                WebClient client = new WebClient();
                client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(TOCResponseCallback);
                client.DownloadStringAsync(tocUri);

                WebClient client2 = new WebClient();
                client2.DownloadStringCompleted += new DownloadStringCompletedEventHandler(CaptionsResponseCallback);
                client2.DownloadStringAsync(captionsUri);

                WebClient client3 = new WebClient();
                client3.DownloadStringCompleted += new DownloadStringCompletedEventHandler(ResourcesResponseCallback);
                client3.DownloadStringAsync(resourcesUri);

                WebClient client4 = new WebClient();
                client4.DownloadStringCompleted += new DownloadStringCompletedEventHandler(ConfigurationsResponseCallback);
                client4.DownloadStringAsync(configUri);
            }
        }

        private void LoadTOC(XDocument doc)
        {
            // The document root must be named "sections"; each of its section children becomes a
            // top-level chapter.
            var sections = from i in doc.Element("sections").Elements("section") select i;
            foreach (var section in sections)
            {
                // Passes presentation.TOC with a null parent, so top-level chapters land in TOC
                // and report NestingLevel 0.
                LoadSection(section, presentation.TOC, null);
            }
            isTOCReady = true;
        }

        private void LoadSection(XElement section, List<Section> sectionList, Section parent)
        {
            Section s = new Section();
            // The chapter is added to its list and to AllSections before its slides and
            // subsections are read. This makes AllSections pre-order, with each chapter before its
            // subchapters, which is the order NextSection follows.
            sectionList.Add(s);

            s.Presentation = presentation;
            presentation.AllSections.Add(s);

            // Set the parent
            s.Parent = parent;

            // Set attribute: Title
            XAttribute title = section.Attribute("title");
            if (title != null)
                s.Title = title.Value;

            // Set attribute: StartTime
            XAttribute sTime = section.Attribute("startTime");
            if (sTime != null)
            {
                try
                {
                    // TimeSpan.Parse accepts text such as "00:01:30" (one minute thirty seconds);
                    // unparsable text gives zero plus an alert, and loading goes on.
                    s.StartTime = TimeSpan.Parse(sTime.Value);
                }
                catch (Exception)
                {
                    s.StartTime = new TimeSpan();
                    HtmlPage.Window.Alert("The startTime for one of your Chapters is invalid.");
                }
            }

            // Get the child slides
            XElement slides = section.Element("slides");
            if (slides != null)
            {
                var slideList = from i in slides.Elements("slide") select i;
                foreach (var slide in slideList)
                {
                    // Slides load before subsections, so in AllSlides a chapter's own slides come
                    // before those of its subchapters.
                    LoadSlides(slide, s);
                }
            }

            // Get the sub sections
            XElement subsections = section.Element("subsections");
            if (subsections != null)
            {
                var subSectionList = from i in subsections.Elements("section") select i;
                foreach (var subSection in subSectionList)
                {
                    // s.SubSections is read only here, so for loaded chapters HasSubSections
                    // becomes true only when at least one nested section element exists.
                    LoadSection(subSection, s.SubSections, s);
                }
            }
        }

        private void LoadSlides(XElement slide, Section section)
        {
            XAttribute attr;
            Slide s = null;

            //Determine type of Slide
            attr = slide.Attribute("type");
            if (attr != null)
            {
                SlideTypes type;
                try
                {
                    // Parsing ignores case, so "demo" and "Demo" both match; a name that is not in
                    // SlideTypes becomes Slide and shows an alert.
                    type = (SlideTypes)Enum.Parse(typeof(SlideTypes), attr.Value, true);
                }
                catch (Exception e)
                {
                    type = SlideTypes.Slide;
                    HtmlPage.Window.Alert("The Type for one of your Slides is invalid.");
                }
                // Demo gives a DemoSlide and Slide gives an ImageSlide. Both share the loader's
                // presentation and configurations objects, so config values filled in later are
                // seen through the same references.
                switch (type)
                {
                    case SlideTypes.Demo:
                        s = new DemoSlide();
                        s.Presentation = presentation;
                        s.Configurations = configurations;
                        break;
                    case SlideTypes.Slide:
                        s = new ImageSlide();
                        s.Presentation = presentation;
                        s.Configurations = configurations;
                        break;
                }
                s.Type = type;
            }
            else // If no type is specified
            {
                // A slide with no type attribute is an image slide.
                s = new ImageSlide();
                s.Presentation = presentation;
                s.Configurations = configurations;
                s.Type = SlideTypes.Slide;
            }

            // Set source
            attr = slide.Attribute("source");
            if (attr != null)
            {
                // A value containing "//" or a backslash is taken as a full address, with
                // backslashes turned into forward slashes first. Any other value is a file name
                // under mediaPath, e.g. "slide1.png" becomes mediaPath + "slide1.png".
                if (attr.Value.Contains("//") || attr.Value.Contains("\\"))
                {
                    if (attr.Value.Contains("\\"))
                    {
                        // Assigning attr.Value rewrites the element itself, so VideoName below
                        // receives the slash-converted text.
                        attr.Value = attr.Value.Replace("\\", "/");
                    }
                    try
                    {
                        s.AssetUri = new Uri(attr.Value);
                    }
                    catch (Exception e)
                    {
                        // On failure the slide uses BackgroundImgUri and an alert is shown; the
                        // slide is still added.
                        s.AssetUri = configurations.BackgroundImgUri;
                        HtmlPage.Window.Alert("The Source for one of your Slides is invalid.");
                    }
                }
                else {
                    try
                    {
                        s.AssetUri = new Uri(mediaPath + attr.Value);
                    }
                    catch (Exception e)
                    {
                        s.AssetUri = configurations.BackgroundImgUri;
                        HtmlPage.Window.Alert("The Source for one of your Slides cannot be found.");
                    }
                }
                // VideoName keeps the attribute text, not the resolved URI.
                s.VideoName = attr.Value;

            }

            // Set startTime
            attr = slide.Attribute("startTime");
            // Without a startTime attribute, StartTime keeps its default.
            if (attr != null)
            {
                try
                {
                    s.StartTime = TimeSpan.Parse(attr.Value);
                }
                catch (Exception e)
                {
                    s.StartTime = new TimeSpan();
                    HtmlPage.Window.Alert("The startTime for one of your Slides is invalid.");
                }
            }

            // Set Section
            s.Section = section;

            // Add to lists
            section.Slides.Add(s);
            // Each slide goes into its chapter's Slides and into the flat AllSlides, both in
            // document order.
            presentation.AllSlides.Add(s);
        }

        private void LoadCaptions(XDocument doc)
        {
            // The root must be named "captions"; the empty root the callback substitutes yields no
            // captions.
            var captions = from i in doc.Element("captions").Elements("caption") select i;
            foreach (var caption in captions)
            {
                Caption c = new Caption();
                XAttribute attr;

                //Set CaptionText
                attr = caption.Attribute("text");
                if (attr != null)
                    c.CaptionText = attr.Value;

                //Set StartTime
                attr = caption.Attribute("startTime");
                if (attr != null)
                {
                    try
                    {
                        c.StartTime = TimeSpan.Parse(attr.Value);
                    }
                    catch (Exception e)
                    {
                        c.StartTime = new TimeSpan();
                        HtmlPage.Window.Alert("The startTime for one of your Captions is invalid.");
                    }
                }

                // Add to list
                presentation.AllCaptions.Add(c);
            }

            // The flag is set even when no captions were read, so an absent captions file never
            // holds back readiness.
            isCaptionsReady = true;
        }

        private void LoadResources(XDocument doc)
        {
            var resources = from i in doc.Element("resources").Elements("resource") select i;
            foreach (var resource in resources)
            {
                Resource r = new Resource();
                XAttribute attr;

                //Set DisplayTxt
                attr = resource.Attribute("text");
                if (attr != null)
                    r.DisplayTxt = attr.Value;

                //Set ResourceUri
                attr = resource.Attribute("uri");
                if (attr != null)
                {
                    // A value with no slash of either kind is a bare file name in a "resources"
                    // folder beside the hosting page. new Uri(base, relative) replaces the page's
                    // last path segment, so ".../player/index.html" with "guide.pdf" gives
                    // ".../player/resources/guide.pdf".
                    if (!attr.Value.Contains("/") && !attr.Value.Contains("\\"))
                    {
                        attr.Value = (new Uri(HtmlPage.Document.DocumentUri, "resources/" + attr.Value)).ToString();
                    }
                    try
                    {
                        // The text must parse as an absolute URI; on failure ResourceUri is null
                        // and the resource is still added with its text.
                        r.ResourceUri = new Uri(attr.Value);
                    }
                    catch (Exception e)
                    {
                        r.ResourceUri = null;
                        HtmlPage.Window.Alert("The URL for one of your Resources is invalid.");
                    }
                }

                // Add to list
                presentation.Resources.Add(r);
            }

            isResourcesReady = true;
        }

        private void LoadConfig(XDocument doc)
        {
            // The document root must be named PresentationConfigurations.
            XElement config = doc.Element("PresentationConfigurations");
            XElement element;

            //Set PresentationTitle
            element = config.Element("PresentationTitle");
            if (element != null)
                configurations.PresentationTitle = element.Value;

            //Used to set the URI to the Main Media if one is specified
            int pos = mediaPath.LastIndexOf("media/");
            // homePath is mediaPath cut at its last "media/", e.g. ".../site/media/" gives
            // ".../site/". mediaPath must contain "media/": otherwise LastIndexOf returns -1 and
            // Remove throws.
            string homePath = mediaPath.Remove(pos, mediaPath.Length - pos);

            //Set MainMediaUri
            element = config.Element("MainMediaSource");
            // An empty element counts as absent.
            if (element != null && element.Value != "")
            {
                // Uses the same full-address rule as slide sources, but relative names resolve
                // against homePath instead of mediaPath. On failure MainMediaUri keeps its
                // previous value.
                if (element.Value.Contains("//") || element.Value.Contains("\\"))
                {
                    if (element.Value.Contains("\\"))
                    {
                        element.Value = element.Value.Replace("\\", "/");
                    }
                    try
                    {
                        configurations.MainMediaUri = new Uri(element.Value);
                    }
                    catch (Exception e)
                    {
                        HtmlPage.Window.Alert("The Source for your Presentation Video is invalid.");
                    }
                }
                else {
                    try
                    {
                        configurations.MainMediaUri = new Uri(homePath + element.Value);
                    }
                    catch (Exception e)
                    {
                        HtmlPage.Window.Alert("The Source for your Presentation Video cannot be found.");
                    }
                }
            }

            //Set DemoIcon
            element = config.Element("DemoIcon");
            // Icon, logo and background are always joined to mediaPath; for these three there is
            // no full-address check.
            if (element != null && element.Value != "")
                configurations.DemoIconUri = new Uri(mediaPath + element.Value);

            //Set Logo
            element = config.Element("LogoSource");
            if (element != null && element.Value != "")
                configurations.LogoUri = new Uri(mediaPath + element.Value);
            // Background Image
            element = config.Element("BackgroundImage");
            if (element != null && element.Value != "")
                configurations.BackgroundImgUri = new Uri(mediaPath + element.Value);

            // Training Mode
            element = config.Element("TrainingMode");
            if (element != null && element.Value != "")
            {
                
                // Only "true", in any letter case, turns a switch on; any other text leaves it at
                // its default of false.
                if (element.Value.Equals("true", StringComparison.OrdinalIgnoreCase))
                    configurations.TrainingMode = true;
            }

            // Show Timer
            element = config.Element("ShowTimer");
            if (element != null && element.Value != "")
            {
                if (element.Value.Equals("true", StringComparison.OrdinalIgnoreCase))
                    configurations.ShowPresentationTimer = true;
            }

            // Fast Forward
            element = config.Element("FFEnabled");
            if (element != null && element.Value != "")
            {
                if (element.Value.Equals("true", StringComparison.OrdinalIgnoreCase))
                    configurations.EnableFastForward = true;
            }

            // Skin Color
            element = config.Element("SkinColor");
            if (element != null && element.Value != "")
            {
                try
                {
                    configurations.SkinColor = HexStringToColor(element.Value);
                }
                catch (Exception e)
                {
                    HtmlPage.Window.Alert("The SkinColor for your Presentation is invalid.");
                }
            }

            isConfigurationsReady = true;
        }

        private void TOCResponseCallback(object sender, DownloadStringCompletedEventArgs e)
        {
            XDocument doc = null;
            try
            {
                // Reading e.Result throws when the download failed, so a failed download and a
                // parse error reach the same catch and show the same alert.
                doc = XDocument.Load(new StringReader(e.Result));
            }
            catch (Exception exception)
            {
                HtmlPage.Window.Alert("TOC.xml is either invalid or missing.");
                // Substitutes an empty root so LoadTOC still runs and sets its flag.
                doc = XDocument.Load(new StringReader("<sections />"));
            }


            LoadTOC(doc);
            // Every callback ends with this check; only the one that sets the fourth flag sees
            // true, so the event fires once per load.
            if (IsPresentationReady)
            {
                OnPresentationReady();
            }
        }

        private void CaptionsResponseCallback(object sender, DownloadStringCompletedEventArgs e)
        {
            
            XDocument doc;
            //captions.xml is optional
            try
            {
                doc = XDocument.Load(new StringReader(e.Result));
            }
            catch(Exception exception)
            {
                // Substitutes an empty root so LoadCaptions still runs and sets its flag.
                doc = XDocument.Load(new StringReader("<captions />"));
            }
            LoadCaptions(doc);
            if (IsPresentationReady)
            {
                OnPresentationReady();
            }
        }

        private void ResourcesResponseCallback(object sender, DownloadStringCompletedEventArgs e)
        {
            
            XDocument doc;
            //resources.xml is optional, so ignore if it's missing
            try
            {
             doc = XDocument.Load(new StringReader(e.Result));
            }
            catch(Exception exception)
            {
                // Substitutes an empty root so LoadResources still runs and sets its flag.
                doc = XDocument.Load(new StringReader("<resources />"));
            }
            LoadResources(doc);
            if (IsPresentationReady)
            {
                OnPresentationReady();
            }
        }

        private void ConfigurationsResponseCallback(object sender, DownloadStringCompletedEventArgs e)
        {
            XDocument doc = null;
            try
            {
                doc = XDocument.Load(new StringReader(e.Result));
            }
            catch (Exception exception)
            {
                HtmlPage.Window.Alert("Config.xml is either invalid or missing.");
                // Substitutes an empty root so LoadConfig still runs, keeps the defaults and sets
                // its flag.
                doc = XDocument.Load(new StringReader("<PresentationConfigurations />"));
            }

            LoadConfig(doc);
            if (IsPresentationReady)
            {
                OnPresentationReady();
            }
        }

        private XDocument GetXDocumentFromResponse(IAsyncResult asyncResult)
        {
            // Works with the HttpWebRequest Begin/EndGetResponse pattern: AsyncState must hold the
            // request, and EndGetResponse returns the response or throws the request's error.
            HttpWebRequest request = (HttpWebRequest)asyncResult.AsyncState;
            HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asyncResult);
            Stream responseStream = response.GetResponseStream();
            XDocument doc;

            // The using block disposes the reader once parsing is done; the response stream is
            // then closed explicitly.
            using (XmlReader reader = XmlReader.Create(new StreamReader(responseStream)))
            {
                doc = XDocument.Load(reader);
            }
            responseStream.Close();
            return doc;
        }

        private Color HexStringToColor(string hexColor)
        {
            // Turns "#RRGGBB" into "FFRRGGBB", a fully opaque colour; e.g. "#336699" becomes
            // "FF336699" and yields A=255, R=51, G=102, B=153. Eight hex digits with no "#" pass
            // through as ARGB.
            string hc = hexColor.Replace("#", "FF");
            if (hc.Length != 8)
            {
                // Not an ARGB (aka 32-bit) hex
                throw new ArgumentException("hexColor is not exactly 6 digits.");
            }
            string hexA = hc.Substring(0, 2);
            string hexR = hc.Substring(2, 2);
            string hexG = hc.Substring(4, 2);
            string hexB = hc.Substring(6, 2);
            try
            {
                // Each pair is parsed as a hex byte; a non-hex pair throws and is rethrown as
                // ArgumentException.
                return Color.FromArgb(byte.Parse(hexA, System.Globalization.NumberStyles.AllowHexSpecifier),
                byte.Parse(hexR, System.Globalization.NumberStyles.AllowHexSpecifier),
                byte.Parse(hexG, System.Globalization.NumberStyles.AllowHexSpecifier),
                byte.Parse(hexB, System.Globalization.NumberStyles.AllowHexSpecifier));
            }
            catch
            {
                throw new ArgumentException("Conversion failed.");
            }
        }

    }
}
