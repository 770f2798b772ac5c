// Stand-in for the Itenso RTF library (Itenso.Rtf, .Parser, .Support, .Interpreter, .Converter.*), which can't be
// had here. OSTToPDFMapper parses, interprets and converts an RTF body to HTML through it; this stand-in carries the
// RTF text of the root group through those steps and hands the conversion itself on to RtfPipe.
using System.Drawing.Imaging;

namespace Itenso.Rtf
{
    /// <summary>
    /// An RTF group: the text from its opening to its closing brace.
    /// </summary>
    public interface IRtfGroup
    {
        string RtfText { get; }
    }

    /// <summary>
    /// An interpreted RTF document, built on its root group.
    /// </summary>
    public interface IRtfDocument
    {
        IRtfGroup RootGroup { get; }
    }

    /// <summary>
    /// Told by the parser about the root group it has read.
    /// </summary>
    public interface IRtfParserListener
    {
        void ParseSuccess(IRtfGroup p_objRootGroup);
    }

    /// <summary>
    /// Told by RtfInterpreterTool about the document it has built.
    /// </summary>
    public interface IRtfInterpreterListener
    {
        void DocumentBuilt(IRtfDocument p_objDocument);
    }

    /// <summary>
    /// Names and formats the pictures written out of a document.
    /// </summary>
    public interface IRtfVisualImageAdapter
    {
        ImageFormat TargetFormat { get; }

        string ResolveFileName(int p_iIndex);
    }
}
