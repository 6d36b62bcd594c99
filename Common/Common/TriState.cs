namespace Common {

    /// <summary>
    /// A boolean that may also be unknown. Yes/No/Undefined/Default are the same values under other names.
    /// </summary>
    public enum TriState {
        False,
        True,
        Unknown,
        No = False,
        Yes = True,
        Undefined = Unknown,
        Default = Unknown
    }

}
