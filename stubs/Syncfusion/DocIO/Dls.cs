// Stand-in for Syncfusion.DocIO.DLS's document model: sections, paragraphs, text ranges and their formats, each a view
// over its WordprocessingML element in the WordDocument's word/document.xml.
using System.Globalization;
using System.Xml.Linq;
using Syncfusion.Drawing;

namespace Syncfusion.DocIO.DLS;

public abstract class Entity
{
    internal XElement Element { get; init; }
}

public class WSection : Entity
{
    internal WSection(WordDocument document)
    {
        Element = document.Body;
        Paragraphs = new WParagraphCollection(document.Body);
    }

    public WParagraphCollection Paragraphs { get; }
}

/// <summary>The text a paragraph stands in: the body, or a table cell or a text box.</summary>
public class WTextBody : Entity
{
    internal WTextBody(XElement element)
    {
        Element = element;
        Paragraphs = new WParagraphCollection(element);
    }

    public WParagraphCollection Paragraphs { get; }
}

/// <summary>The paragraphs of a text body (tables are left out of the count and the indexes).</summary>
public class WParagraphCollection
{
    private readonly XElement _textBody;

    internal WParagraphCollection(XElement textBody) => _textBody = textBody;

    private List<XElement> Items => _textBody.Elements(Docx.W + "p").ToList();

    public int IndexOf(WParagraph paragraph) => Items.IndexOf(paragraph.Element);

    public void Insert(int index, WParagraph paragraph)
    {
        var items = Items;
        if (index < items.Count)
            items[index].AddBeforeSelf(paragraph.Element);
        else if (items.Count > 0)
            items[^1].AddAfterSelf(paragraph.Element);
        else
            Add(paragraph);
    }

    public void RemoveAt(int index) => Items[index].Remove();

    public void Add(WParagraph paragraph)
    {
        var sectionProperties = _textBody.Elements(Docx.W + "sectPr").LastOrDefault();
        if (sectionProperties != null)
            sectionProperties.AddBeforeSelf(paragraph.Element);
        else
            _textBody.Add(paragraph.Element);
    }
}

public class WParagraph : Entity
{
    private readonly WordDocument _document;

    public WParagraph(WordDocument document) : this(document, new XElement(Docx.W + "p"))
    {
    }

    internal WParagraph(WordDocument document, XElement element)
    {
        _document = document;
        Element = element;
    }

    public WTextBody OwnerTextBody => new(Element.Parent);

    /// <summary>The paragraph style's id, or null for the default style.</summary>
    public string StyleName => Element.Element(Docx.W + "pPr")?.Element(Docx.W + "pStyle")?.Attribute(Docx.W + "val")?.Value;

    public WParagraphFormat ParagraphFormat => new(Element);

    /// <summary>The paragraph's runs.</summary>
    public EntityCollection ChildEntities => new(_document, Element);

    public void ApplyStyle(string styleName) => Docx.Set(Element, "pPr", "pStyle", "val", styleName);
}

/// <summary>
/// Only the paragraph's direct w:r runs are counted here, and each one is given back as a
/// WTextRange. In DocIO, ChildEntities also holds pictures, fields and bookmarks as their own
/// entity types.
/// </summary>
public class EntityCollection
{
    private readonly WordDocument _document;
    private readonly XElement _paragraph;

    internal EntityCollection(WordDocument document, XElement paragraph)
    {
        _document = document;
        _paragraph = paragraph;
    }

    public int Count => _paragraph.Elements(Docx.W + "r").Count();

    public Entity this[int index] => new WTextRange(_document, _paragraph.Elements(Docx.W + "r").ElementAt(index));

    public void Add(Entity entity) => _paragraph.Add(entity.Element);
}

public class WTextRange : Entity
{
    private readonly WordDocument _document;

    public WTextRange(WordDocument document) : this(document, new XElement(Docx.W + "r"))
    {
    }

    internal WTextRange(WordDocument document, XElement element)
    {
        _document = document;
        Element = element;
    }

    public string Text
    {
        get => Docx.TextOf(Element);
        set => Docx.WithText(Element, value);
    }

    public WParagraph OwnerParagraph => new(_document, Element.Ancestors(Docx.W + "p").First());

    public WCharacterFormat CharacterFormat => new(Element);
}

public enum LineSpacingRule
{
    AtLeast,
    Exactly,
    Multiple
}

public enum HorizontalAlignment
{
    Left,
    Center,
    Right,
    Justify
}

