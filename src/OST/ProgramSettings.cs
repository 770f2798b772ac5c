using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Itenso.Rtf.Converter.Html;

namespace PrinoVex.Recovery.OST
{
    /// <summary>
    /// The settings OSTToPDFMapper reads when it turns an RTF body into HTML. They keep the plainest
    /// choices: no logging, no pictures written out, no style sheets, title or character set.
    /// </summary>
    internal class ProgramSettings
    {
        public string ImageFileNamePattern { get; } = "{0}{1}";

        public ImageFormat ImageFormat { get; } = ImageFormat.Png;

        public bool LogParser { get; } = false;

        public string LogDirectory { get; } = null;

        public bool SaveImage { get; } = false;

        public string DestinationDirectory { get; } = null;

        public Color? ImageBackgroundColor { get; } = null;

        public bool ExtendedImageScale { get; } = false;

        public string CharacterSet { get; } = null;

        public string SourceFileNameWithoutExtension { get; } = null;

        public string ImagesPath { get; } = null;

        public bool ShowHiddenText { get; } = false;

        public bool UseNonBreakingSpaces { get; } = false;

        public RtfHtmlConvertScope ConvertScope { get; } = RtfHtmlConvertScope.None;

        public string StyleSheets { get; } = null;

        public bool ConvertVisualHyperlinks { get; } = false;

        public string VisualHyperlinkPattern { get; } = null;

        public string SpecialCharsRepresentation { get; } = null;

        /// <summary>
        /// The source file's name without extension, with p_strExtension added, in p_strBasePath.
        /// </summary>
        public string BuildDestinationFileName(string p_strBasePath, string p_strExtension)
        {
            return Path.Combine(p_strBasePath ?? string.Empty, SourceFileNameWithoutExtension + p_strExtension);
        }
    }
}
