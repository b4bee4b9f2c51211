/*
 * Holds configuration entries as a tree of ConfigEntry nodes under an unnamed root, where a key
 * such as "a.b.c" is a path of child names split on '.'. Insert creates missing nodes along the
 * path and sets the leaf value; Find walks the same path for reads and listings. Changed records
 * any node creation, value change or removal since construction or the last Init.
 */
using System;
using System.Collections.Generic;

namespace cz.ralnoria.telvator.utils.configuration
{
	/// <summary>
	/// Container for configuration file entries.
	/// 
	/// Thread-unsafe.
	/// </summary>
	internal class ConfigFileContents
	{
		private ConfigEntry root;
	
		public bool Changed { get; private set; }
	
		public ConfigFileContents()
		{
			root = new ConfigEntry();
			root.Value = "";
		}
	
		public void Init(Dictionary<string, string> entries)
		{
			if (root != null)
			{
				root = new ConfigEntry();
				root.Value = "";
			}
	
			foreach(KeyValuePair<string, string> kvp in entries)
				Insert(kvp.Key, kvp.Value);
	
			this.Changed = false;
		}
	
		private void SetChanged()
		{
			this.Changed = true;
		}
	
		private ConfigEntry Find(String fullPath)
		{
			if(fullPath == null || fullPath.Length == 0)
				return null;
	
			// Splitting "a.b" gives ["a","b"]; the walk ends with null at the first missing name.
			String[] names = fullPath.Split('.');
			ConfigEntry current = root;
			int i;
	
			for (i = 0; i < names.Length && current != null; i++)
			{
				current = current[names[i]];
			}
	
			return current;
		}
	
		public bool Empty {
			get { return root.SubEntries.Length == 0; }
		}
	
		public void Insert(String path, String val)
		{
			if(path == null || path.Length == 0)
				return;
	
			String[] names = path.Split('.');
			ConfigEntry current = root;
			int i;
			ConfigEntry child;
	
			for (i = 0; i < names.Length; i++)
			{
				child = current[names[i]];
				if(child == null)
				{
					child = current.Add(names[i]);
					SetChanged();
				}
				current = child;
			}
	
			// Example: Insert("a.b","x") on an empty tree adds "a" and "b" and sets Changed.
			// Repeating the same call adds nothing and leaves Changed as it was.
			if(current.Value != val)
			{
				SetChanged();
				current.Value = val;
			}
		}
	
		public Dictionary<string, string> SerializeEntries()
		{
			Dictionary<string, string> ret = new Dictionary<string, string>();
			root.Serialize("", ret);
			return ret;
		}

		public String this [String fullPath]
		{
			get
			{
				ConfigEntry entry = Find(fullPath);
				if(entry != null)
					return entry.Value;
				else
					return null;
			}
			set
			{
				Insert(fullPath, value);
			}
		}
	
		public String[] GetSubNodesIfExists(String path)
		{
			ConfigEntry search = Find(path);
			if(search == null)
				return null;
			else
				return search.SubEntries;
		}
	
		public void Remove(String path)
		{
			// The last '.' splits "a.b.c" into parent "a.b" and child "c", while a path with no
			// dot is removed from the root. Changed is set as soon as the parent is found.
			int i = path.LastIndexOf('.');
			if(i == -1)
			{
				root.Remove(path);
				SetChanged();
			}
			else
			{
				ConfigEntry parent = Find(path.Substring(0, i));
				if(parent != null)
				{
					parent.Remove(path.Substring(i + 1));
					SetChanged();
				}
			}
		}
	}
}
