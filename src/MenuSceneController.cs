/*
 * Switches between the menu scene's panels and starts a quick bot match. Most Open methods follow
 * the same order: hideAllPanels, then open the target panel, then move the shared overlay just
 * under it. That order matters because hideAllPanels also hides the overlay and turns off the
 * pedestal camera. The reward, comic and invite panels skip hideAllPanels, so they open on top of
 * whatever is already showing. OpenMainMenu is the only method that turns the pedestal camera back
 * on.
 */
using Photon;
using UnityEngine;
using com.ootii.Messages;

public class MenuSceneController : SceneSingleton<MenuSceneController> 
{
    public MenuPanel menuPanel;
    public BattlePanel battlePanel;
    public ResourcesCounter resCounter;
    public AvatarPanel avatarPanel;
    public QuestPanel questPanel;
    public ComicPanel comicPanel;
    public RoomPanel roomPanel;
    public InvitePanel invitesPanel;
    public RecordsPanel recordsPanel;
    public ShopPanel shopPanel;
    public SelectBotPanel botPanel;
    public RewardPanel rewardPanel;
    public StashPanel stashPanel;
    public TutorialPanel tutorialPanel;
    public UnlockPanel unlockPanel;
    public DeveloperPanel developerPanel;
    public GameInvitesPanel gameInvitesPanel;
    public DailyRewardPanel dailyRewardPanel;

    public OverlayRect overlayRect;

	protected void Start () 
    {
        // The first open skips hideAllPanels, so other panels keep their scene state and the
        // overlay is not repositioned.
        this.menuPanel.Open();            

        AudioController.StopMusic();
        AudioController.PlayMusic("menu_bgm");
	}

    public void OpenMainMenu()
    {
        hideAllPanels();
        menuPanel.Open();
        resCounter.Show();
        // The camera is turned on again after hideAllPanels turned it off, and no overlay depth is
        // set here.
        PedastalView.Instance.EnableCamera(true);
    }

    public void OpenBattleMenu()
    {
        // The battle menu is refused once the inventory has reached MaxInventorySize, and no panel
        // changes in that case.
        if (UserData.Items.Count >= UserData.MaxInventorySize)
        {
            PopupController.Instance.Notify("Notification", "Unable to start a battle as your inventory is full. You must discard some items first.", null, "Ok");
            return;
        }

        hideAllPanels();
        battlePanel.Open();
        overlayRect.SetDepthUnderPanel(this.battlePanel.gameObject);
    }

    public void OpenAvatarPanel()
    {
        hideAllPanels();
        avatarPanel.Open();
        overlayRect.SetDepthUnderPanel(this.avatarPanel.gameObject);
    }

    public void OpenRecordsPanel()
    {
        hideAllPanels();
        recordsPanel.Open();
        overlayRect.SetDepthUnderPanel(this.recordsPanel.gameObject);
    }
    
    public void OpenQuestPanel()
    {
        hideAllPanels();
        questPanel.Open();
        // Unlike most panels, the quest panel keeps the resource counter on screen.
        this.resCounter.Show();
        overlayRect.SetDepthUnderPanel(this.questPanel.gameObject);
    }

    public void OpenShopPanel()
    {
        hideAllPanels();
        shopPanel.Open();
        overlayRect.SetDepthUnderPanel(this.shopPanel.gameObject);
    }

    public void OpenTutorialPanel()
    {
        hideAllPanels();
        tutorialPanel.Open();
        // The tutorial and comic panels slide the resource counter away, and only OpenMainMenu and
        // OpenQuestPanel bring it back.
        this.resCounter.Hide();
        overlayRect.SetDepthUnderPanel(this.tutorialPanel.gameObject);
    }

    public void OpenBotsPanel()
    {
        hideAllPanels();
        botPanel.Open();
        overlayRect.SetDepthUnderPanel(this.botPanel.gameObject);
    }

    public void OpenRoomPanel()
    {
        hideAllPanels();
        roomPanel.Open();
        overlayRect.SetDepthUnderPanel(this.roomPanel.gameObject);
    }

    public void OpenRewardPanel(string crateId)
    {
        // The other panels stay visible, so the reward animation plays over the current screen,
        // usually the shop.
        this.rewardPanel.Init(crateId);
        overlayRect.SetDepthUnderPanel(this.rewardPanel.gameObject);
    }

    public void OpenComicPanel(int chapter)
    {
        this.comicPanel.Init(chapter);
        this.resCounter.Hide();
        overlayRect.SetDepthUnderPanel(this.comicPanel.gameObject);
    }

    public void OpenInvitePanel()
    {
        RoomPanel roomPanel = SceneSingleton<MenuSceneController>.Instance.roomPanel;
        // The room panel is made transparent rather than deactivated, so it keeps running
        // underneath; InvitePanel.Close sets its alpha back to 1.
        roomPanel.GetComponentInChildren<UIPanel>().alpha = 0f;

        invitesPanel.Open();

        SceneSingleton<MenuSceneController>.Instance.overlayRect.SetDepthUnderPanel(invitesPanel.gameObject);
    }

    public void OpenStashPanel()
    {
        hideAllPanels();
        stashPanel.Open();
        overlayRect.SetDepthUnderPanel(this.stashPanel.gameObject);
    }

    public void OpenDeveloperPanel()
    {
        hideAllPanels();
        developerPanel.Open();
        overlayRect.SetDepthUnderPanel(this.developerPanel.gameObject);
    }

    public void OpenGameInvitesPanel()
    {
        this.hideAllPanels();
        gameInvitesPanel.Open();
        overlayRect.SetDepthUnderPanel(this.gameInvitesPanel.gameObject);
    }

    public void OpenDailyRewardPanel()
    {
        this.hideAllPanels();
        dailyRewardPanel.Open();
        overlayRect.SetDepthUnderPanel(this.dailyRewardPanel.gameObject);
    }

    public void QuickMatch()
    {
        AudioController.Play("accept_battle");

        // Picks the bot room type and a random MSMap value, then loads the battle scene by the
        // integer value of MSScene.Battle.
        UserData.RoomType = MSRoomType.Bot;
        UserData.NextMap = ListExtensions.RandomEnumValue<MSMap>();
        Application.LoadLevel((int) MSScene.Battle);
    }

    void hideAllPanels()
    {
        // The menu panel is closed through its own Close method, while every other panel is
        // deactivated directly.
        overlayRect.Hide();
        this.menuPanel.Close();
        this.battlePanel.gameObject.Hide();
        this.avatarPanel.gameObject.Hide();
        this.comicPanel.gameObject.Hide();
        this.questPanel.gameObject.Hide();
        this.recordsPanel.gameObject.Hide();
        this.botPanel.gameObject.Hide();
        this.shopPanel.gameObject.Hide();
        this.roomPanel.gameObject.Hide();
        this.rewardPanel.gameObject.Hide();
        this.stashPanel.gameObject.Hide();
        this.tutorialPanel.gameObject.Hide();
        this.developerPanel.gameObject.Hide();
        this.gameInvitesPanel.gameObject.Hide();
        this.dailyRewardPanel.gameObject.Hide();
        // Every caller that wants the pedestal view back must re-enable the camera, as
        // OpenMainMenu does.
        PedastalView.Instance.EnableCamera(false);
    }


}
