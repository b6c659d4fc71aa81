/*
 * Sends a "SelectAvatar" message with this button as data when pressed down.
 */
using UnityEngine;
using com.ootii.Messages;

public class AvatarSelectButton : MonoBehaviour 
{
	public MSAvatar avatar;

	void OnPress (bool isDown)
	{
		if (isDown) MessageDispatcher.SendMessage(this, "SelectAvatar", this, -1f);
	}
}
