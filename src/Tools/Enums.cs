namespace anyPDF.Tools
{
    /// <summary>
    /// Languages the interface offers; Language.Change maps each one to its culture.
    /// </summary>
    public enum AvailableLanguages
    {
        English,
        Deutsch,
        Español
    }

    /// <summary>
    /// Kinds of editor steps kept on the undo and redo stacks.
    /// </summary>
    public enum EditorStepType
    {
        Add,
        RotateLeft,
        RotateRight,
        Remove,
        Reorder
    }

    public enum EditorImageFormats
    {
        Jpeg,
        Png
    }

    /// <summary>
    /// The print dialog's range choices: every page, or the pages from FromPage to ToPage.
    /// </summary>
    public enum PrintDocumentPageRange
    {
        All,
        Range
    }

    public enum FeedbackTypes
    {
        DefaultProgram,
        PdfSaved,
        PdfImagesSaved,
        PdfProtected,
        PdfUnprotected,
        PdfCreated,
        PdfCouldNotBeOpened
    }

    public enum SavingOptions
    {
        SaveOnSame,
        SaveOnNew,
        DoNotSave
    }

    public enum TripleInput
    {
        Yes,
        No,
        Cancel
    }

    /// <summary>
    /// The start page's actions, shown while no document is open.
    /// </summary>
    public enum PlaceholderActions
    {
        OpenDocuments,
        CreateFromImages,
        CreateDocumentCopy,
        ProtectDocument,
        UnprotectDocument,
        EditDocument,
        CompressDocument,
        ExtractImages
    }
}
