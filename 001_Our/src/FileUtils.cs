/*
 * A singleton that is created on first use, wrapping System.IO so failures come back as a false
 * result plus a log line instead of an exception. Reads hand back null data when they fail. Writes
 * create the file's directory first. Deletion logs each file it cannot remove and moves on to the
 * next.
 */
using System;
using System.IO;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// File access that reports failure by its result (and the log) instead of throwing.
	/// </summary>
	public class FileUtils
	{
		#region Constant and Static Fields
		private const string TAG = "FileUtils: ";

		private static FileUtils _Instance;
		#endregion


		#region Getters
		public static FileUtils Get()
		{
			if (_Instance == null)
				_Instance = new FileUtils();

			return _Instance;
		}
		#endregion


		#region Public / Instance Methods
		public bool FileExists(string path)
		{
			return File.Exists(path);
		}


		public bool ReadFile(string path, out string data)
		{
			// Data is set to null first, so every false result leaves it null; a missing file
			// returns false without logging, while a read error is logged.
			data = null;
			if (!File.Exists(path))
				return false;

			try
			{
				data = File.ReadAllText(path);
				return true;
			}
			catch (Exception e)
			{
				Debug.LogError(TAG + "Failed to read " + path + ": " + e.Message);
				return false;
			}
		}


		public bool ReadFile(string path, out byte[] data)
		{
			data = null;
			if (!File.Exists(path))
				return false;

			try
			{
				data = File.ReadAllBytes(path);
				return true;
			}
			catch (Exception e)
			{
				Debug.LogError(TAG + "Failed to read " + path + ": " + e.Message);
				return false;
			}
		}


		//! Creates the file's directory when missing; append adds to an existing file instead of replacing it.
		public bool WriteFile(string path, string data, bool append)
		{
			try
			{
				CreateDirectoryOf(path);
				if (append)
					File.AppendAllText(path, data);
				else
					File.WriteAllText(path, data);

				return true;
			}
			catch (Exception e)
			{
				Debug.LogError(TAG + "Failed to write " + path + ": " + e.Message);
				return false;
			}
		}


		public bool WriteFile(string path, byte[] data, bool append)
		{
			try
			{
				CreateDirectoryOf(path);
				// FileMode.Append opens the file at its end, or creates it; FileMode.Create
				// truncates, so writing 3 bytes over a 10-byte file leaves a 3-byte file.
				using (FileStream stream = new FileStream(path, append ? FileMode.Append : FileMode.Create))
				{
					stream.Write(data, 0, data.Length);
				}

				return true;
			}
			catch (Exception e)
			{
				Debug.LogError(TAG + "Failed to write " + path + ": " + e.Message);
				return false;
			}
		}


		//! Deletes the files, keeping the directories; recursive also empties the subdirectories.
		public void DeleteAllFilesInDirectory(string directory, bool recursive)
		{
			if (!Directory.Exists(directory))
				return;

			// AllDirectories also lists the files in nested subdirectories; a failed delete is
			// logged inside the loop, so the remaining files are still tried.
			foreach (string file in Directory.GetFiles(directory, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
			{
				try
				{
					File.Delete(file);
				}
				catch (Exception e)
				{
					Debug.LogError(TAG + "Failed to delete " + file + ": " + e.Message);
				}
			}
		}
		#endregion


		#region Private / Instance Methods
		private static void CreateDirectoryOf(string path)
		{
			string directory = Path.GetDirectoryName(path);
			// For a bare file name such as "save.json", GetDirectoryName returns an empty string,
			// so no directory is created and the path is resolved against the working directory.
			if (!directory.IsEmptyOrNull())
				Directory.CreateDirectory(directory);
		}
		#endregion
	}
}
