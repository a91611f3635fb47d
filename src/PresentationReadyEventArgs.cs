/*
 * Defines the payload that hands the loaded Presentation and Configurations to PresentationReady
 * handlers, along with the plain model types DataLoader builds from the XML: timed captions,
 * chapters and resource links. Section is the only one with behaviour. Each chapter links to its
 * parent and to its owning Presentation. It uses that Presentation's flat AllSections list to find
 * the chapter that follows it.
 */
using System;
using System.Collections.Generic;


namespace PresentationLibrary
{
    public class PresentationReadyEventArgs : EventArgs
    {
        private Presentation presentation;
        private Configurations configurations;

        public Presentation Presentation
        {
            get { return presentation; }
            set { presentation = value; }
        }

        public Configurations Configurations
        {
            get { return configurations; }
            set { configurations = value; }
        }

        public PresentationReadyEventArgs(Presentation p, Configurations c)
        {
            this.presentation = p;
            this.configurations = c;
        }
    }


    /// <summary>
    /// StartTime is zero when the caption had no startTime or an unparsable one.
    /// </summary>
    public class Caption
    {
        TimeSpan startTime;
        String captionText;

        public TimeSpan StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public String CaptionText
        {
            get { return captionText; }
            set { captionText = value; }
        }
    }

    public class Section
    {
        Section parent;
        Presentation presentation;
        String title;
        TimeSpan startTime;
        List<Slide> slides;
        List<Section> subSections;

        public Section Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public Presentation Presentation
        {
            get { return presentation; }
            set { presentation = value; }
        }

        public Section NextSection
        {
            get
            {
                // Looks up this chapter's place in the pre-order AllSections. Example: TOC
                // chapters A (with A1, A2) and B give [A, A1, A2, B], so A leads to A1, A2 leads
                // to B, and B gives null.
                if (Presentation.AllSections.Count == Presentation.AllSections.IndexOf(this) + 1)
                    return null;
                else
                    return Presentation.AllSections[Presentation.AllSections.IndexOf(this) + 1];
            }
        }

        public String Title
        {
            get { return title; }
            set { title = value; }
        }

        public TimeSpan StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public List<Slide> Slides
        {
            get
            {
                if (slides == null)
                    slides = new List<Slide>();
                return slides;
            }
            set { slides = value; }
        }

        public List<Section> SubSections
        {
            get
            {
                if (subSections == null)
                    subSections = new List<Section>();
                return subSections;
            }
            set { subSections = value; }
        }

        /// <summary>
        /// Reports only whether the list was ever created, not whether it has items; reading
        /// SubSections creates an empty list and makes this true. HasSlides works the same way for
        /// Slides.
        /// </summary>
        public Boolean HasSubSections
        {
            get { return subSections != null; }
        }

        public Boolean HasSlides
        {
            get { return slides != null; }
        }

        /// <summary>
        /// Counts ancestors: a top-level chapter gives 0 and a chapter nested inside it gives 1.
        /// </summary>
        public int NestingLevel
        {
            get
            {
                int ctr = 0;
                for (Section s = Parent; s != null; s = s.Parent)
                {
                    ctr++;
                }
                return ctr;
            }
        }
    }

    public class Resource
    {
        String displayTxt;
        Uri resourceUri;

        public String DisplayTxt
        {
            get { return displayTxt; }
            set { displayTxt = value; }
        }


        /// <summary>
        /// Null when the resource's uri attribute was absent or could not be parsed.
        /// </summary>
        public Uri ResourceUri
        {
            get { return resourceUri; }
            set { resourceUri = value; }
        }
    }
}
