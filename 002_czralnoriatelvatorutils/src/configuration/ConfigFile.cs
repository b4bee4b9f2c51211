/*
 * Loads and saves a flat text file of "key = value" lines, and exposes it as a tree of
 * dot-separated keys held in a ConfigFileContents. Read finds the file in the user's home config
 * folder, in the shared folder, or takes the name as a full path. It always returns an instance,
 * which is empty if no file could be loaded. Reads, writes, removals and listings are forwarded to
 * the contents object, which tracks whether anything changed. Save turns that tree back into lines
 * and writes them to the chosen location, by default the one given to Read.
 */
using System.IO;
using System;
using System.Collections.Generic;

namespace cz.ralnoria.telvator.utils.configuration
{
	public class ConfigFile
	{
		private const string configDirNoDot = "telvator";
		/// <summary>
		/// The dotted folder name is combined with the user profile, or with the all-users profile
		/// on Windows. The Unix shared folder is a fixed path instead.
		/// </summary>
		private const string configDir = "." + configDirNoDot;

		/// <summary>
		/// Separates the parts of a key path.
		/// </summary>
		public const string PathSeparator = ".";
	
		/// <summary>
		/// Holds the parsed tree for the lifetime of this object; loading refills it through Init
		/// rather than replacing it.
		/// </summary>
		private readonly ConfigFileContents contents;

		private readonly string fileName;
		private readonly ConfigFileLocation location;
	
		private ConfigFile(string fileName, ConfigFileLocation location)
		{
			this.fileName = fileName;
			this.location = location;
			contents = new ConfigFileContents();
		}
	
		/// <summary>
		/// Example: "a.b = x" gives key "a.b" and value "x". Lines such as "=x" or "a=", and lines
		/// without '=', are skipped.
		/// </summary>
		private static Dictionary<string, string> ReadEntries(StreamReader sre)
		{
			Dictionary<string, string> entries = new Dictionary<string, string>();
			String line;
			while ((line = sre.ReadLine()) != null)
			{
				int index = line.IndexOf('=');
				// index >= 1 rejects an empty key, and the second test rejects a line that ends in
				// '='.
				if (index >= 1 && index != line.Length - 1)
				{
					String key = line.Substring(0, index).Trim();
					String val = line.Substring(index + 1);
					// Only one leading space is removed, matching the " = " that Save writes, so
					// any further leading spaces stay part of the value.
					if (val.StartsWith(" "))
					{
						if (val.Length > 0)
							val = val.Substring(1);
					}
	
					// A repeated key does not throw; the last occurrence in the file wins.
					if (entries.ContainsKey(key))
						entries[key] = val;
					else
						entries.Add(key, val);
				}
			}
			return entries;
		}
	
		private void LoadFile(String path)
		{
			Dictionary<string, string> entries;
			using (StreamReader sre = File.OpenText(path))
			{
				entries = ReadEntries(sre);
			}
	
			// Init rebuilds the tree and clears Changed, so a fresh load is not reported as
			// modified.
			contents.Init(entries);
		}
	
		private static String GetCommonConfigDir()
		{
            switch (TelvaTorEnvironment.Platform)
            {
                case TelvaTorPlatform.WINDOWS:
                    String allUsersProfile = Environment.GetEnvironmentVariable("ALLUSERSPROFILE");
                    // A null result means this location is unavailable, and callers skip it.
                    if (allUsersProfile == null) return null;
                    return Path.Combine(allUsersProfile, configDir);
                case TelvaTorPlatform.UNIX:
                    return "/opt/TelvaTor";
                default:
                    return null;
            }
		}
	
		private static String GetUserHomeConfigDir()
		{
            switch (TelvaTorEnvironment.Platform)
            {
                case TelvaTorPlatform.WINDOWS:
                        String userProfileDir = Environment.GetEnvironmentVariable("USERPROFILE");
                        if (userProfileDir == null)
                            return null;
                        return Path.Combine(userProfileDir, configDir);
                case TelvaTorPlatform.UNIX:
                        String homeDir = Environment.GetEnvironmentVariable("HOME");
                        if (homeDir == null)
                            return null;
                        return Path.Combine(homeDir, configDir);
                default:
                        return null;
            }
		}
	
		private static ConfigFile TryRead(String fullPath, String cfFileName,
				ConfigFileLocation cfLocation)
		{
			// A missing file gives null without an exception, so the caller can fall through to
			// the next location.
			if (!File.Exists(fullPath))
				return null;
	
			ConfigFile cf = new ConfigFile(cfFileName, cfLocation);

			try
			{
				cf.LoadFile(fullPath);
				return cf;
			}
			catch(Exception)
			{
				return null;
			}
		}
	
