using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads the game's fonts from Resources once and hands out the same Font objects to every caller.
/// </summary>
public class GTFontManager
{
	public enum GTFont
	{
		Fondamento_Medium,
		Fondamento_Large,
		Coolvetica_Medium,
		Coolvetica_Large
	}
	
	private const string c_fontPath = "Fonts/";
	
	private static GTFontManager s_instance;
	
	private Dictionary<GTFont, Font> m_fonts = new Dictionary<GTFont, Font>();
	
	public static GTFontManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new GTFontManager();
			}
			return s_instance;
		}
	}
	
	public Font GetFont(GTFont p_font)
	{
		Font font;
		if (!m_fonts.TryGetValue(p_font, out font))
		{
			font = Resources.Load(c_fontPath + p_font) as Font;
			// A missing font is not cached, so it is looked up again next time.
			if (font != null)
			{
				m_fonts.Add(p_font, font);
			}
		}
		return font;
	}
	
	/// <summary>
	/// Returns the font's own material, shared on purpose: recolouring it in place recolours every
	/// text that uses it.
	/// </summary>
	public Material GetFontMaterial(GTFont p_font)
	{
		return GetFont(p_font).material;
	}
}
