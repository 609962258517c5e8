namespace XCrossCropImage.SourceCode
{
    /// <summary>
    /// The answer of the OCR server's do_ocr call: the recognised text.
    /// </summary>
    public class NewOcrResponse
    {
        public string response { get; set; }
    }
}