		private static ConfigFile TryRead(String fileName, ConfigFileLocation location)
		{
			String userHome = GetUserHomeConfigDir();
			String common = GetCommonConfigDir();
	
			ConfigFile cf;
			switch (location)
			{
				case ConfigFileLocation.FileNameIsAbsolutePath:
					return TryRead(fileName, fileName, location);
				case ConfigFileLocation.CurrentUserOnly:
					if (userHome == null)
						return null;
					return TryRead(Path.Combine(userHome, fileName), fileName,
							location);
				case ConfigFileLocation.AllUsersOnly:
					if (common == null)
						return null;
					return TryRead(Path.Combine(common, fileName), fileName,
							location);
				// The user's file is tried first; the shared file is read only if that gave null.
				case ConfigFileLocation.CurrentUserOrAllUsers:
					cf = null;
					if (userHome != null)
					{
						cf = TryRead(Path.Combine(userHome, fileName), fileName,
								location);
					}
					if (cf == null && common != null)
					{
						cf = TryRead(Path.Combine(common, fileName), fileName,
								location);
					}
					return cf;
			}
			return null;
		}
	
		public static ConfigFile Read(String fileName, ConfigFileLocation location)
		{
			ConfigFile cf = TryRead(fileName, location);
	
			// Never returns null. The fresh empty instance keeps the name and location, so a later
			// Save() writes to the same place it would have been read from.
			if (cf == null)
				cf = new ConfigFile(fileName, location);
	
			return cf;
		}
	
		private static bool EntriesMatchFile(Dictionary<string, string> serialized,
				string fileToLookIn)
		{
			if (!File.Exists(fileToLookIn))
				return false;
	
			using (StreamReader sre = File.OpenText(fileToLookIn))
			{
				Dictionary<string, string> entries = ReadEntries(sre);
	
				// The file matches only when it has the same key set and every value is equal as a
				// string; order is ignored.
				if (serialized.Keys.Count != entries.Keys.Count)
					return false;
	
				foreach(string key in serialized.Keys)
					if (!entries.ContainsKey(key) || entries[key] != serialized[key])
						return false;
	
				return true;
			}
		}
	
		private static void Save(Dictionary<string, string> serialized, String directory, String fileName)
		{
			// An empty directory means fileName is used as given, which is the absolute-path case.
			String fullFilePath = directory.Length > 0 ? Path.Combine(directory, fileName) : fileName;

			if (directory.Length > 0 && !Directory.Exists(directory))
				Directory.CreateDirectory(directory);

			// Write errors are swallowed, so a failed save gives no sign to the caller.
			try
			{
				// File.CreateText truncates any existing file, so afterwards the file holds
				// exactly the current entries.
				using (StreamWriter wr = File.CreateText(fullFilePath))
				{
					foreach (KeyValuePair<string, string> pair in serialized)
						wr.WriteLine(pair.Key + " = " + pair.Value);
				}
			}
			catch (Exception)
			{
				// don't crash
			}
		}
	
		public void Save(ConfigFileLocation saveLoc)
		{
		        Dictionary<string, string> serialized = contents.SerializeEntries();
	
		        String userHome = GetUserHomeConfigDir();
		        String common = GetCommonConfigDir();
	
		        switch (saveLoc)
		        {
		            case ConfigFileLocation.FileNameIsAbsolutePath:
		                    Save(serialized, "", fileName);
		                    break;
		            case ConfigFileLocation.CurrentUserOnly:
		                    if (userHome != null)
		                        Save(serialized, userHome, fileName);
		                    break;
		            case ConfigFileLocation.AllUsersOnly:
		                    if (common != null)
		                        Save(serialized, common, fileName);
		                    break;
		            case ConfigFileLocation.CurrentUserOrAllUsers:
		                    // An existing user file is always rewritten. Otherwise nothing is
		                    // written when the shared file already holds exactly these entries, so
		                    // a user copy is created only when the settings differ from the shared
		                    // ones.
		                    bool save = false;
		                    if (userHome != null && File.Exists(Path.Combine(userHome, fileName)))
		                        save = true;
		                    else if (common != null && EntriesMatchFile(serialized, Path.Combine(common, fileName)))
		                        save = false;
		                    else
		                        save = true;
	
		                    // Nothing is written when the variable for the user's folder is unset.
		                    if (save && userHome != null)
		                        Save(serialized, userHome, fileName);
		                    break;
		        }
		}
	
		public void Save()
		{
			this.Save(location);
		}
		
		public bool Empty
		{
			get { return contents.Empty; }
		}
	
		public void Insert(String path, String val)
		{
			contents.Insert(path, val);
		}
	
		public bool Changed
		{
			get { return contents.Changed; }
		}
	
		/// <summary>
		/// The getter returns null for a missing path; the setter creates any missing nodes along
		/// the path.
		/// </summary>
		public String this[String fullPath]
		{
			get { return contents[fullPath]; }
			set { contents[fullPath] = value;	}
		}
	
		public String[] GetSubNodesIfExists(String path)
		{
			return contents.GetSubNodesIfExists(path);
		}

		public String[] GetSubNodes(String path)
		{
			// Unlike GetSubNodesIfExists, a missing path gives an empty array rather than null.
			String[] childs = GetSubNodesIfExists(path);
			return childs != null ? childs : new string[0];
		}
	
		public void Remove(String path)
		{
			contents.Remove(path);
		}
	}
}
