using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lives on the persistent boot object; other scripts reach it through
/// DataManager.getLocalizationManager(). Each language has one text file,
/// Resources/Languages/IDENTIFIER.txt (IDENTIFIER as in LanguageInformation.identifier), loaded as
/// a TextAsset. The file holds one entry a line, KEY=TEXT, split at the first '='; blank lines and
/// lines starting with '#' or "//" are skipped, and "\n" in a text becomes a line break.
/// </summary>
public class LocalizationManager : MonoBehaviour {

	private const string LANGUAGES_PATH = "Languages/";

	private Dictionary<string, string> texts = new Dictionary<string, string>();

	/// <summary>
	/// Loads the texts of the given language. A null language, or a language with no text file,
	/// leaves the current texts as they are.
	/// </summary>
	public void setCurrentLanguage(LanguageInformation lang)
	{
		if (lang == null)
			return;

		TextAsset languageFile = Resources.Load<TextAsset>(LANGUAGES_PATH + lang.identifier);
		if (languageFile == null)
		{
			Debug.LogWarning("No text file for language " + lang.identifier);
			return;
		}

		texts = ParseTexts(languageFile.text);
	}

	/// <summary>
	/// A key missing from the current language comes back unchanged, so names that are not keys
	/// (a character's full name, for example) are shown as they are.
	/// </summary>
	public string GetText(string key)
	{
		if (key == null)
			return string.Empty;

		string text;
		if (texts.TryGetValue(key.Trim(), out text))
			return text;

		return key;
	}

	private Dictionary<string, string> ParseTexts(string content)
	{
		Dictionary<string, string> parsedTexts = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(content))
			return parsedTexts;

		string[] lines = content.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].TrimEnd('\r');
			string trimmedLine = line.Trim();
			if (trimmedLine.Length == 0 || trimmedLine.StartsWith("#") || trimmedLine.StartsWith("//"))
				continue;

			int separatorIndex = line.IndexOf('=');
			if (separatorIndex <= 0)
				continue;

			string key = line.Substring(0, separatorIndex).Trim();
			string text = line.Substring(separatorIndex + 1).Replace("\\n", "\n");
			// A key given twice keeps its last text.
			parsedTexts[key] = text;
		}
		return parsedTexts;
	}
}
