using System.Collections.Generic;
using Chiron;
using System.IO;

namespace Prilarel.Foundation.IO.Zip
{
	/// <summary>
	/// Thin wrapper over the Chiron archive of the same name. It keeps no state of its own and adds
	/// no checks, so on null or missing paths, read-only archives, or calls made after Close,
	/// callers get whatever the library does.
	/// </summary>
	public sealed class ZipArchive
	{
		/// <summary>
		/// The type is written in full because inside this namespace the bare name ZipArchive
		/// resolves to this wrapper class, not the library one. Every member forwards to this
		/// single instance, which is assigned only in the constructors.
		/// </summary>
		private Chiron.ZipArchive msArchive;

		/// <summary>
		/// Opens the archive with the library's default access mode for the path.
		/// </summary>
		public ZipArchive(string archivePath)
		{
			msArchive = new Chiron.ZipArchive(archivePath);
		}

		public ZipArchive(string archivePath, System.IO.FileAccess access)
		{
			msArchive = new Chiron.ZipArchive(archivePath, access);
		}

		/// <summary>
		/// The stream is handed straight to the library, and this class never disposes it itself.
		/// </summary>
		public ZipArchive(Stream fromStream, FileAccess desiredAccess)
		{
			msArchive = new Chiron.ZipArchive(fromStream, desiredAccess);
		}

		#region wrapper methods

		/// <summary>
		/// Gets an enumerator that iterates through all the files in the archive
		/// </summary>
		public IEnumerable<ZipArchiveFile> Files
		{
			// Returns the library's sequence as is, with no copy made here.
			get { return msArchive.Files; }
		}

		/// <summary>
		/// Gets all the files in the specified directory
		/// </summary>
		/// <param name="archivePath">The archive directory</param>
		/// <param name="searchOptions">Indicates whether to recurse subdirectories</param>
		public IEnumerable<ZipArchiveFile> GetFilesInDirectory(string archivePath, 
			SearchOption searchOptions)
		{
			return msArchive.GetFilesInDirectory(archivePath, searchOptions);
		}

        /// <summary>
		/// Gets the file at the specified path
		/// </summary>
		/// <param name="archivePath">The archive path of the file</param>
		public ZipArchiveFile this[string archivePath]
		{
			get { return msArchive[archivePath]; }
		}

		/// <summary>
		/// Opens a stream to read the content of the file at the specified path
		/// </summary>
		/// <param name="archivePath">The archive path of the file to open</param>
		/// <returns>A stream</returns>
		public Stream OpenRead(string archivePath)
		{
			return msArchive.OpenRead(archivePath);
		}

		/// <summary>
		/// Creates a stream to write in a new file at the specified path
		/// </summary>
		/// <param name="archivePath">The archive path of the new file</param>
		/// <returns>A stream</returns>
		public Stream Create(string archivePath)
		{
			return msArchive.Create(archivePath);
		}

		/// <summary>
		/// Gets or sets whether the archive is read-only
		/// </summary>
		public bool IsReadOnly
		{
			get { return msArchive.IsReadOnly; }
			set { msArchive.IsReadOnly = value; }
		}

		/// <summary>
		/// Closes all streams that are attached to the archive
		/// </summary>
		public void Close()
		{
			msArchive.Close();
		}

		/// <summary>
		/// Removes all the files in the archive
		/// </summary>
		public void Clear()
		{
			msArchive.Clear();
		}

		/// <summary>
		/// Gets the number of files in this archive
		/// </summary>
		public int Count
		{
			get { return msArchive.Count; }
		}

		/// <summary>
		/// Determines whether the specified file exists in this archive
		/// </summary>
		/// <param name="archivePath">The file archive path</param>
		/// <returns>True if the file exists</returns>
		public bool Exists(string archivePath)
		{
			return msArchive.Exists(archivePath);
		}

		/// <summary>
		/// Moves the file at the specified source path to the specified destination path
		/// </summary>
		/// <param name="sourceArchivePath">The archive path of the source file</param>
		/// <param name="destinationArchivePath">The archive path of the destination file</param>
		public void Move(string sourceArchivePath, string destinationArchivePath)
		{
			msArchive.Move(sourceArchivePath, destinationArchivePath);
		}

		/// <summary>
		/// Deletes the file at the specified path
		/// </summary>
		/// <param name="archivePath">The archive path of the file to delete</param>
		public bool Delete(string archivePath)
		{
			// The result is passed through unchanged from the library call.
			return msArchive.Delete(archivePath);
		}

		/// <summary>
		/// Copies the file at the specified archive path to the specified file system path
		/// </summary>
		/// <param name="sourceArchivePath">The source archive path</param>
		/// <param name="targetFilePath">The file system path of the target file</param>
		public void CopyToFile(string sourceArchivePath, string targetFilePath)
		{
			msArchive.CopyToFile(sourceArchivePath, targetFilePath);
		}

		/// <summary>
		/// Copies the file at the specified file system path to the specified archive path
		/// </summary>
		/// <param name="sourceFilePath">The file system path of the source file</param>
		/// <param name="targetArchivePath">The target archive path</param>
		public void CopyFromFile(string sourceFilePath, string targetArchivePath)
		{
			msArchive.CopyFromFile(sourceFilePath, targetArchivePath);
		}

		/// <summary>
		/// Deletes the directory at the specified path
		/// </summary>
		/// <param name="archivePath">The directory archive path</param>
		/// <returns>The number of deleted files</returns>
		public int DeleteDirectory(string archivePath)
		{
			return msArchive.DeleteDirectory(archivePath);
		}

		/// <summary>
		/// Copies the source archive directory to the target file system directory
		/// </summary>
		/// <param name="sourceArchiveDirectory">The source archive directory</param>
		/// <param name="targetDirectory">The target file system directory</param>
		public void CopyToDirectory(string sourceArchiveDirectory,
			string targetDirectory)
		{
			msArchive.CopyToDirectory(sourceArchiveDirectory, targetDirectory);
		}

		/// <summary>
		/// Copies the source file system directory to the target archive directory
		/// </summary>
		/// <param name="sourceDirectory">The source file system directory</param>
		/// <param name="targetArchiveDirectory">The target archive directory</param>
		public void CopyFromDirectory(string sourceDirectory, string targetArchiveDirectory)
		{
			msArchive.CopyFromDirectory(sourceDirectory, targetArchiveDirectory);
		}

		/// <summary>
		/// The text comes from the wrapped library object, not from this class.
		/// </summary>
		public override string  ToString()
		{
			return msArchive.ToString();
		}

		#endregion

	}
}
