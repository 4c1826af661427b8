// Stand-in for the engine's legacy screen elements (GUIElement, GUIText, GUITexture), Font and the
// text enums. They keep their state and draw nothing. A GUITexture covers, in screen pixels, the
// rectangle its transform gives in screen fractions (position for the centre, scale for the size)
// widened by pixelInset; HitTest answers whether a screen point lies in it.
using System;

namespace UnityEngine {

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum TextAlignment { Left, Center, Right }

	public sealed class Font : Object {
		Material fontMaterial;

		public Font () { }

		/// <summary>The font's own material (made on first use).</summary>
		public Material material {
			get {
				if (fontMaterial == null) fontMaterial = UIMaterials.Blank();
				return fontMaterial;
			}
			set { fontMaterial = value; }
		}
	}

	static class UIMaterials {
		// A blank material, as Resources makes for art nobody registered.
		internal static Material Blank () { return (Material)Activator.CreateInstance(typeof(Material), true); }
	}

	public class GUIElement : Behaviour { }

	public sealed class GUIText : GUIElement {
		string content = "";
		Material textMaterial;

		public string text {
			get { return content; }
			set { content = value ?? ""; }
		}

		/// <summary>The material the text draws with: the one set, else the font's.</summary>
		public Material material {
			get {
				if (textMaterial == null) textMaterial = font != null ? font.material : UIMaterials.Blank();
				return textMaterial;
			}
			set { textMaterial = value; }
		}

		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public Vector2 pixelOffset { get; set; }
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
	}

	public sealed class GUITexture : GUIElement {
		public Texture texture { get; set; }
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }

		public bool HitTest (Vector3 screenPosition) { return ScreenRect().Contains(screenPosition); }

		internal Rect ScreenRect () {
			float w = Screen.width, h = Screen.height;
			Vector3 p = transform.position, s = transform.lossyScale;
			Rect inset = pixelInset;
			return new Rect(p.x * w - s.x * w * 0.5f + inset.x, p.y * h - s.y * h * 0.5f + inset.y,
				s.x * w + inset.width, s.y * h + inset.height);
		}
	}
}
