using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Text shown in the current language. The text is set from locale_key whenever the object is
/// enabled; screens that change the language or fill placeholders such as %X% set it again
/// through their own RefreshTexts, which read text and locale_key.
/// </summary>
public class LocaleTextGUI : MonoBehaviour {

	public Text text;
	public string locale_key;

	void OnEnable()
	{
		if (text == null)
			text = GetComponent<Text>();

		LocalizationManager localizationManager = null;
		DataManager dataManager = DataManager.GetInstance();
		if (dataManager != null)
			localizationManager = dataManager.getLocalizationManager();
		if (localizationManager == null)
			localizationManager = FindObjectOfType<LocalizationManager>();

		if (text != null && localizationManager != null && !string.IsNullOrEmpty(locale_key))
			text.text = localizationManager.GetText(locale_key);
	}
}
