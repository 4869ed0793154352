/*
 * Sets the localization language to the name held in _Language when it is known, then has the
 * coins script update its language.
 */
namespace I2.Loc
{
	[UnityEngine.AddComponentMenu("I2/Localization/SetLanguage Button")]
	public class SetLanguage : UnityEngine.MonoBehaviour
	{
		public string _Language;

		void OnClick()       { ApplyLanguage(); }
		public void ApplyLanguage()
		{
			// If the name is not found, neither the current language nor the coins script is
			// changed.
			if (LocalizationManager.HasLanguage (_Language, true, true, true)) {
				LocalizationManager.CurrentLanguage = _Language;
                CoinsPickedDuringGameplayScript.instance.UpdateLanguage();
            }
		}
	}
}
