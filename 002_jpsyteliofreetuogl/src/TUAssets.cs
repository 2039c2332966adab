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
		/// Always returns null.
		/// </summary>
		public static TUPrimitive readTUPrimitive(string path)
		{
			TUPrimitive tup = null;
			return tup;
		}
	}
}
