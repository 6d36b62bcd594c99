/*
 * Declares three event handler signatures: one with no arguments, one that passes only the sender,
 * and one that passes a path before and after it changed.
 */
namespace Common {

    public delegate void SenderlessEventHandler();

    public delegate void SenderEventHandler(object sender);

    public delegate void PathChangedEventHandler(string oldPath, string newPath);

}
