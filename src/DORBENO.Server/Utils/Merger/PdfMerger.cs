/*
 * Concatenates several PDF byte arrays into one PDF, keeping input order and every page of each
 * input.
 */
namespace DORBENO.Server.Utils.Merger;

using System;
using System.Collections.Generic;
using System.IO;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;

public class PdfMerger : IFileMerger
{
    public bool CanMerge(string filesExtension)
    {
        return String.Equals(filesExtension, "pdf", StringComparison.OrdinalIgnoreCase);
    }

    public byte[] Merge(params byte[][] pdfFiles)
    {
        if (pdfFiles == null)
        {
            throw new ArgumentNullException(nameof(pdfFiles), "PDF files array cannot be null");
        }

        if (pdfFiles.Length == 0)
        {
            throw new ArgumentException("PDF files array cannot be empty", nameof(pdfFiles));
        }

        // The output document is disposed at method exit, after the finally block below has
        // already closed the source documents.
        using var outputDocument = new PdfDocument();
        var memoryStreams = new List<MemoryStream>();
        var loadedDocuments = new List<PdfLoadedDocument>();
        try
        {
            foreach (var pdfData in pdfFiles)
            {
                // Null or empty entries are skipped rather than rejected; only an input set with
                // no usable entry fails, at the page-count check below.
                if (pdfData is not {Length: > 0}) continue;
                var memoryStream = new MemoryStream(pdfData);
                var loadedDoc = new PdfLoadedDocument(memoryStream);
                memoryStreams.Add(memoryStream);
                loadedDocuments.Add(loadedDoc);
                // Pages 0 through Count - 1 cover the whole document, so a three-page input adds
                // three pages.
                outputDocument.ImportPageRange(loadedDoc, 0, loadedDoc.Pages.Count - 1);
            }

            if (outputDocument.Pages.Count == 0)
            {
                throw new InvalidOperationException("No valid PDF files found to merge");
            }

            using var outputStream = new MemoryStream();
            outputDocument.Save(outputStream);
            return outputStream.ToArray();
        }
        finally
        {
            // The loaded sources and their streams are disposed only here, after Save has written
            // the output or an error was thrown.
            foreach (var doc in loadedDocuments)
            {
                doc?.Dispose();
            }

            foreach (var stream in memoryStreams)
            {
                stream?.Dispose();
            }
        }
    }
}
