// Stand-in for the engine's Texture, Texture2D, TextureFormat and Sprite: images that draw nothing.
// A Texture2D keeps its size, after LoadImage the size it reads from the PNG or JPEG header; a
// Sprite keeps nothing of its texture.
using System;

namespace UnityEngine {

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object {
		internal int texWidth, texHeight;

		protected Texture () { }

		public int width { get { return texWidth; } }
		public int height { get { return texHeight; } }
	}

	public class Texture2D : Texture {
		Texture2D () { }

		public Texture2D (int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D (int width, int height, TextureFormat format, bool mipmap) {
			texWidth = width;
			texHeight = height;
		}

		/// <summary>Reads the size from PNG or JPEG data; false, and the texture unchanged, when the
		/// data is neither.</summary>
		public bool LoadImage (byte[] data) {
			int w, h;
			if (data == null) return false;
			if (!ReadPng(data, out w, out h) && !ReadJpeg(data, out w, out h)) return false;
			texWidth = w;
			texHeight = h;
			return true;
		}

		static int BigEndian (byte[] d, int at, int count) {
			int v = 0;
			for (int i = 0; i < count; i++) v = (v << 8) | d[at + i];
			return v;
		}

		// PNG: the 8-byte signature, then the IHDR chunk (length, "IHDR", width, height).
		static bool ReadPng (byte[] d, out int w, out int h) {
			w = h = 0;
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (d.Length < 24) return false;
			for (int i = 0; i < 8; i++) if (d[i] != sig[i]) return false;
			if (d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R') return false;
			w = BigEndian(d, 16, 4);
			h = BigEndian(d, 20, 4);
			return w > 0 && h > 0;
		}

		// JPEG: walks the marker segments to the first start-of-frame (SOFn), which holds the size.
		static bool ReadJpeg (byte[] d, out int w, out int h) {
			w = h = 0;
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			int at = 2;
			while (at + 4 <= d.Length) {
				if (d[at] != 0xFF) return false;
				byte marker = d[at + 1];
				if (marker == 0xFF) { at++; continue; }
				if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { at += 2; continue; }
				if (marker == 0xD9 || marker == 0xDA) return false;
				int length = BigEndian(d, at + 2, 2);
				bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if (sof) {
					if (at + 9 > d.Length) return false;
					h = BigEndian(d, at + 5, 2);
					w = BigEndian(d, at + 7, 2);
					return w > 0 && h > 0;
				}
				at += 2 + length;
			}
			return false;
		}
	}

	public sealed class Sprite : Object {
		Sprite () { }

		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) {
			if ((object)texture == null) throw new ArgumentNullException("texture");
			return new Sprite();
		}
	}
}
