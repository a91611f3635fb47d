/*
 * Models a presentation slide as settable properties linking it to its section, presentation and
 * configurations, with its type, start time, video name and asset URI. Asset, the only computed
 * member, builds a new bitmap on every read.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PresentationLibrary {
    public abstract class Slide {
        private Section section;
        public Section Section {
            get { return section; }
            set { section = value; }
        }

        private Presentation presentation;
        public Presentation Presentation {
            get { return presentation; }
            set { presentation = value; }
        }

        private Configurations configurations;
        public Configurations Configurations {
            get { return configurations; }
            set { configurations = value; }
        }

        private SlideTypes type;
        public SlideTypes Type {
            get { return type; }
            set { type = value; }
        }

        private TimeSpan startTime;
        public TimeSpan StartTime {
            get { return startTime; }
            set { startTime = value; }
        }

        private Uri assetUri;
        public Uri AssetUri {
            get { return this.assetUri; }
            set { this.assetUri = value; }
        }

        private string videoName;
        public string VideoName {
            get { return videoName; }
            set { videoName = value; }
        }
        public ImageSource Asset {
            get {
                // Demo-typed slides read the icon from Configurations, so it must be set before
                // reading Asset; other slides never touch it. The choice follows Type, not the
                // subclass, so a DemoSlide needs Type set to Demo.
                var uri = Type == SlideTypes.Demo ? Configurations.DemoIconUri : AssetUri;
                return new BitmapImage(uri);
                
            }
        }

    }

    public class DemoSlide : Slide {
    }

    public class ImageSlide : Slide {
    }
}
