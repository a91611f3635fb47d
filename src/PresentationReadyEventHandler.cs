/*
 * Callback signature for the presentation-ready notification, taking the sender and its event
 * arguments.
 */
namespace PresentationLibrary {
    public delegate void PresentationReadyEventHandler(object sender, PresentationReadyEventArgs e);
}
