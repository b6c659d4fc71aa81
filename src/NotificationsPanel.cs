/*
 * Pops the panel in by scaling it from 95% to full size over 0.2 seconds, and closing returns to
 * the main menu.
 */
using UnityEngine;
using DG.Tweening;

public class NotificationsPanel : MonoBehaviour {

    public void Open()
    {
        gameObject.SetActive(true);

        transform.localScale = new Vector3(0.95f, 0.95f, 1f);
        transform.DOScale(Vector3.one, 0.2f);
    }

    public void Close()
    {
        SceneSingleton<MenuSceneController>.Instance.OpenMainMenu();
    }
}
