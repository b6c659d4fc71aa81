/*
 * Shows three lock sprites for a contended item, dimming one more lock for each used chance and
 * lighting one white when the item is unlocked.
 */
using UnityEngine;

public class StashItemLockCounter : MonoBehaviour
{

    public UISprite[] lockSprites;

    public void ShowChancesLeft(ContendedItem ci)
    {
        gameObject.Show();

        for (int i = 0; i < 3; i++)
        {
            UISprite l = lockSprites[i];
            l.color = new Color(0.35f, 0.35f, 0.35f);
        }

        // With chancesLeft 2, only lock 0 is darkened; with 0, all three are.
        if (ci.chancesLeft <= 2)
        {
            lockSprites[0].color = new Color(0.15f, 0.15f, 0.15f);
        }

        if (ci.chancesLeft <= 1)
        {
            lockSprites[1].color = new Color(0.15f, 0.15f, 0.15f);
        }

        if (ci.chancesLeft <= 0)
        {
            lockSprites[2].color = new Color(0.15f, 0.15f, 0.15f);
        }

        if (ci.status == "unlocked")
        {
            // For an unlocked item with chancesLeft 1, lock 3 - 1 = 2 turns white.
            lockSprites[3 - ci.chancesLeft].color = new Color(1f, 1f, 1f);
        }
    }

    public void Hide()
    {
        gameObject.Hide();
    }


}
