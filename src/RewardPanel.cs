/*
 * Animates opening a loot crate and deals out its items as cards, granting each item as it
 * appears. Init(string) looks up the crate's sprite and name, generates its loot, and runs
 * DisplayCrate. That coroutine starts DisplayItems once the crate has burst open. Init(int) goes
 * straight to DisplayItems with whatever lootEntities already holds, and wires the accept button
 * to quit the battle match. OnAcceptAll removes the cards, hides the panel and starts a cloud
 * save.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using com.ootii.Messages;

public class RewardPanel : SceneSingleton<RewardPanel> 
{
    public string crateId;
    public List<MSLootEntity> lootEntities;

    public UIGrid grid;
    public UIProgressBar scrollBar;
    public UIScrollView scrollView;

    public UISprite crateSprite;
    public UIWidget barObject;
    public UIProgressBar unlockBar;
    public UISprite unlockBarSprite;
    public UILabel crateNameLabel;
    public List<GameObject> itemCards;
    public BubbleButton acceptButton;

    public ParticleSystem shakePS;
    public ParticleSystem openPS;

    public void Open()
    {
        UIPanelTransitions.ZoomInChildPanel(this.gameObject, 5);
    }

    public void Close()
    {
        SceneSingleton<MenuSceneController>.Instance.OpenMainMenu();
    }

    public void Init(int powerRating)
    {
        // The card list is reset on every Init; OnAcceptAll only destroys the card objects, not
        // the list.
        this.itemCards = new List<GameObject>();
        this.openPS.gameObject.SetActive(false);

        this.Open();
        
        this.StartCoroutine(this.DisplayItems());
        // The powerRating argument is unused, and lootEntities must already be filled before this
        // is called.
        EventDelegate.Set(this.acceptButton.button.onClick, SceneSingleton<BattleSceneController>.Instance.QuitMatch);
    }

    public void Init(string crateId)
    {
        this.itemCards = new List<GameObject>();
        this.openPS.gameObject.SetActive(false);

        this.Open();

        this.crateId = crateId;
        JObject data = GameResources.GetShopItem(crateId);
        this.crateSprite.spriteName = data.Value<string>("sprite");
        this.crateNameLabel.text = string.Format("Unlocking {0}", data.Value<string>("name"));
        this.lootEntities = LootGenerator.CreateCrateLoot(crateId);

        this.StartCoroutine(this.DisplayCrate());
    }

    void FixedUpdate()
    {
        // Adds a random tilt of up to 2 degrees each way on every physics step, which makes the
        // crate shake.
        this.crateSprite.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(-2f, 2f));
    }

    IEnumerator<WaitForSeconds> DisplayCrate()
    {
        this.unlockBarSprite.color = new Color(0, 1, 1);
        this.acceptButton.gameObject.SetActive(false);

        this.crateSprite.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        this.crateSprite.transform.DOScale(Vector3.one, 0.6f).SetEase(Ease.OutBack);

        this.unlockBar.value = 0;
        this.barObject.alpha = 0;
        this.shakePS.Play();

        AudioController.Play("opening_chest");

        // Timeline: the bar fades in at 0.3s, starts filling at 0.7s after its 0.1s delay, and is
        // full at 1.7s. It turns white at 1.6s and the crate bursts at 1.7s, so the waits below
        // must stay in step with these tween lengths.
        yield return new WaitForSeconds(0.3f);

        DOTween.To(()=> barObject.alpha, x=> barObject.alpha = x, 1, 0.3f).SetEase(Ease.Linear);  

        yield return new WaitForSeconds(0.3f);

        DOTween.To(()=> unlockBar.value, x=> unlockBar.value = x, 1, 1f).SetDelay(0.1f).SetEase(Ease.Linear);

        yield return new WaitForSeconds(1f);

        this.unlockBarSprite.color = Color.white;

        yield return new WaitForSeconds(0.1f);

        this.crateSprite.transform.DOScale(0, 0.1f).SetEase(Ease.InBack);
        DOTween.To(()=> barObject.alpha, x=> barObject.alpha = x, 0, 0.2f).SetEase(Ease.Linear);

        this.shakePS.Stop();
        this.openPS.gameObject.SetActive(true);
        this.openPS.Clear();
        this.openPS.Play();
        // Calls Open again so the panel's zoom transition plays once more with the burst.
        this.Open();

        yield return new WaitForSeconds(0.4f);

        this.StartCoroutine(this.DisplayItems());
    }

    IEnumerator<WaitForSeconds> DisplayItems()
    {
        acceptButton.SetLabel(string.Format("Accept All ({0})", lootEntities.Count));

        // The grid has 3 columns for 5 or more items, 2 columns for 3 or 4 items, and 1 column
        // otherwise.
        if (this.lootEntities.Count >= 5)
        {
            grid.maxPerLine = 3;

        }
        else if (this.lootEntities.Count >= 3)
        {
            grid.maxPerLine = 2;
        }
        else
        {
            grid.maxPerLine = 1;
        }

        foreach (MSLootEntity entity in this.lootEntities)
        {
            yield return new WaitForSeconds(0.4f);
            GameObject go = NGUITools.AddChild(grid.gameObject, (GameObject)Resources.Load("ItemCard"));
            go.GetComponent<ItemCard>().SetFromEntity(entity, true);

            // Each item goes to UserData as soon as its card appears, before the player presses
            // Accept.
            UserData.AddLootEntity(entity);

            this.itemCards.Add(go);
            MessageDispatcher.SendMessage("UpdateCurrency");

            grid.Reposition();

            // scroll down to show the new item
            if (this.itemCards.Count > 6 && this.itemCards.Count % 3 == 1)
            {
                DOTween.To(()=> scrollBar.value,
                           x=> scrollBar.value = x,
                           1, 0.4f);
            }
        }

        yield return new WaitForSeconds(0.5f);
        this.acceptButton.gameObject.SetActive(true);
    }

    public void OnAcceptAll()
    {
        int i = this.itemCards.Count;

        // Counts down from the last card, so every card in itemCards is destroyed.
        while (i-- > 0)
        {
            Destroy(this.itemCards[i]);
        }

        this.gameObject.SetActive(false);

        SceneSingleton<MenuSceneController>.Instance.overlayRect.
            SetDepthUnderPanel(SceneSingleton<MenuSceneController>.Instance.shopPanel.gameObject);

        // Saves to the cloud with a null callback, so nothing here waits on or reacts to the
        // result.
        SSService.CloudSave(null);
    }
}
