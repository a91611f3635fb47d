/*
 * Holds the loaded presentation and the viewer's position in it, and raises property-change
 * notifications so bound views update. DataLoader fills AllSlides, AllSections, TOC, AllCaptions
 * and Resources. After that, setting CurrentSlide moves a strip of up to six consecutive slides so
 * the current slide stays visible; FirstSlideThumb marks the start of the strip and CurrentSlides
 * builds it on each read. MoveToNextThumb and MoveToPrevThumb scroll the strip by one without
 * changing the current slide. CurrentSection and CurrentCaption only store and announce what
 * callers set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PresentationLibrary
{
    public class Presentation : INotifyPropertyChanged
    {
        Configurations configurations;
        Slide currentSlide;
        List<Slide> currentSlides;
        Slide firstSlideThumb;
        List<Slide> allSlides;
        Section currentSection;
        List<Section> allSections;
        List<Section> toc;
        Caption currentCaption;
        List<Caption> allCaptions;
        List<Resource> resources;
        Uri mainMediaUri;
        Uri logoUri;
        /// <summary>
        /// Width of the thumbnail strip; CurrentSlide, CurrentSlides and both Move methods take
        /// their bounds from it.
        /// </summary>
        int slidesToDisplay = 6;

        public Configurations Configurations
        {
            get { return configurations; }
            set { configurations = value; }
        }

        public Slide CurrentSlide
        {
            get { return currentSlide; }
            set
            {
                if (currentSlide != value)
                {
                    currentSlide = value;

                    //Adjust First Slide Thumb position
                    int index = AllSlides.IndexOf(currentSlide);
                    // slidesLeft counts the current slide and everything after it. Example with 10
                    // slides: the current slide at index 7 gives slidesLeft 3 and offset 3, so the
                    // strip starts at index 4 and shows 4..9 with the current slide included. The
                    // current slide at index 2 gives slidesLeft 8, so the strip starts at the
                    // current slide. With fewer than six slides the strip always starts at index
                    // 0.
                    int slidesLeft = AllSlides.Count - index;
                    if (slidesLeft < slidesToDisplay)
                    {
                        if (AllSlides.Count >= slidesToDisplay)
                        {
                            int offset = slidesToDisplay - slidesLeft;
                            FirstSlideThumb = AllSlides[index - offset];
                        }
                        else
                        {
                            FirstSlideThumb = AllSlides[0];
                        }
                    }
                    else
                    {
                        FirstSlideThumb = value;
                    }

                    // The FirstSlideThumb setter has already announced CurrentSlides;
                    // FirstSlideThumb itself is announced here because its own setter does not
                    // announce it.
                    NotifyPropertyChanged("CurrentSlide");
                    NotifyPropertyChanged("FirstSlideThumb");
                }
            }
        }

        public List<Slide> CurrentSlides
        {
            get
            {
                List<Slide> list = new List<Slide>(slidesToDisplay);
                // Starts at the index of FirstSlideThumb, or at 0 while none is set, and takes
                // min(6, AllSlides.Count) slides.
                // The CurrentSlide setter and MoveToNextThumb keep that start at or below Count -
                // 6, or at 0 when there are fewer slides, so j stays inside the list. A new list
                // is built on every read.
                for (int i = 1, j = Math.Max(AllSlides.IndexOf(FirstSlideThumb), 0); i <= slidesToDisplay && i <= AllSlides.Count; i++, j++)
                {
                    Slide slide = AllSlides[j];
                    list.Add(slide);
                }
                return list;
            }
        }

        public Slide FirstSlideThumb
        {
            get { return firstSlideThumb; }
            set
            {
                // Announces CurrentSlides rather than FirstSlideThumb so the strip re-reads its
                // contents; there is no equality check, so every assignment notifies.
                firstSlideThumb = value;
                NotifyPropertyChanged("CurrentSlides");
            }
        }

        public List<Slide> AllSlides
        {
            get
            {
                // Created on first read and never replaced; DataLoader appends slides in document
                // order, and that order defines the thumbnail strip.
                if (allSlides == null)
                {
                    allSlides = new List<Slide>();
                }
                return allSlides;
            }
        }

        public Section CurrentSection
        {
            get { return currentSection; }
            set
            {
                if (currentSection != value)
                {
                    currentSection = value;
                    NotifyPropertyChanged("CurrentSection");
                }
            }
        }

        public List<Section> AllSections
        {
            get
            {
                if (allSections == null)
                {
                    allSections = new List<Section>();
                }
                return allSections;
            }
        }

        /// <summary>
        /// Holds only the top-level chapters, in document order; nested chapters are reached
        /// through SubSections, while AllSections holds every level in one flat list.
        /// </summary>
        public List<Section> TOC
        {
            get
            {
                if (toc == null)
                {
                    toc = new List<Section>();
                }
                return toc;
            }
            set { toc = value; }
        }

        public Caption CurrentCaption
        {
            get { return currentCaption; }
            set
            {
                if (currentCaption != value)
                {
                    currentCaption = value;
                    NotifyPropertyChanged("CurrentCaption");
                }
            }
        }

        public List<Caption> AllCaptions
        {
            get
            {
                if (allCaptions == null)
                {
                    allCaptions = new List<Caption>();
                }
                return allCaptions;
            }
            set { allCaptions = value; }
        }

        public List<Resource> Resources
        {
            get
            {
                if (resources == null)
                {
                    resources = new List<Resource>();
                }
                return resources;
            }
            set { resources = value; }
        }

        public Uri MainMediaUri
        {
            get { return mainMediaUri; }
            set { mainMediaUri = value; }
        }

        public Uri LogoUri
        {
            get { return logoUri; }
            set { logoUri = value; }
        }

        public ImageSource Logo
        {
            // Builds a new BitmapImage from LogoUri on every read.
            get { return new BitmapImage(LogoUri); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void MoveToNextThumb()
        {
            int index = Math.Max(AllSlides.IndexOf(FirstSlideThumb), 0);
            // Example with 10 slides: the start can rise to index 4, showing 4..9. With six or
            // fewer slides, Count - 6 is 0 or less and the strip never moves.
            if (index < AllSlides.Count - slidesToDisplay)
                FirstSlideThumb = AllSlides[index + 1];
        }

        public void MoveToPrevThumb()
        {
            int index = AllSlides.IndexOf(FirstSlideThumb);
            // Stops at index 0; it moves only the strip and leaves CurrentSlide unchanged.
            if (index > 0)
                FirstSlideThumb = AllSlides[index - 1];
        }
    }
}
