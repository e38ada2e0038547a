/*
 * Steps a tutorial through a welcome panel and eight numbered panels, each with a GameObject and
 * an Animator whose isHidden bool shows or hides it. WelcomeView resets the sequence by
 * deactivating every numbered panel and showing the welcome one. Each later view hides the
 * previous panel's animator, then activates and shows the next. From SecondView on, each view also
 * destroys the panel from two steps back, so the views are meant to be called in order.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour {
	public Animator Welcome;
	public Animator First;
	public Animator Second;
	public Animator Third;
	public Animator Fourth;
	public Animator Fifth;
	public Animator Sixth;
	public Animator Seventh;
	public Animator Eigth;

	public GameObject WelcomeObject;
	public GameObject FirstObject;
	public GameObject SecondObject;
	public GameObject ThirdObject;
	public GameObject FourthObject;
	public GameObject FifthObject;
	public GameObject SixthObject;
	public GameObject SeventhObject;
	public GameObject EigthObject;

	/// <summary>
	/// Only the welcome panel is active after this, and the numbered panels are turned on one at a
	/// time by the views below.
	/// </summary>
	public void WelcomeView() {
		FirstObject.SetActive(false);
		SecondObject.SetActive(false);
		ThirdObject.SetActive(false);
		FourthObject.SetActive(false);
		FifthObject.SetActive(false);
		SixthObject.SetActive(false);
		SeventhObject.SetActive(false);
		EigthObject.SetActive(false);
		WelcomeObject.SetActive(true);

		Welcome.SetBool("isHidden", false);
	}

	public void FirstView() {
		Welcome.SetBool("isHidden", true);
		FirstObject.SetActive(true);
		First.SetBool("isHidden", false);
	}

	public void SecondView() {
		// The welcome panel was hidden in FirstView and is destroyed only now, one step later, so
		// it stays in place while its hidden state applies; each later view repeats this for the
		// panel two steps back.
		Destroy(WelcomeObject);

		First.SetBool("isHidden", true);
		SecondObject.SetActive(true);
		Second.SetBool("isHidden", false);
	}

	public void ThirdView() {
		Destroy(FirstObject);

		Second.SetBool("isHidden", true);
		ThirdObject.SetActive(true);
		Third.SetBool("isHidden", false);
	}

	public void FourthView() {
		Destroy(SecondObject);

		Third.SetBool("isHidden", true);
		FourthObject.SetActive(true);
		Fourth.SetBool("isHidden", false);
	}

	public void FifthView() {
		Destroy(ThirdObject);

		Fourth.SetBool("isHidden", true);
		FifthObject.SetActive(true);
		Fifth.SetBool("isHidden", false);
	}

	public void SixthView() {
		Destroy(FourthObject);

		Fifth.SetBool("isHidden", true);
		SixthObject.SetActive(true);
		Sixth.SetBool("isHidden", false);
	}

	public void SeventhView() {
		Destroy(FifthObject);

		Sixth.SetBool("isHidden", true);
		SeventhObject.SetActive(true);
		Seventh.SetBool("isHidden", false);
	}

	public void EightView() {
		Destroy(SixthObject);

		Seventh.SetBool("isHidden", true);
		EigthObject.SetActive(true);
		Eigth.SetBool("isHidden", false);
	}
}
