using SVGImporter;

/// <summary>
/// A button that keeps its graphic's own colours: its states give it no tint.
/// </summary>
public class UncoloredButton : SVGButton {
}
