/*
 * Opens a PDF once in the constructor, records its page count, whitespace-split word count and file
 * length, then closes the reader. A missing or unreadable file leaves every figure at zero and
 * isPdfInUse false.
 */
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using System;
using System.Text;

namespace file_uploader7.models
{
    class Pdf : IDisposable
    {
        public string pdfPath { get; set; }
        public int pageSum { get; }
        public int pdfFileSize { get; }
        public int pdfWords { get; }
        public bool isPdfInUse { get; }
        public PdfReader pr { get; set; }
        

        ~Pdf()
        {
            Dispose(false);
        }

        public Pdf()
        {

        }

        public Pdf(string path)
        {
            isPdfInUse = false;  
            if(!System.IO.File.Exists(path))
            {
                return;
            }
            try
            {   
                pr = new PdfReader(path);
                // True only when the reader opened; the figures below are filled in only on this
                // path.
                isPdfInUse = true;
            }
            catch (Exception)
            {
                if (pr != null) { pr.Close(); pr.Dispose(); }
                return;
            }
            pdfPath = path;
            // pageSum must be set before the word count, because GetAllContent loops up to it.
            // FileLength is read before the reader is closed.
            pageSum = GetPages();
            pdfWords = GetPdfWordsLength();
            pdfFileSize = (int)pr.FileLength;
            pr.Dispose();
            pr.Close();
        }

        

        public string GetStr(string path)
        {
            // Reads the whole file as text in the system's default ANSI code page, without using
            // pr.
            using (System.IO.StreamReader sr = new System.IO.StreamReader(path, Encoding.Default))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// 获取pdf页数
        /// </summary>
        /// <returns></returns>
        internal int GetPages()
        {
            return pr.NumberOfPages;
        }

        /// <summary>
        /// 获取pdf单词量
        /// </summary>
        /// <returns></returns>
        internal int GetPdfWordsLength()
        {
            string allcontent = GetAllContent();
            // Splits on any white space, so "a b", a newline, then "c d" counts as 4. Empty text
            // gives -1.
            return string.IsNullOrEmpty(allcontent) ? -1 : allcontent.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        internal string GetAllContent()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 1; i <= pageSum; i++)
            {
                // A page whose text cannot be extracted is skipped and adds nothing to the word
                // count.
                try
                {
                    builder.AppendLine(PdfTextExtractor.GetTextFromPage(pr, i));
                }
                catch { }
            }
            return builder.ToString();
        }

       
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            // Both Dispose and the finalizer end in a forced collection; this method releases no
            // reader itself.
            GC.Collect();
        }


    }
}
