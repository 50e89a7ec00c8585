/*
 * Keeps the sibling Text showing the language manager's value for localizedKey and refreshes it
 * each time the language changes.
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

		void Start()
		{
			textObject = GetComponent<Text>();

			var languageManager = LanguageManager.Instance;
			languageManager.OnChangeLanguage += OnChangeLanguage;

			// Called once at start so the text is filled before any change event arrives.
			OnChangeLanguage(languageManager);
		}

		void OnDestroy()
		{
			// The handler is only removed while a manager exists.
			if (LanguageManager.HasInstance)
			{
				LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
			}
		}

		void OnChangeLanguage(LanguageManager languageManager)
		{
			textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
		}
	}
}