/// <summary>A paragraph's pPr, in points (12 points of line spacing = single line for the Multiple rule).
/// A value set to the default removes the setting, so that unset stays unset when copied.</summary>
public class WParagraphFormat
{
    private readonly XElement _paragraph;

    internal WParagraphFormat(XElement paragraph) => _paragraph = paragraph;

    public float AfterSpacing
    {
        get => Points("spacing", "after");
        set => SetPoints("spacing", "after", value);
    }

    public float BeforeSpacing
    {
        get => Points("spacing", "before");
        set => SetPoints("spacing", "before", value);
    }

    public float FirstLineIndent
    {
        get => Get("ind", "hanging") != null ? -Points("ind", "hanging") : Points("ind", "firstLine");
        set
        {
            SetPoints("ind", "hanging", Math.Max(0, -value));
            SetPoints("ind", "firstLine", Math.Max(0, value));
        }
    }

    public float LeftIndent
    {
        get => Get("ind", "left") != null ? Points("ind", "left") : Points("ind", "start");
        set => SetPoints("ind", "left", value);
    }

    public float RightIndent
    {
        get => Get("ind", "right") != null ? Points("ind", "right") : Points("ind", "end");
        set => SetPoints("ind", "right", value);
    }

    public float LineSpacing
    {
        get => Get("spacing", "line") != null ? Points("spacing", "line") : 12;
        set => Docx.Set(_paragraph, "pPr", "spacing", "line", value == 12 ? null : Twips(value));
    }

    public LineSpacingRule LineSpacingRule
    {
        get => Get("spacing", "lineRule") switch { "exact" => LineSpacingRule.Exactly, "atLeast" => LineSpacingRule.AtLeast, _ => LineSpacingRule.Multiple };
        set => Docx.Set(_paragraph, "pPr", "spacing", "lineRule", value switch { LineSpacingRule.Exactly => "exact", LineSpacingRule.AtLeast => "atLeast", _ => null });
    }

    public HorizontalAlignment HorizontalAlignment
    {
        get => Get("jc", "val") switch
        {
            "center" => HorizontalAlignment.Center,
            "right" or "end" => HorizontalAlignment.Right,
            "both" or "distribute" => HorizontalAlignment.Justify,
            _ => HorizontalAlignment.Left
        };
        set => Docx.Set(_paragraph, "pPr", "jc", "val", value switch
        {
            HorizontalAlignment.Center => "center",
            HorizontalAlignment.Right => "right",
            HorizontalAlignment.Justify => "both",
            _ => null
        });
    }

    private string Get(string child, string attribute) =>
        _paragraph.Element(Docx.W + "pPr")?.Element(Docx.W + child)?.Attribute(Docx.W + attribute)?.Value;

    private float Points(string child, string attribute) =>
        float.TryParse(Get(child, attribute), NumberStyles.Float, CultureInfo.InvariantCulture, out var twips) ? twips / 20 : 0;

    private void SetPoints(string child, string attribute, float points) =>
        Docx.Set(_paragraph, "pPr", child, attribute, points == 0 ? null : Twips(points));

    private static string Twips(float points) => ((int)Math.Round(points * 20)).ToString(CultureInfo.InvariantCulture);
}

/// <summary>A run's rPr; as with the paragraph format, a default value removes the setting.</summary>
public class WCharacterFormat
{
    private const float DefaultFontSize = 10;
    private readonly XElement _run;

    internal WCharacterFormat(XElement run) => _run = run;

    public bool Bold
    {
        get => IsOn("b");
        set => Docx.SetOn(_run, "b", value);
    }

    public bool Italic
    {
        get => IsOn("i");
        set => Docx.SetOn(_run, "i", value);
    }

    public string FontName
    {
        get => Get("rFonts", "ascii") ?? Get("rFonts", "hAnsi");
        set
        {
            foreach (var theme in new[] { "asciiTheme", "hAnsiTheme", "cstheme" })
                Docx.Set(_run, "rPr", "rFonts", theme, null);
            foreach (var attribute in new[] { "ascii", "hAnsi", "cs" })
                Docx.Set(_run, "rPr", "rFonts", attribute, value);
        }
    }

    public float FontSize
    {
        get => float.TryParse(Get("sz", "val"), NumberStyles.Float, CultureInfo.InvariantCulture, out var halfPoints) ? halfPoints / 2 : DefaultFontSize;
        set
        {
            var halfPoints = value == DefaultFontSize ? null : ((int)Math.Round(value * 2)).ToString(CultureInfo.InvariantCulture);
            Docx.Set(_run, "rPr", "sz", "val", halfPoints);
            Docx.Set(_run, "rPr", "szCs", "val", halfPoints);
        }
    }

