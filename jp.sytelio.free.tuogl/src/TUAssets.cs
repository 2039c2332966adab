using System.Drawing;
using System;

namespace jp.sytelio.free.tuogl
{
	public class TUAssets
	{
		/// <summary>
		/// Relative to the application base directory, and must end with a separator since names
		/// are concatenated.
		/// </summary>
		public static string Path = "assets/";
		public static string getFullPath(string fileName)
		{
			// C#: Path of ./bin/Debug/ -> "yourProject/bin/Debug/", Path of ./bin/Release/ -> "yourProject/bin/Release/"
			return AppDomain.CurrentDomain.BaseDirectory + Path + fileName;
		}

		public static Bitmap readBitmap(string fileName)
		{
			Bitmap img = new Bitmap(getFullPath(fileName));
			return img;
		}

		public static string[][] readTSV(string fileName)
		{
			string[][] rs = TULib.readTSV(getFullPath(fileName));
			return rs;
		}

		public static string[] readAllLines(string fileName)
		{
			string[] rs = TULib.readAllLines(getFullPath(fileName));
			return rs;
		}

		public static T[] readTSVArray<T>(string path)
		{
			T[] stage = TULib.readTSVArray<T>(getFullPath(path));
			return stage;
		}

		/// <summary>
		/// A triangle list from path/vertex.tsv (three shorts a vertex) and path/color.tsv (one
		/// packed uint a vertex, 0xAABBGGRR, taken as the bytes R, G, B, A), with the texture
		/// coordinates and face normals that TUElements interleaves.
		/// </summary>
		public static TUPrimitive readTUPrimitive(string path)
		{
			TUPrimitive tup = new TUPrimitive(readTSVArray<short>(path + "/vertex.tsv"), 3);
			uint[] color = readTSVArray<uint>(path + "/color.tsv");
			byte[] rgba = new byte[color.Length * 4];
			for (int i = 0; i < color.Length; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					rgba[i * 4 + j] = TULib.toByte(color[i], j);
				}
			}
			tup.Color = new TUBufferEx(rgba, GL1.GL_UNSIGNED_BYTE);
			tup.Color.GLSize = 4;
			tup.TexCoord = new TUBufferEx(new short[tup.Vertex.count() * 2], GL1.GL_SHORT);
			tup.TexCoord.GLSize = 2;
			tup.createNormalPlane(GL1.GL_BYTE);
			return tup;
		}
	}
}
