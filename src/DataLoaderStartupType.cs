/*
 * Lists the two startup sources a data loader can use: HTTP or file.
 */
namespace PresentationLibrary {
    public enum DataLoaderStartupType {
        Http,
        File
    }
}
