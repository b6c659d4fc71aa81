/*
 * Shows energy, coins and gems from UserData. The values are refreshed whenever the counter is
 * enabled and on every "UpdateCurrency" message, such as the one RewardPanel sends for each item.
 * Show and Hide slide the row of counters between local y 10 and y 80 over 0.3 seconds.
 */
using UnityEngine;
using DG.Tweening;
using com.ootii.Messages;

public class ResourcesCounter : MonoBehaviour 
{
    public UILabel energyLabel;
    public UILabel coinLabel;
    public UILabel gemLabel;

    public Transform gridTransform;

    void OnEnable()
    {
        MessageDispatcher.AddListener("UpdateCurrency", this.OnSpendCurrency);
        Refresh();
    }

    void OnDisable()
    {
        MessageDispatcher.RemoveListener("UpdateCurrency", this.OnSpendCurrency);
    }

    void OnSpendCurrency(IMessage message) 
    {
        this.Refresh();
    }

    void Refresh()
    {
        // Energy is always shown out of a fixed 5.
        this.energyLabel.text = string.Format("{0}/5", UserData.Energy);
        this.coinLabel.text = string.Format("{0}", UserData.Coins);
        this.gemLabel.text = string.Format("{0}", UserData.Gems );    
    }

    public void Show()
    {
        this.gridTransform.DOLocalMoveY(10f, 0.3f);
    }

    public void Hide()
    {
        this.gridTransform.DOLocalMoveY(80f, 0.3f);
    }
}
