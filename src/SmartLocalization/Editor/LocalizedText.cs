/*
 * Keeps a UI Text set to LanguageManager's value for localizedKey: Start subscribes to language
 * changes and fills the text once, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
	{
		private Text textObject;

		public string localizedKey = "INSERT_KEY_HERE";

		private void Start()
		{
			textObject = GetComponent<Text>();

			LanguageManager languageManager = LanguageManager.Instance;
			languageManager.OnChangeLanguage += OnChangeLanguage;

			// Called directly because subscribing alone would leave the text unset until the
			// language next changes.
			OnChangeLanguage(languageManager);
		}

		private void OnDestroy()
		{
			if (LanguageManager.HasInstance)
			{
				LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
			}
		}

		private void OnChangeLanguage(LanguageManager languageManager)
		{
			textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
		}
	}
}
