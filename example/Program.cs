using System;

namespace Prilarel.Foundation.IO.Zip.Example
{
	/// <summary>
	/// Usage: dotnet run --project example -- ARCHIVE.zip FOLDER
	/// </summary>
	internal static class Program
	{
		private static void Main(string[] args)
		{
			ZipArchive archive = new ZipArchive(args[0]);
			archive.CopyFromDirectory(args[1], "");
			foreach (var file in archive.Files)
				Console.WriteLine(file.Name);
			Console.WriteLine(archive);
			archive.Close();
		}
	}
}
