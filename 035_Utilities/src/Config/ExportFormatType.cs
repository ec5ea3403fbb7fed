namespace Utilities.Config
{
    /// <summary>
    /// File formats the export settings offer; the name is the file extension (FormatModel shows
    /// it as ".NAME").
    /// </summary>
    public enum ExportFormatType
    {
        HTML,
        CSV,
        EXCEL,
        XLSX,
        DOCX,
        VCF,
        PDF,
        TXT
    }
}