    public Color TextColor
    {
        get
        {
            var hex = Get("color", "val");
            return hex is { Length: 6 } && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var rgb)
                ? Color.FromArgb(255, (rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF)
                : default;
        }
        set => Docx.Set(_run, "rPr", "color", "val", value.IsEmpty ? null : $"{value.R:X2}{value.G:X2}{value.B:X2}");
    }

    private string Get(string child, string attribute) =>
        _run.Element(Docx.W + "rPr")?.Element(Docx.W + child)?.Attribute(Docx.W + attribute)?.Value;

    private bool IsOn(string child)
    {
        var element = _run.Element(Docx.W + "rPr")?.Element(Docx.W + child);
        return element != null && element.Attribute(Docx.W + "val")?.Value is not ("0" or "false" or "off");
    }
}

/// <summary>WordprocessingML helpers: runs and their text, and properties written in the schema's order.</summary>
internal static class Docx
{
    internal static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

    private static readonly Dictionary<string, string[]> Order = new()
    {
        ["pPr"] =
        [
            "pStyle", "keepNext", "keepLines", "pageBreakBefore", "framePr", "widowControl", "numPr", "suppressLineNumbers",
            "pBdr", "shd", "tabs", "suppressAutoHyphens", "kinsoku", "wordWrap", "overflowPunct", "topLinePunct", "autoSpaceDE",
            "autoSpaceDN", "bidi", "adjustRightInd", "snapToGrid", "spacing", "ind", "contextualSpacing", "mirrorIndents",
            "suppressOverlap", "jc", "textDirection", "textAlignment", "textboxTightWrap", "outlineLvl", "divId", "cnfStyle",
            "rPr", "sectPr", "pPrChange"
        ],
        ["rPr"] =
        [
            "rStyle", "rFonts", "b", "bCs", "i", "iCs", "caps", "smallCaps", "strike", "dstrike", "outline", "shadow", "emboss",
            "imprint", "noProof", "snapToGrid", "vanish", "webHidden", "color", "spacing", "w", "kern", "position", "sz", "szCs",
            "highlight", "u", "effect", "bdr", "shd", "fitText", "vertAlign", "rtl", "cs", "em", "lang", "eastAsianLayout",
            "specVanish", "oMath", "rPrChange"
        ]
    };

    /// <summary>A paragraph's runs (those of nested text-box paragraphs left out).</summary>
    internal static IEnumerable<XElement> Runs(XElement paragraph) =>
        paragraph.Descendants(W + "r").Where(r => r.Ancestors(W + "p").First() == paragraph);

    internal static string TextOf(XElement run) => string.Concat(run.Elements(W + "t").Select(t => t.Value));

    /// <summary>Leaves the run with its properties and one text element.</summary>
    internal static XElement WithText(XElement run, string text)
    {
        run.Elements().Where(e => e.Name != W + "rPr").Remove();
        run.Add(new XElement(W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), text));
        return run;
    }

    /// <summary>Sets (or, with null, removes) an attribute of a child of the owner's pPr/rPr.</summary>
    internal static void Set(XElement owner, string propertiesName, string child, string attribute, string value)
    {
        var properties = owner.Element(W + propertiesName);
        var element = properties?.Element(W + child);
        if (value == null)
        {
            element?.Attribute(W + attribute)?.Remove();
            if (element is { HasAttributes: false, HasElements: false })
                element.Remove();
            return;
        }
        element ??= AddChild(properties ?? AddProperties(owner, propertiesName), child);
        element.SetAttributeValue(W + attribute, value);
    }

    internal static void SetOn(XElement run, string child, bool on)
    {
        var properties = run.Element(W + "rPr");
        properties?.Element(W + child)?.Remove();
        if (on)
            AddChild(properties ?? AddProperties(run, "rPr"), child);
    }

    private static XElement AddProperties(XElement owner, string name)
    {
        var properties = new XElement(W + name);
        owner.AddFirst(properties);
        return properties;
    }

    private static XElement AddChild(XElement properties, string name)
    {
        var order = Order[properties.Name.LocalName];
        var rank = Array.IndexOf(order, name);
        var element = new XElement(W + name);
        var next = properties.Elements().FirstOrDefault(e => Array.IndexOf(order, e.Name.LocalName) > rank);
        if (next != null)
            next.AddBeforeSelf(element);
        else
            properties.Add(element);
        return element;
    }
}
