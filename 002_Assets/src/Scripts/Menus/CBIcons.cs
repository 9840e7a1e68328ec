// Icon glyphs of the game's font, written into texts as characters.
public enum CBIcons
{
	coin = 0xE000
}
