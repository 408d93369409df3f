/*
 * Tests the ZipArchive class against real zip files in a temporary folder, using
 * System.IO.Compression both to build input archives and to check what Close writes. OtherTool
 * makes an archive whose entries each hold their own name as text. Read then returns that name, so
 * a test can tell which entry's bytes came back after a move or a copy. Dispose removes each
 * test's folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Prilarel.Foundation.IO.Zip.Tests
{
	public sealed class ZipArchiveTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so every test gets its own empty folder, and
		/// Dispose deletes it along with everything in it.
		/// </summary>
		private readonly string mFolder = Directory.CreateTempSubdirectory().FullName;

		public void Dispose()
		{
			Directory.Delete(mFolder, true);
		}

		/// <summary>
		/// An archive written by System.IO.Compression, each file holding its own name
		/// </summary>
		private string OtherTool(params string[] names)
		{
			// ZipArchiveMode.Create opens the file with FileMode.CreateNew, which throws if the
			// file exists, so a test can call OtherTool only once.
			string path = Path.Combine(mFolder, "other.zip");
			using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
			{
				foreach (string name in names)
				{
					// Each entry's text equals its name, so even the directory entry "docs/" holds
					// the text "docs/".
					using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open()))
						writer.Write(name);
				}
			}
			return path;
		}

		private static string Read(ZipArchive archive, string archivePath)
		{
			using (StreamReader reader = new StreamReader(archive.OpenRead(archivePath)))
				return reader.ReadToEnd();
		}

		[Fact]
		public void NewArchiveOnPathKeepsItsFilesAfterClose()
		{
			string path = Path.Combine(mFolder, "new.zip");
			ZipArchive archive = new ZipArchive(path);
			// The name is given with a backslash, but the assert below expects the stored entry
			// "sub/b.txt", so the archive must store forward slashes.
			using (StreamWriter writer = new StreamWriter(archive.Create("sub\\b.txt")))
				writer.Write("two");
			archive.Close();

			// Reading the result back with System.IO.Compression shows that Close wrote a standard
			// zip, not just one this class can read.
			using (var zip = ZipFile.OpenRead(path))
				Assert.Equal("sub/b.txt", zip.Entries.Single().FullName);
			Assert.Equal("two", Read(new ZipArchive(path), "sub/b.txt"));
		}

		[Fact]
		public void ArchiveOnStreamIsWrittenAtClose()
		{
			MemoryStream stream = new MemoryStream();
			ZipArchive archive = new ZipArchive(stream, FileAccess.ReadWrite);
			archive.Create("a.bin").WriteByte(7);
			archive.Close();

			// stream.ToArray gives the written bytes whether or not Close disposed the stream, and
			// the new stream starts at position 0.
			archive = new ZipArchive(new MemoryStream(stream.ToArray()), FileAccess.ReadWrite);
			Assert.Equal(7, archive.OpenRead("a.bin").ReadByte());
		}

		[Fact]
		public void ReadOnlyArchiveRefusesChangesAndStaysAsItWas()
		{
			string path = OtherTool("a.txt");
			// The bytes taken before opening show that Close on a read-only archive leaves the
			// file unchanged.
			byte[] before = File.ReadAllBytes(path);
			ZipArchive archive = new ZipArchive(path, FileAccess.Read);
			Assert.True(archive.IsReadOnly);
			Assert.Throws<InvalidOperationException>(() => archive.Create("c.txt"));
			archive.Close();
			Assert.Equal(before, File.ReadAllBytes(path));

			// An archive opened for reading and writing can be made read-only afterwards, and
			// Clear must then refuse.
			archive = new ZipArchive(path);
			archive.IsReadOnly = true;
			Assert.Throws<InvalidOperationException>(() => archive.Clear());
		}

		[Fact]
		public void ListsTheFilesThatAnotherToolWrote()
		{
			// "docs/" is a directory entry. The asserts expect it to be skipped, so Count is 2 and
			// looking up "docs/" gives null. Names come back in ordinal order, so "b.txt" comes
			// before "docs/a.txt".
			ZipArchive archive = new ZipArchive(OtherTool("docs/", "docs/a.txt", "b.txt"));
			Assert.Equal(new[] { "b.txt", "docs/a.txt" }, archive.Files.Select(f => f.Name));
			Assert.Equal(2, archive.Count);
			Assert.Equal("docs/a.txt", archive["docs\\a.txt"].Name);
			Assert.Null(archive["docs/"]);
			Assert.True(archive.Exists("b.txt"));
			Assert.Equal("docs/a.txt", Read(archive, "docs/a.txt"));
		}

		[Fact]
		public void GetFilesInDirectoryRecursesOnlyWhenAsked()
		{
			// "dx/f.txt" starts with "d" but not with "d/", and neither directory query may return
			// it. TopDirectoryOnly on "d" leaves out "d/e/c.txt", and "" stands for the root.
			ZipArchive archive = new ZipArchive(OtherTool("a.txt", "d/b.txt", "d/e/c.txt", "dx/f.txt"));
			Assert.Equal(new[] { "d/b.txt" }, archive.GetFilesInDirectory("d", SearchOption.TopDirectoryOnly).Select(f => f.Name));
			Assert.Equal(new[] { "d/b.txt", "d/e/c.txt" }, archive.GetFilesInDirectory("d/", SearchOption.AllDirectories).Select(f => f.Name));
			Assert.Equal(new[] { "a.txt" }, archive.GetFilesInDirectory("", SearchOption.TopDirectoryOnly).Select(f => f.Name));
		}

		[Fact]
		public void MoveLeavesTheFileAtTheDestinationOnly()
		{
			ZipArchive archive = new ZipArchive(OtherTool("a.txt"));
			archive.Move("a.txt", "d/b.txt");
			Assert.False(archive.Exists("a.txt"));
			Assert.Equal("a.txt", Read(archive, "d/b.txt"));
		}

		[Fact]
		public void DeleteDeleteDirectoryAndClearRemoveFiles()
		{
			// DeleteDirectory("d") removes "d/b.txt" and "d/e/c.txt", so it returns 2 and only
			// "f.txt" remains. The second Delete of "a.txt" returns false because that file is
			// already gone.
			ZipArchive archive = new ZipArchive(OtherTool("a.txt", "d/b.txt", "d/e/c.txt", "f.txt"));
			Assert.True(archive.Delete("a.txt"));
			Assert.False(archive.Delete("a.txt"));
			Assert.Equal(2, archive.DeleteDirectory("d"));
			Assert.Equal(1, archive.Count);
			archive.Clear();
			Assert.Equal(0, archive.Count);
		}

		[Fact]
		public void CopiesOneFileToAndFromTheDisk()
		{
			string file = Path.Combine(mFolder, "copy.txt");
			ZipArchive archive = new ZipArchive(OtherTool("a.txt"));
			archive.CopyToFile("a.txt", file);
			Assert.Equal("a.txt", File.ReadAllText(file));
			archive.CopyFromFile(file, "b.txt");
			Assert.Equal("a.txt", Read(archive, "b.txt"));
		}

		[Fact]
		public void CopiesFoldersWithTheirSubfoldersToAndFromTheDisk()
		{
			string source = Path.Combine(mFolder, "source");
			Directory.CreateDirectory(Path.Combine(source, "sub"));
			File.WriteAllText(Path.Combine(source, "x.txt"), "x");
			File.WriteAllText(Path.Combine(source, "sub", "y.txt"), "y");
			// new.zip does not exist yet, so the archive starts empty.
			ZipArchive archive = new ZipArchive(Path.Combine(mFolder, "new.zip"));
			archive.CopyFromDirectory(source, "in");
			// The expected names use '/' on every platform and are in ordinal order, so "sub/"
			// sorts before "x.txt".
			Assert.Equal(new[] { "in/sub/y.txt", "in/x.txt" }, archive.Files.Select(f => f.Name));

			string target = Path.Combine(mFolder, "target");
			// The target folder and its "sub" folder do not exist, so CopyToDirectory must create
			// them.
			archive.CopyToDirectory("in", target);
			Assert.Equal("y", File.ReadAllText(Path.Combine(target, "sub", "y.txt")));
		}

		[Fact]
		public void ToStringNamesTheArchiveAndItsFileCount()
		{
			string path = OtherTool("a.txt", "b.txt");
			string text = new ZipArchive(path).ToString();
			Assert.Contains(path, text);
			Assert.Contains("2 files", text);
		}
	}
}
