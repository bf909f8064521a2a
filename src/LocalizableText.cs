/*
 * Applies a locale-dependent font, size, line spacing and position to a Text. Start waits until
 * LocaleSettings reports a known locale, records the component's inspector values as defaults and
 * then applies the current locale. After that, Update reapplies them whenever the locale changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(RectTransform)), RequireComponent(typeof(Text))]
public class LocalizableText : MonoBehaviour {
	[System.Serializable]
	protected struct ChangeableFontProperty {
		public Locale locale;
		public int fontSize;
		public float lineSpacing;
		public float x;
		public float y;
	}

	[SerializeField] protected FontType type;
	[SerializeField] protected ChangeableFontProperty[] changeableFontProperties;

	protected int defaultFontSize;
	protected float defaultLineSpacing;
	protected float defaultXPosition;
	protected float defaultYPosition;
	protected Locale currentLocale;

	public IEnumerator Start() {
		currentLocale = Locale.Unknown;

		// Polls once per Coroutine.Skip(1u) step; until this loop ends, currentLocale stays
		// Unknown, which keeps Update inert.
		while(Settings<LocaleSettings>.Instance.Locale == Locale.Unknown) {
			yield return Coroutine.Skip(1u);
		}

		currentLocale = Settings<LocaleSettings>.Instance.Locale;
		defaultFontSize = GetComponent<Text>().fontSize;
		defaultLineSpacing = GetComponent<Text>().lineSpacing;
		defaultXPosition = GetComponent<RectTransform>().anchoredPosition.x;
		defaultYPosition = GetComponent<RectTransform>().anchoredPosition.y;
		UpdateTextFont();
	}

	public void Update() {
		if(currentLocale != Locale.Unknown) {
			if(currentLocale != Settings<LocaleSettings>.Instance.Locale) {
				currentLocale = Settings<LocaleSettings>.Instance.Locale;
				UpdateTextFont();
			}
		}
	}

	/// <summary>
	/// Starts from the recorded defaults, so a locale with no entry gets them back. If several
	/// entries share a locale, the last one in the array wins. The font always comes from
	/// GetLocaleFont for the locale and this component's font type.
	/// </summary>
	protected void UpdateTextFont() {
		var x = defaultXPosition;
		var y = defaultYPosition;
		var size = defaultFontSize;
		var space = defaultLineSpacing;
		var locale = Settings<LocaleSettings>.Instance.Locale;

		foreach(var changeableFont in changeableFontProperties) {
			if(changeableFont.locale == locale) {
				x = changeableFont.x;
				y = changeableFont.y;
				space = changeableFont.lineSpacing;
				size = changeableFont.fontSize;
			}
		}

		GetComponent<Text>().font = Settings<LocaleSettings>.Instance.GetLocaleFont(locale, type);
		GetComponent<Text>().fontSize = size;
		GetComponent<Text>().lineSpacing = space;
		GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
	}
}
