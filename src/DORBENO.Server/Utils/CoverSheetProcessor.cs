namespace DORBENO.Server.Utils;

using Enums;
using Models.DocumentConversion;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;

/// <summary>
/// Processes cover sheet templates by replacing placeholders with actual work item data
/// </summary>
internal static class CoverSheetProcessor
{
    /// <summary>
    /// Processes a cover sheet template by replacing placeholders with work item data
    /// </summary>
    /// <param name="templateFilePath">Path to the template document file</param>
    /// <param name="templateData">Work item data for replacement</param>
    /// <returns>Processed document as byte array</returns>
    internal static async Task<byte[]> ProcessTemplateAsync(string templateFilePath, CoverSheetTemplateData templateData)
    {
        if (string.IsNullOrWhiteSpace(templateFilePath))
        {
            throw new ArgumentException("Template file path cannot be null or empty.", nameof(templateFilePath));
        }

        if (!File.Exists(templateFilePath))
        {
            throw new FileNotFoundException($"Template file not found: {templateFilePath}");
        }

        // Read template file
        var templateBytes = File.ReadAllBytes(templateFilePath);

        return await ProcessTemplateAsync(templateBytes, templateData);
    }

    /// <summary>
    /// Processes a cover sheet template from byte array by replacing placeholders with work item data
    /// </summary>
    /// <param name="templateBytes">Template document as byte array</param>
    /// <param name="templateData">Work item data for replacement</param>
    /// <returns>Processed document as byte array</returns>
    private static async Task<byte[]> ProcessTemplateAsync(byte[] templateBytes, CoverSheetTemplateData templateData)
    {
        if (templateBytes is not { Length: > 0 })
        {
            throw new ArgumentException("Template bytes cannot be null or empty.", nameof(templateBytes));
        }

        if (templateData == null)
        {
            throw new ArgumentNullException(nameof(templateData));
        }

        try
        {
            using var templateStream = new MemoryStream(templateBytes);
            // The format is detected from the content, so both .doc and .docx templates load. The
            // output is always Docx.
            using var document = new WordDocument(templateStream, Syncfusion.DocIO.FormatType.Automatic);

            // Text placeholders are replaced before the folder rows are added, so text inside
            // folder field names or values is never searched for placeholders.
            ReplaceTextPlaceholders(document, templateData);

            // Process folder fields if present
            if (templateData.FolderFields?.Count > 0)
            {
                // Runs only when there is at least one folder field. Otherwise the folder
                // placeholder paragraph stays in the output as written.
                InsertFolderFieldRows(document, templateData.FolderFields, templateData.BarcodeFont);
            }

            // Save processed document
            using var outputStream = new MemoryStream();
            document.Save(outputStream, Syncfusion.DocIO.FormatType.Docx);
            // There is no asynchronous work here; the result is wrapped in a completed task.
            return await Task.FromResult(outputStream.ToArray());
        }
        catch (Exception ex)
        {
            // Every failure, including an unreadable template, comes out as
            // InvalidOperationException with the cause as its inner exception.
            throw new InvalidOperationException($"Error processing document template: {ex.Message}", ex);
        }
    }

    /// <summary>
    /// Replaces text placeholders in the document
    /// </summary>
    /// <param name="document">The Word document to process</param>
    /// <param name="templateData">Data to replace placeholders with</param>
    private static void ReplaceTextPlaceholders(WordDocument document, CoverSheetTemplateData templateData)
    {
        // Replace WorkItemId placeholder with optional barcode
        ReplaceTextWithOptionalBarcode(document, "{WorkItemId}", $"{templateData.WorkItemId}", templateData.BarcodeFont);

        // Replace WorkItemName placeholder with optional barcode
        var nameText = templateData.WorkItemName ?? string.Empty;
        // A null name replaces the placeholder with empty text; with a barcode font set, it also
        // adds an empty barcode paragraph.
        ReplaceTextWithOptionalBarcode(document, "{WorkItemName}", nameText, templateData.BarcodeFont);
    }

    /// <summary>
    /// Replaces text with optional barcode formatting by adding a new paragraph below
    /// </summary>
    /// <param name="document">The Word document</param>
    /// <param name="placeholder">Text placeholder to find</param>
    /// <param name="replacementText">Text to replace placeholder with</param>
    /// <param name="barcodeFont">Optional barcode font to apply</param>
    private static void ReplaceTextWithOptionalBarcode(WordDocument document, string placeholder, 
        string replacementText, ATBarcodeFont? barcodeFont)
    {
        // Find all occurrences of placeholder
        TextSelection textSelection = document.Find(placeholder, true, true);
        // Every occurrence is handled (case-sensitive, whole word). With a barcode font, each
        // occurrence gets its own barcode paragraph directly below the paragraph that holds it.
        while (textSelection != null)
        {
            var originalParagraph = textSelection.GetAsOneRange().OwnerParagraph;
            var textBody = originalParagraph.OwnerTextBody;
            // The index is taken in the owner body, which is the table cell when the placeholder
            // sits in a table.
            int paragraphIndex = textBody.Paragraphs.IndexOf(originalParagraph);
            
            // Replace text in original paragraph
            textSelection.GetAsOneRange().Text = replacementText;
            
            // If barcode font is selected, add a new paragraph with barcode formatting
            if (barcodeFont.HasValue)
            {
                // Built from the paragraph after replacement, copying its style and the character
                // format of its first run.
                var barcodeParagraph = CreateBarcodeParagraph(document, originalParagraph, 
                    replacementText, barcodeFont.Value);
                
                // Insert the barcode paragraph after the original
                textBody.Paragraphs.Insert(paragraphIndex + 1, barcodeParagraph);
            }
            
            // Find next occurrence
            textSelection = document.FindNext(originalParagraph, placeholder, true, true);
        }
    }

