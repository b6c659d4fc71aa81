/*
 * Shows the player's lifetime statistics as two side-by-side labels, with descriptions on the left
 * and values on the right. Line n of one label pairs with line n of the other. The text is rebuilt
 * only when Open is called, not when the object is re-enabled. Closing returns to the main menu.
 */
using UnityEngine;

public class RecordsPanel : MonoBehaviour {

    public UIButton closeButton;
    public UILabel labelField;
    public UILabel valueField;

    void Start()
    {
        EventDelegate.Set(closeButton.onClick, Close);
    }

    public void Open()
    {
        UIPanelTransitions.ZoomInChildPanel(this.gameObject, 2);

        Refresh();
    }

    public void Close()
    {
        SceneSingleton<MenuSceneController>.Instance.OpenMainMenu();
    }

    void Refresh()
    {
        // Both format strings have twelve placeholders, and the order of the arguments must match
        // the value list below.
        labelField.text = string.Format("{0}\n{1}\n{2}\n{3}\n{4}\n{5}\n{6}\n{7}\n{8}\n{9}\n{10}\n{11}",
                                         "Total number of bot matches played",
                                         "Total number of random matches played",
                                         "Total number of buddy matches played",
                                         "Total number of equipment stolen",
                                         "Lifetime victories", 
                                         "Number of victories as Nyke", 
                                         "Number of victories as Piper", 
                                         "Number of victories as Wreck", 
                                         "Number of victories as Obel", 
                                         "Highest damage output in one turn",
                                         "Credits spent", 
                                         "Gems spent");

        // Adding or moving a statistic means changing both lists in the same position, or labels
        // and values drift out of line.
        valueField.text = string.Format("{0}\n{1}\n{2}\n{3}\n{4}\n{5}\n{6}\n{7}\n{8}\n{9}\n{10}\n{11}",
                                         UserData.NumBotMatchesPlayed,
                                         UserData.NumRandomMatchesPlayed,
                                         UserData.NumBuddyMatchesPlayed,
                                         UserData.NumEquipStolen,
                                         UserData.NumWins, 
                                         UserData.NumWinsNyke, 
                                         UserData.NumWinsPiper, 
                                         UserData.NumWinsWreck,
                                         UserData.NumWinsObel,
                                         UserData.HighestDPS,
                                         UserData.CreditsSpent, 
                                         UserData.GemsSpent);
    }
}
