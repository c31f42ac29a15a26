using System;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace TachiFox.Helpers
{
	public class ZipManager
	{
		public ZipManager()
		{
		}

		public static bool ZipFiles(string[] sFilepaths, string sZipFilepath)
		{
			var bResult = true; // true unless an error occurs

			FileInfo objFileInfo = null;

			ZipEntry objZipEntry = null;

			ZipOutputStream objZipOutputStream = null;

			try
			{
				objZipOutputStream = new ZipOutputStream(File.Create(sZipFilepath));
				objZipOutputStream.SetLevel(9);

				var byteBuffer = new byte[4096]; // how many bytes are transferred at once

				int iBytesRead = 0; // number of bytes returned by the input stream's read method

				foreach (var sFilepath in sFilepaths)
				{
					// Skips the archive itself if it appears in the input list, ignoring case and
					// surrounding whitespace. It is being written at this moment.
					if (sFilepath.Trim().ToUpper() != sZipFilepath.Trim().ToUpper())
					{
						iBytesRead = 0;
						objFileInfo = new FileInfo(sFilepath);

						// Only the file name is stored. Inputs from different folders that share a
						// name produce duplicate entry names.
						objZipEntry = new ZipEntry(objFileInfo.Name);
						objZipEntry.Size = objFileInfo.Length;
						objZipEntry.DateTime = objFileInfo.LastWriteTime;

						objZipOutputStream.PutNextEntry(objZipEntry);

						using (var objInputStream = File.OpenRead(sFilepath))
						{
							iBytesRead = objInputStream.Read(byteBuffer, 0, byteBuffer.Length);

							while (iBytesRead > 0)
							{

								objZipOutputStream.Write(byteBuffer, 0, iBytesRead);

								iBytesRead = objInputStream.Read(byteBuffer, 0, byteBuffer.Length);
							}
						}
					}

				}
			}
			catch (Exception)
			{
				bResult = false;
				throw;
			}
			finally
			{
				if (objZipOutputStream != null)
				{
					// Finish runs even after a failure, so the archive is closed off with whatever
					// entries were completed.
					objZipOutputStream.Finish();
					objZipOutputStream.Close();
				}
			}

			return bResult;
		}

		// ZipFilesPass() - compresses all files of inputFolderPath (including subdirectories) into the zip file outputPathAndFile, optionally protected by a password.
		public static void ZipFilesPass(string inputFolderPath, string outputPathAndFile, string password, int compressionLevel)
		{
			ArrayList files = GenerateFileList(inputFolderPath); // generate file list

			// Entry names keep the input folder's own name. For example, a parent path of 7
			// characters removes 8, the extra one being the separator.
			int trimLength = (Directory.GetParent(inputFolderPath)).ToString().Length;
			// find number of chars to remove     
			// from orginal file path
			trimLength += 1; //remove '\'
			FileStream ostream;
			byte[] obuffer;
			ZipOutputStream oZipStream = new ZipOutputStream(File.Create(outputPathAndFile));
			// An empty password is treated the same as no password.
			if (password != null && password != String.Empty)
				oZipStream.Password = password;
			oZipStream.SetLevel(compressionLevel);
			for (int i = 0; i < files.Count; i++)
			{
				ZipEntry oZipEntry = new ZipEntry(((string)files[i]).Remove(0, trimLength));

				oZipStream.PutNextEntry(oZipEntry);

				// Names ending in "/" are empty folders added by GenerateFileList. They get an
				// entry but no data.
				if (!((string)files[i]).EndsWith(@"/"))
				{
					ostream = File.OpenRead((string)files[i]);
					obuffer = new byte[ostream.Length];
					ostream.Read(obuffer, 0, obuffer.Length);
					oZipStream.Write(obuffer, 0, obuffer.Length);
					ostream.Close();
				}
			}
			oZipStream.Finish();
			oZipStream.Close();
		}

		// GenerateFileList() - this function helps to generate lists for each and every file that are in sub directory and in the directory inwhich the user provided.
		private static ArrayList GenerateFileList(string Dir)
		{
			ArrayList files = new ArrayList();
			bool Empty = true;
			foreach (string file in Directory.GetFiles(Dir)) // add each file in directory
			{
				files.Add(file);
				Empty = false;
			}

			// A folder gets its own entry only when it has neither files nor subfolders.
			if (Empty)
			{
				if (Directory.GetDirectories(Dir).Length == 0)
					// if directory is completely empty, add it
				{
					files.Add(Dir + @"/");
				}
			}

			foreach (string dirs in Directory.GetDirectories(Dir)) // recursive
			{
				foreach (object obj in GenerateFileList(dirs))
				{
					files.Add(obj);
				}
			}
			return files; // return file list
		}

		// UnZipFilesPass() - extracts the zip file zipPathAndFile into outputFolder, using the password if given and skipping '.ini' entries; deletes the zip file afterwards if deleteZipFile is true.
		public static void UnZipFilesPass(string zipPathAndFile, string outputFolder, string password, bool deleteZipFile)
		{
			try
			{
				ZipInputStream s =
							new ZipInputStream(File.OpenRead(zipPathAndFile));
				if (!string.IsNullOrEmpty(password)) s.Password = password;

				ZipEntry theEntry;

				while ((theEntry = s.GetNextEntry()) != null)
				{

					string directoryName = outputFolder;
					// Directory entries have an empty file name and are skipped. Their folders are
					// created when a file inside them is written.
					string fileName = Path.GetFileName(theEntry.Name);

					if (directoryName != "")
					{
						Directory.CreateDirectory(directoryName);
					}

					if (fileName != String.Empty)
					{
						// Any entry with ".ini" anywhere in its path is skipped. The match is
						// case-sensitive, so ".INI" entries are extracted.
						if (theEntry.Name.IndexOf(".ini") < 0)
						{
							string fullPath = directoryName + "\\" + theEntry.Name;
							// Removes a single space directly after each backslash.
							fullPath = fullPath.Replace("\\ ", "\\");
							string basePath = Path.GetFullPath(directoryName + "\\");
							fullPath = Path.GetFullPath(fullPath);
							// Entries that resolve outside outputFolder, for example through "..",
							// are skipped.
							if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
							{
								continue;
							}
							string fullDirPath = Path.GetDirectoryName(fullPath);
							if (!Directory.Exists(fullDirPath)) Directory.CreateDirectory(fullDirPath);
							FileStream streamWriter = File.Create(fullPath);

							int size = 2048;
							byte[] data = new byte[2048];
							while (true)
							{
								size = s.Read(data, 0, data.Length);
								if (size > 0)
								{
									streamWriter.Write(data, 0, size);
								}
								else
								{
									break;
								}
							}

							streamWriter.Close();
						}
					}
				}
				s.Close();

				// The zip is deleted only after every entry has been read and the stream closed.
				if (deleteZipFile)
					File.Delete(zipPathAndFile);
			}
			catch (Exception ex)
			{
				// Every failure reaches callers as a plain Exception carrying only the original
				// message.
				throw new Exception(ex.Message);
			}
		}
	}
}
