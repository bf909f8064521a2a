/*
 * Shows one battle hint at a time: either the combo group, with the combo count and its attack
 * multiplier, or one of three localized messages in the tips text. Each show method hides the
 * other element, and Hide clears both.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsRenderer : MonoBehaviour
{
	[SerializeField]
    private	GameObject	comboGroup;
	[SerializeField]
	private	RollingText	comboText;
	[SerializeField]
	private	RollingText	atkText;
	[SerializeField]
	private	Text		tipsText;

	private	BattleLogic	battleLogic;


	// Use this for initialization
	public void Start ()
    {
        // Looked up once here and used by ShowCombo for the multiplier.
        battleLogic = FindObjectOfType<BattleLogic>();

		Hide ();
	}

	public void ShowCombo (int combo)
	{
		this.comboGroup.transform.localScale = Vector3.one;

		this.comboGroup.SetActive (true);
		this.tipsText.gameObject.SetActive (false);

		this.comboText.gameObject.GetComponent<Text>().text = combo.ToString();
        // The rate is printed with one decimal, so a rate of 1.5 gives "ATK X 1.5".
        this.atkText.gameObject.GetComponent<Text>().text = "ATK X " + battleLogic.CountComboRate(combo).ToString("0.0");
	}

	public void WrongTempo ()
	{
        // Resets the whole object's scale, whereas ShowCombo resets only the combo group's scale.
        this.gameObject.transform.localScale = Vector3.one;

		this.comboGroup.SetActive (false);
		this.tipsText.gameObject.SetActive (true);

		this.tipsText.text = Settings<LocaleSettings>.Instance.ElementWrongTempo;
	}

	public void SingleTouch ()
	{
        this.gameObject.transform.localScale = Vector3.one;

        this.comboGroup.SetActive (false);
		this.tipsText.gameObject.SetActive (true);

		this.tipsText.text = Settings<LocaleSettings>.Instance.ElementSingleTouch;
	}

	public void CantBarrier ()
	{
        this.gameObject.transform.localScale = Vector3.one;

        this.comboGroup.SetActive (false);
		this.tipsText.gameObject.SetActive (true);

		this.tipsText.text = Settings<LocaleSettings>.Instance.ElementCantBarrier;
	}

	public void Hide ()
	{
		this.comboGroup.SetActive (false);
		this.tipsText.gameObject.SetActive (false);
	}
		
}