    /// <summary>
    /// Inserts folder field rows into the document where {FolderFieldName}: {FolderFieldValue} placeholder is found
    /// </summary>
    /// <param name="document">The Word document to process</param>
    /// <param name="folderFields">List of folder fields to insert</param>
    /// <param name="barcodeFont">Optional barcode font to apply</param>
    private static void InsertFolderFieldRows(WordDocument document, List<Models.FolderField> 
        folderFields, ATBarcodeFont? barcodeFont)
    {
        // Matched exactly, case included. Only the first occurrence is replaced by rows.
        const string placeholder = @"{FolderFieldName}: {FolderFieldValue}";
        
        // Find the placeholder
        TextSelection textSelection = document.Find(placeholder, true, true);
        // Without the placeholder, the rows go to the end of the last section in default
        // formatting.
        if (textSelection != null)
        {
            var placeholderParagraph = textSelection.GetAsOneRange().OwnerParagraph;
            var textBody = placeholderParagraph.OwnerTextBody;
            int paragraphIndex = textBody.Paragraphs.IndexOf(placeholderParagraph);
            
            // Get the style of the placeholder paragraph
            var originalStyle = placeholderParagraph.StyleName;
            // The character format comes from the first run only, and only when that run is a text
            // range; otherwise the new rows keep the default character format.
            var originalFont = placeholderParagraph.ChildEntities.Count > 0
                ? (placeholderParagraph.ChildEntities[0] as Syncfusion.DocIO.DLS.WTextRange)?.CharacterFormat
                : null;
            
            // Insert folder fields in order at the placeholder position
            int insertIndex = paragraphIndex;
            // Rows go in above the placeholder, in list order. Example: with the placeholder at
            // index 3, two fields and a barcode font, the rows take indexes 3 to 6 and the
            // placeholder is pushed to 7.
            for (int i = 0; i < folderFields.Count; i++)
            {
                var field = folderFields[i];
                var fieldText = $"{field.Name}: {field.Value}";
                
                // Create new paragraph for folder field
                var fieldParagraph = CreateParagraph(document, fieldText, originalStyle, 
                    placeholderParagraph.ParagraphFormat, originalFont);
                
                // Insert the field paragraph
                textBody.Paragraphs.Insert(insertIndex, fieldParagraph);
                insertIndex++;
                
                // If barcode font is selected, add barcode paragraph after field
                if (barcodeFont.HasValue)
                {
                    var barcodeParagraph = CreateBarcodeParagraph(document, placeholderParagraph, 
                        fieldText, barcodeFont.Value);
                    
                    textBody.Paragraphs.Insert(insertIndex, barcodeParagraph);
                    insertIndex++;
                }
            }
            
            // Remove the original placeholder paragraph
            var indexToRemove = textBody.Paragraphs.IndexOf(placeholderParagraph);
            // Looked up again because the inserts have moved it. The whole paragraph is removed,
            // so any other text sharing it with the placeholder goes too.
            if (indexToRemove >= 0)
            {
                textBody.Paragraphs.RemoveAt(indexToRemove);
            }
        }
        else
        {
            // If no placeholder found, append folder fields at the end of document
            AppendFolderFieldsToDocument(document, folderFields, barcodeFont);
        }
    }

    /// <summary>
    /// Creates a new paragraph with text and the given formatting
    /// </summary>
    private static WParagraph CreateParagraph(WordDocument document, string text, 
        string styleName, WParagraphFormat paragraphFormat, WCharacterFormat characterFormat)
    {
        // The style is applied first and the explicit formats are copied on top, so the copied
        // values win over the style's.
        var paragraph = new WParagraph(document);
        
        // Apply style if available
        if (!string.IsNullOrEmpty(styleName))
        {
            paragraph.ApplyStyle(styleName);
        }
        
        // Copy paragraph formatting
        CopyParagraphFormat(paragraphFormat, paragraph.ParagraphFormat);
        
        // Add text
        var textRange = new WTextRange(document)
        {
            Text = text
        };
        
        // Apply character formatting if available
        if (characterFormat != null)
        {
            CopyCharacterFormat(characterFormat, textRange.CharacterFormat);
        }
        
        paragraph.ChildEntities.Add(textRange);
        return paragraph;
    }

