/*
 * A single shared modal dialog with a title, a description and confirm/cancel buttons that reports
 * the user's choice through a callback. Open fills the texts and stores the callback, Close
 * reports false, and Confirm reports true.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class PopupModule : MonoBehaviour
{
    public static PopupModule instance;

    public Text titleText;
    public Text descriptionText;
    public Text confirmButtonText;
    public Text cancelButtonText;
    public GameObject cancelButton;

    /// <summary>
    /// Holds the callback from the latest Open; a new Open replaces it.
    /// </summary>
    public Action<bool> Callback;

    public Animator animator;

    private void Awake()
    {
        instance = this;
    }

    public async void Open(bool required, string title, string description, string confirmButtonName, string cancelButtonName, Action<bool> Callback)
    {
        Debug.Log($"[Popup] Displaying popup: {required}, {title}, {description}, confirm: {confirmButtonName}, cancel: {cancelButtonName}");

        // A required popup hides the cancel button, so the user can only confirm.
        if (required)
        {
            descriptionText.text = description;
            cancelButton.SetActive(false);
        }
        else
        {
            cancelButton.SetActive(true);
        }

        this.Callback = Callback;

        cancelButtonText.text = cancelButtonName;
        confirmButtonText.text = confirmButtonName;
        titleText.text = title;
        descriptionText.text = description;

        // Horrible method to force an overflowing text to reset
        descriptionText.gameObject.SetActive(false);
        animator.SetBool("Show", true);
        // The description comes back 100 ms after the show animation starts; the method returns to
        // its caller before that.
        await Task.Delay(100);
        descriptionText.gameObject.SetActive(true);
    }

    public void Close()
    {
        animator.SetBool("Show", false);
        // Closing directly, such as through the cancel button, reports false to the stored
        // callback.
        Callback?.Invoke(false);
    }

    /// <summary>
    /// Confirm invokes the callback with true only; the callback is dropped before Close.
    /// </summary>
    public void Confirm()
    {
        Callback?.Invoke(true);
        Callback = null;
        instance.Close();
    }
}
