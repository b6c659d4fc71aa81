/*
 * Binds a UIInput to UserData.Username: the saved name fills the field on enable, and every edit
 * is saved back.
 */
using UnityEngine;

public class UsernameInput : MonoBehaviour
{
    private UIInput _input;

    void Awake()
    {
        _input = GetComponent<UIInput>();
        EventDelegate.Set(_input.onChange, onChange);
    }

    void OnEnable()
    {
        _input.value = UserData.Username;
    }

    void onChange()
    {
        UserData.Username = _input.value;
    }
}
