/*
 * Shows a shop crate's name from GameResources when enabled, and on click passes itself to the
 * ShopPanel singleton.
 */
using UnityEngine;
using com.ootii.Messages;
using Newtonsoft.Json.Linq;

public class ShopItemButton : MonoBehaviour
{
    public string crateId;
    public UISprite iconSprite;
    public UILabel nameLabel;

    void OnEnable()
    {
        JObject crate = GameResources.GetShopItem(crateId);
        nameLabel.text = crate.Value<string>("name");
    }

    void OnClick()
    {
        SceneSingleton<ShopPanel>.Instance.Select(this);
    }
}
