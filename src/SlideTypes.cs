/*
 * Slide kinds; Demo makes a slide's Asset show the configured demo icon.
 */
namespace PresentationLibrary {
    public enum SlideTypes {
        Slide,
        Demo
    }
}
