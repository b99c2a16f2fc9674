/*
 * Stand-in for iTextSharp 5, which no registry here serves: only the members that Pdf.cs calls
 * and the exceptions namespace that HForm names. The work is handed on to PdfPig.
 */
using System;
using System.IO;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace iTextSharp.text.pdf
{
    public class PdfReader : IDisposable
    {
        internal PdfDocument document;

        public PdfReader(string filename)
        {
            try
            {
                document = PdfDocument.Open(filename);
            }
            catch (Exception ex)
            {
                throw new exceptions.InvalidPdfException(ex.Message);
            }
            FileLength = new FileInfo(filename).Length;
        }

        public int NumberOfPages
        {
            get { return document.NumberOfPages; }
        }

        public long FileLength { get; private set; }

        public void Close()
        {
            document.Dispose();
        }

        public void Dispose()
        {
            document.Dispose();
        }
    }
}

namespace iTextSharp.text.pdf.parser
{
    public static class PdfTextExtractor
    {
        /// <summary>
        /// The page's text in reading order, its lines separated by line breaks.
        /// </summary>
        public static string GetTextFromPage(PdfReader reader, int pageNumber)
        {
            return ContentOrderTextExtractor.GetText(reader.document.GetPage(pageNumber));
        }
    }
}

namespace iTextSharp.text.exceptions
{
    public class InvalidPdfException : IOException
    {
        public InvalidPdfException(string message) : base(message)
        {
        }
    }
}
