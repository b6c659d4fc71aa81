/*
 * Each frame, sets the status label to an initializing message until InitSceneController reports
 * hasFbInit, then to a loading message.
 */
using UnityEngine;

public class BundleProgressPanel : MonoBehaviour
{
    public UILabel statusLabel;
    public UIProgressBar progressBar;

    void Update()
    {
        UpdateStatus ();
    }

    void UpdateStatus()
    {
        if (!SceneSingleton<InitSceneController>.Instance.hasFbInit) {
            statusLabel.text = "Initializing ...";
        } else {
            statusLabel.text = "Loading assets ...";
        }
    }
}
