/// <summary>
/// A visual that draws with the colours of the selected colour theme. The player hands its palette
/// to every selector on its track before their Start.
/// </summary>
public interface IColorSelector
{
	ColorPalette2 Palette { get; set; }
}
