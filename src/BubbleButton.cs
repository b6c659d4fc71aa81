/*
 * Speech-bubble button whose label text is set while showing it; Awake locates the child UIButton.
 */
using UnityEngine;
using com.ootii.Messages;

public class BubbleButton : MonoBehaviour
{
	public UIButton button;
	public UILabel label;

	void Awake()
	{
		button = this.GetComponentInChildren<UIButton>();
	}

	public void SetLabel(string value)
	{
		gameObject.Show();
		label.text = value;
	}

	public void Hide()
	{
		gameObject.Hide();
	}
}
