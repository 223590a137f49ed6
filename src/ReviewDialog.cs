/*
 * Two-button dialog: OnOpen fills the texts, stores one callback per button and resizes the box.
 * Each button closes the dialog before running its callback, which may be null.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ReviewDialog : MonoBehaviour
{
    public Text Comment;
    public Text ButtonL;
    public Text ButtonR;
    public RectTransform Box;

    private Action _OnLeftButton;
    private Action _OnRightButton;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void OnOpen(string comment, string left, string right, Action eventL, Action eventR)
    {
        gameObject.SetActive(true);
        Comment.text = comment;
        ButtonL.text = left;
        ButtonR.text = right;
        _OnLeftButton = eventL;
        _OnRightButton = eventR;
        // One step per 56 units of text height; for example, a preferred height of 170 gives 3
        // steps and a box 240 + 54 × 3 = 402 tall.
        int lineCount = (int)(Comment.preferredHeight / 56.0f);
        int newSize = 240 + 54 * lineCount;
        Vector2 vec = Box.sizeDelta;
        vec.y = newSize;
        Box.sizeDelta = vec;
     }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }

    public void OnLeftButton()
    {
        OnClose();
        if (_OnLeftButton != null)
        {
            _OnLeftButton();
        }
    }

    public void OnRightButton()
    {
        OnClose();
        if (_OnRightButton != null)
        {
            _OnRightButton();
        }
    }
}
