/*
 * A lock selection button that shows the sprite for its colour, greys itself out when disabled,
 * and broadcasts a SelectLock message with its colour when clicked.
 */
using UnityEngine;
using com.ootii.Messages;

public class LockButton : MonoBehaviour
{
    public MSLockColor lockColor;
    public UISprite lockSprite;
    public UIButton button;

    public void SetColor(MSLockColor lockColor)
    {
        this.lockColor = lockColor;
        // The sprite name is "Lock" followed by the enum value's name.
        lockSprite.spriteName = "Lock" + lockColor;
    }

    public void Enable()
    {
        lockSprite.color = Color.white;
        button.isEnabled = true;
    }

    public void Disable()
    {
        // Half-grey tint marks the button as unusable alongside disabling it.
        lockSprite.color = new Color(.5f, .5f, .5f);
        button.isEnabled = false;
    }

    public void OnClick()
    {
        MessageDispatcher.SendMessage(this, "SelectLock", lockColor, -1f);
    }
}
