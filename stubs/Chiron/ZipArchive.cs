// Stand-in for the Chiron library, which no package registry serves. It holds only what
// src/ZipArchive.cs calls, keeps the files in memory while the archive is open, and hands
// the zip format to System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ZipFormat = System.IO.Compression.ZipArchive;

namespace Chiron
{
	public class ZipArchiveFile
	{
		/// <summary>
		/// The archive path of the file
		/// </summary>
		public string Name { get; internal set; }

		internal MemoryStream Content = new MemoryStream();
	}

	public class ZipArchive
	{
		private Stream mStream;
		private string mPath;
		private SortedDictionary<string, ZipArchiveFile> mFiles = new SortedDictionary<string, ZipArchiveFile>(StringComparer.Ordinal);

		public ZipArchive(string archivePath)
			: this(archivePath, FileAccess.ReadWrite)
		{
		}

		public ZipArchive(string archivePath, FileAccess access)
			: this(new FileStream(archivePath, access == FileAccess.Read ? FileMode.Open
				: access == FileAccess.Write ? FileMode.Create : FileMode.OpenOrCreate, access), access)
		{
			mPath = archivePath;
		}

		public ZipArchive(Stream fromStream, FileAccess desiredAccess)
		{
			mStream = fromStream;
			IsReadOnly = desiredAccess == FileAccess.Read;
			if (desiredAccess == FileAccess.Write || fromStream.Length == 0)
				return;
			using (ZipFormat zip = new ZipFormat(fromStream, ZipArchiveMode.Read, true))
			{
				foreach (ZipArchiveEntry entry in zip.Entries.Where(e => !e.FullName.EndsWith("/")))
				{
					using (Stream content = entry.Open())
						content.CopyTo(AddFile(entry.FullName).Content);
				}
			}
		}

		public IEnumerable<ZipArchiveFile> Files
		{
			get { return mFiles.Values; }
		}

		public IEnumerable<ZipArchiveFile> GetFilesInDirectory(string archivePath, SearchOption searchOptions)
		{
			string prefix = DirectoryPrefix(archivePath);
			return mFiles.Values.Where(f => f.Name.StartsWith(prefix, StringComparison.Ordinal)
				&& (searchOptions == SearchOption.AllDirectories || f.Name.IndexOf('/', prefix.Length) < 0));
		}

		public ZipArchiveFile this[string archivePath]
		{
			get
			{
				ZipArchiveFile file;
				mFiles.TryGetValue(archivePath.Replace('\\', '/'), out file);
				return file;
			}
		}

		public Stream OpenRead(string archivePath)
		{
			return new MemoryStream(this[archivePath].Content.ToArray(), false);
		}

		/// <summary>
		/// A disposed MemoryStream still gives its bytes, so Close saves them either way.
		/// </summary>
		public Stream Create(string archivePath)
		{
			CheckWritable();
			return AddFile(archivePath).Content;
		}

		public bool IsReadOnly { get; set; }

		public void Close()
		{
			if (!IsReadOnly)
			{
				mStream.SetLength(0);
				using (ZipFormat zip = new ZipFormat(mStream, ZipArchiveMode.Create, true))
				{
					foreach (ZipArchiveFile file in mFiles.Values)
					{
						using (Stream content = zip.CreateEntry(file.Name).Open())
							content.Write(file.Content.ToArray());
					}
				}
			}
			mStream.Dispose();
		}

		public void Clear()
		{
			CheckWritable();
			mFiles.Clear();
		}

		public int Count
		{
			get { return mFiles.Count; }
		}

		public bool Exists(string archivePath)
		{
			return this[archivePath] != null;
		}

		public void Move(string sourceArchivePath, string destinationArchivePath)
		{
			CheckWritable();
			ZipArchiveFile file = this[sourceArchivePath];
			mFiles.Remove(file.Name);
			AddFile(destinationArchivePath).Content = file.Content;
		}

		public bool Delete(string archivePath)
		{
			CheckWritable();
			return mFiles.Remove(archivePath.Replace('\\', '/'));
		}

		public int DeleteDirectory(string archivePath)
		{
			CheckWritable();
			List<ZipArchiveFile> files = GetFilesInDirectory(archivePath, SearchOption.AllDirectories).ToList();
			foreach (ZipArchiveFile file in files)
				mFiles.Remove(file.Name);
			return files.Count;
		}

		public void CopyToFile(string sourceArchivePath, string targetFilePath)
		{
			File.WriteAllBytes(targetFilePath, this[sourceArchivePath].Content.ToArray());
		}

		public void CopyFromFile(string sourceFilePath, string targetArchivePath)
		{
			Create(targetArchivePath).Write(File.ReadAllBytes(sourceFilePath));
		}

		public void CopyToDirectory(string sourceArchiveDirectory, string targetDirectory)
		{
			string prefix = DirectoryPrefix(sourceArchiveDirectory);
			foreach (ZipArchiveFile file in GetFilesInDirectory(sourceArchiveDirectory, SearchOption.AllDirectories))
			{
				string target = Path.Combine(targetDirectory, file.Name.Substring(prefix.Length));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				CopyToFile(file.Name, target);
			}
		}

		public void CopyFromDirectory(string sourceDirectory, string targetArchiveDirectory)
		{
			string prefix = DirectoryPrefix(targetArchiveDirectory);
			foreach (string path in Directory.GetFiles(sourceDirectory, "*", SearchOption.AllDirectories))
				CopyFromFile(path, prefix + Path.GetRelativePath(sourceDirectory, path));
		}

		public override string ToString()
		{
			return (mPath ?? "stream") + " (" + Count + " files)";
		}

		private ZipArchiveFile AddFile(string archivePath)
		{
			ZipArchiveFile file = new ZipArchiveFile { Name = archivePath.Replace('\\', '/') };
			mFiles[file.Name] = file;
			return file;
		}

		/// <summary>
		/// "" for the root, else the folder's path ending with '/'
		/// </summary>
		private static string DirectoryPrefix(string archivePath)
		{
			string folder = archivePath.Replace('\\', '/').Trim('/');
			return folder.Length == 0 ? folder : folder + "/";
		}

		private void CheckWritable()
		{
			if (IsReadOnly)
				throw new InvalidOperationException("The archive is read-only.");
		}
	}
}
