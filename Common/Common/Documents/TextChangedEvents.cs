namespace Common.Documents {

    /// <summary>
    /// What kind of change a TextDocument went through; listeners tell the kinds apart by type.
    /// </summary>
    public interface ITextChangedEvent {
    }

    public delegate void TextChangedListener(TextDocument document, ITextChangedEvent e);

    public class TextInsertedEvent : ITextChangedEvent {
    }

    public class TextDeletedEvent : ITextChangedEvent {
    }

    /// <summary>
    /// Text replaced by other text.
    /// </summary>
    public class TextUpdatedEvent : ITextChangedEvent {
    }

    /// <summary>
    /// Lines moved in or out by their leading spaces.
    /// </summary>
    public class TextIndentedEvent : ITextChangedEvent {
    }

}
