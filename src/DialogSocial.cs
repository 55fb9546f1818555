using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The message dialog of the menus.
/// </summary>
public class DialogSocial : MonoBehaviour
{
    public static DialogSocial instance;
    public GameObject dialog;
    public Text message;

    void Awake()
    {
        instance = this;
    }

    public void ShowDialog(string text)
    {
        message.text = text;
        dialog.SetActive(true);
    }
}
