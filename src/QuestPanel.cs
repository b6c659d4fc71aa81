/*
 * Shows the quest chapters, unlocks the next one when its goal is met, and opens a chapter's
 * comic. Every time the panel is enabled, it checks the current quest's progress counter in
 * UserData. If the target is reached, it raises QuestsUnlocked by one and plays a sound. It then
 * enables one chapter button per unlocked quest and shows a lock over the rest. The close button
 * and the chapter buttons hand control back to MenuSceneController.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using DG.Tweening;

public class QuestPanel : MonoBehaviour {

    public UIButton closeButton;
    public UILabel infoLabel;
    public UIButton[] questButtons;
    public UISprite[] locks;

    void Start()
    {
        EventDelegate.Set(closeButton.onClick, Close);
    }

    public void Open()
    {
        // Unlike RecordsPanel.Open, there is no refresh here, because OnEnable already refreshes
        // whenever the panel becomes active.
        UIPanelTransitions.ZoomInChildPanel(this.gameObject, 2);
    }

    public void Close()
    {
        SceneSingleton<MenuSceneController>.Instance.OpenMainMenu();
    }

    void OnEnable()
    {
        refreshQuestButtons();
    }

    // chapter buttons
    public void ViewChapter1()
    {
        SceneSingleton<MenuSceneController>.Instance.OpenComicPanel(1);
    }

    public void ViewChapter2()
    {
        SceneSingleton<MenuSceneController>.Instance.OpenComicPanel(2);
    }

    public void ViewChapter3()
    {
        SceneSingleton<MenuSceneController>.Instance.OpenComicPanel(3);
    }

    public void ViewChapter4()
    {
        SceneSingleton<MenuSceneController>.Instance.OpenComicPanel(4);
    }

    void UnlockNextQuest()
    {
        AudioController.Play("unlock_comic");
        UserData.QuestsUnlocked++;
    }

    void refreshQuestButtons()
    {
        // check for newly unlocked quest
        int unlocked = UserData.QuestsUnlocked;

        // tutorial quest
        if (unlocked == 0)
        {
            int questCount = 10;
            this.infoLabel.text = string.Format("Next quest : Complete 10 buddy matches ({0}/{1})", UserData.NumBuddyMatchesPlayed, questCount);

            // For example, with 12 buddy matches played and quest 0 locked, the label reads
            // "(12/10)" and QuestsUnlocked becomes 1.
            if (UserData.NumBuddyMatchesPlayed >= questCount)
            {
                UnlockNextQuest();
            }
        }
        if (unlocked == 1)
        {
            int questCount = 20;
            this.infoLabel.text = string.Format("Next quest : Steal 20 items without opponent getting it back ({0}/{1})", UserData.NumEquipStolen, questCount);

            if (UserData.NumEquipStolen >= 20)
            {
                UnlockNextQuest();
            }
        }
        if (unlocked == 2)
        {
            int questCount = 40;
            this.infoLabel.text = string.Format("Next quest : Spend 40 gems ({0}/{1})", UserData.GemsSpent, questCount);

            if (UserData.GemsSpent >= 40)
            {
                UnlockNextQuest();
            }
        }
        if (unlocked == 3)
        {
            int questCount = 50;
            this.infoLabel.text = string.Format("Next quest : Complete 50 buddy matches ({0}/{1})", UserData.NumBuddyMatchesPlayed, questCount);

            if (UserData.NumBuddyMatchesPlayed >= 50)
            {
                UnlockNextQuest();
            }
        }
        else if (unlocked >= 4)
        {
            this.infoLabel.text = "All quests completed!";
        }

        for (int i = 0; i < questButtons.Length; i++)
        {
            // Reads the live value, so a quest unlocked above already enables its button. With
            // QuestsUnlocked at 2, buttons 0 and 1 are enabled and the locks from index 2 on are
            // shown.
            bool enabled = i < UserData.QuestsUnlocked;

            questButtons[i].isEnabled = enabled;
            // The locks array must be at least as long as questButtons.
            this.locks[i].gameObject.SetActive(!enabled);
        }
    }


}
