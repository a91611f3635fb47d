/*
 * Holds the player settings read from the config file. The loader, every slide and the ready event
 * all share one instance, so values LoadConfig fills in are seen by every holder of the reference.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PresentationLibrary
{
    public class Configurations
    {
        bool trainingMode;
        bool showPresentationTimer;
        bool enableFastForward;
        Color skinColor;
        string presentationTitle;
        Uri mainMediaUri;
        Uri logoUri;
        Uri demoIconUri;
        Uri backgroundImgUri;

        #region Properties
        /// <summary>
        /// Like the other two switches, defaults to false; the loader only ever sets it to true.
        /// </summary>
        public bool TrainingMode
        {
            get { return trainingMode; }
            set { trainingMode = value; }
        }

        public bool ShowPresentationTimer
        {
            get { return showPresentationTimer; }
            set { showPresentationTimer = value; }
        }

        public bool EnableFastForward
        {
            get { return enableFastForward; }
            set { enableFastForward = value; }
        }

        public Color SkinColor
        {
            get { return skinColor; }
            set { skinColor = value; }
        }

        public string PresentationTitle
        {
            get { return presentationTitle; }
            set { presentationTitle = value; }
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

        public Uri DemoIconUri
        {
            get { return demoIconUri; }
            set { demoIconUri = value; }
        }

        public Uri BackgroundImgUri
        {
            get { return backgroundImgUri; }
            set { backgroundImgUri = value; }
        }

        public ImageSource BackgroundImg
        {
            // Builds a new BitmapImage from BackgroundImgUri on every read; this is the same URI
            // that slides with a bad source fall back to.
            get { return new BitmapImage(BackgroundImgUri); }
        }
        #endregion
    }
}