    /// <summary>
    /// Creates a new paragraph with barcode formatting
    /// </summary>
    private static WParagraph CreateBarcodeParagraph(WordDocument document, WParagraph originalParagraph, 
        string text, ATBarcodeFont barcodeFont)
    {
        // Same order as CreateParagraph: style first, then the copied paragraph and character
        // formats, and finally the barcode font name over them.
        var paragraph = new WParagraph(document);
        
        // Copy style from original paragraph
        if (!string.IsNullOrEmpty(originalParagraph.StyleName))
        {
            paragraph.ApplyStyle(originalParagraph.StyleName);
        }
        
        // Copy paragraph formatting
        CopyParagraphFormat(originalParagraph.ParagraphFormat, paragraph.ParagraphFormat);
        
        // Add text with barcode font
        var textRange = new WTextRange(document)
        {
            Text = text
        };
        
        // Copy character formatting from original
        if (originalParagraph.ChildEntities.Count > 0)
        {
            var originalRange = originalParagraph.ChildEntities[0] as WTextRange;
            if (originalRange != null)
            {
                CopyCharacterFormat(originalRange.CharacterFormat, textRange.CharacterFormat);
            }
        }
        
        // Apply barcode font
        textRange.CharacterFormat.FontName = GetBarcodeDescription(barcodeFont);
        
        paragraph.ChildEntities.Add(textRange);
        return paragraph;
    }

    /// <summary>
    /// Gets the description attribute value for a barcode font enum.
    /// </summary>
    /// <param name="barcodeFont">The barcode font enum.</param>
    /// <returns>The description attribute value or the enum's string representation if not found.</returns>
    private static string GetBarcodeDescription(ATBarcodeFont barcodeFont)
    {
        // The Description text is what Word receives as the font name. A value that is not a named
        // member finds no field, so its number text is used instead.
        var fieldInfo = barcodeFont.GetType().GetField(barcodeFont.ToString());
        var descriptionAttr = fieldInfo?.GetCustomAttribute<DescriptionAttribute>();
        return descriptionAttr?.Description ?? barcodeFont.ToString();
    }

    /// <summary>
    /// Copies paragraph format from source to target
    /// </summary>
    /// <param name="source">Source paragraph format</param>
    /// <param name="target">Target paragraph format</param>
    private static void CopyParagraphFormat(WParagraphFormat source, WParagraphFormat target)
    {
        // Only these eight properties carry over; every other paragraph setting keeps the new
        // paragraph's default.
        target.AfterSpacing = source.AfterSpacing;
        target.BeforeSpacing = source.BeforeSpacing;
        target.FirstLineIndent = source.FirstLineIndent;
        target.LeftIndent = source.LeftIndent;
        target.LineSpacing = source.LineSpacing;
        target.LineSpacingRule = source.LineSpacingRule;
        target.RightIndent = source.RightIndent;
        target.HorizontalAlignment = source.HorizontalAlignment;
    }

    /// <summary>
    /// Copies character format from source to target
    /// </summary>
    /// <param name="source">Source character format</param>
    /// <param name="target">Target character format</param>
    private static void CopyCharacterFormat(WCharacterFormat source, WCharacterFormat target)
    {
        // Only these five properties carry over; underline, highlight and the rest keep their
        // defaults.
        target.Bold = source.Bold;
        target.Italic = source.Italic;
        target.FontName = source.FontName;
        target.FontSize = source.FontSize;
        target.TextColor = source.TextColor;
    }

    /// <summary>
    /// Appends folder fields to the end of the document
    /// </summary>
    /// <param name="document">The Word document</param>
    /// <param name="folderFields">Folder fields to append</param>
    /// <param name="barcodeFont">Optional barcode font</param>
    private static void AppendFolderFieldsToDocument(WordDocument document, 
        List<Models.FolderField> folderFields, ATBarcodeFont? barcodeFont)
    {
        // These rows are plain: no style and no copied formatting. The barcode paragraph sets only
        // the font name.
        var lastSection = document.Sections[document.Sections.Count - 1];
        
        foreach (var field in folderFields)
        {
            var fieldText = $"{field.Name}: {field.Value}";
            
            // Create field paragraph
            var fieldParagraph = new WParagraph(document);
            var fieldTextRange = new WTextRange(document)
            {
                Text = fieldText
            };
            fieldParagraph.ChildEntities.Add(fieldTextRange);
            lastSection.Paragraphs.Add(fieldParagraph);
            
            // Add barcode if font is selected
            if (barcodeFont.HasValue)
            {
                var barcodeParagraph = new WParagraph(document);
                var barcodeRange = new WTextRange(document)
                {
                    Text = fieldText
                };
                barcodeRange.CharacterFormat.FontName = GetBarcodeDescription(barcodeFont.Value);
                barcodeParagraph.ChildEntities.Add(barcodeRange);
                lastSection.Paragraphs.Add(barcodeParagraph);
            }
        }
    }
}
