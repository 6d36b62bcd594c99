/*
 * Declares delegates for source events identified by path, one also carrying a text-change event.
 */
namespace ProgrammingStudio.Sources
{
    using Common.Documents;

    internal delegate void SourceChangedEventHandler(string path, ITextChangedEvent e);

    internal delegate void SourceEventHandler(string path);
}
