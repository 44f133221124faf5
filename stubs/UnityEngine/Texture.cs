// Stand-in for Unity's textures, Camera and render targets (Unity is not here): sizes only; EncodeToPNG writes a real blank PNG of that size.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		DXT1 = 10
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		static uint[] s_crcTable;

		/// <summary>
		/// format and mipmap are ignored; only the size is kept.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		internal void Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Copies nothing, unlike Unity, which reads pixels from the active render target into the
		/// texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}

		public byte[] EncodeToPNG()
		{
			// All pixel bytes are zero, so the PNG is black at the texture's size, whatever was
			// drawn.
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
				zs.Write(new byte[(width * 3 + 1) * height]);
			byte[] ihdr = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(ihdr, width);
			BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), height);
			ihdr[8] = 8;
			ihdr[9] = 2;
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] buf = new byte[data.Length + 12];
			BinaryPrimitives.WriteInt32BigEndian(buf, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, buf, 4);
			data.CopyTo(buf, 8);
			BinaryPrimitives.WriteUInt32BigEndian(buf.AsSpan(data.Length + 8), Crc(buf, 4, data.Length + 4));
			s.Write(buf);
		}

		static uint Crc(byte[] b, int start, int count)
		{
			if (s_crcTable == null)
			{
				s_crcTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					s_crcTable[n] = c;
				}
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = start; i < start + count; i++)
				crc = s_crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Camera : Behaviour
	{
		public RenderTexture targetTexture { get; set; }

		/// <summary>
		/// Renders nothing, unlike Unity.
		/// </summary>
		public void Render()
		{
		}
	}
}
