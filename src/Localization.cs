using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Texts by key in the current language, read from the table Resources/Localization.txt: one row
/// a key, then the English and the Italian text, separated by tabs ("\n" stands for a new line).
/// </summary>
public static class Localization
{
	public const string TablePath = "Localization";
	
	public static string language = "English";
	
	private static Dictionary<string, string[]> table;
	
	private static Dictionary<string, string[]> Table
	{
		get
		{
			if (table == null)
			{
				table = new Dictionary<string, string[]>();
				TextAsset asset = Resources.Load(TablePath) as TextAsset;
				if (asset != null)
				{
					foreach (string line in asset.text.Split('\n'))
					{
						string[] columns = line.TrimEnd('\r').Split('\t');
						if (columns.Length >= 3 && columns[0].Length > 0)
							table[columns[0]] = new string[] { columns[1].Replace("\\n", "\n"), columns[2].Replace("\\n", "\n") };
					}
				}
			}
			return table;
		}
	}
	
	/// <summary>
	/// A key with no row comes back as the key itself.
	/// </summary>
	public static string Get(string key)
	{
		string[] texts;
		if (key == null || !Table.TryGetValue(key, out texts))
			return key;
		return (language == "Italian") ? texts[1] : texts[0];
	}
}
