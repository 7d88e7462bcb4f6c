/*
 * Declares the Skin enumeration with two members, Green and Blue.
 */
namespace Pritarix.AtomDownloader.WPF {

    /// <summary>
    /// Green is declared first, so it has value 0 and is default(Skin).
    /// </summary>
    public enum Skin { Green, Blue }

}
