/*
 * Toggles a Text between two configured strings. Start shows defaultText, and each TextChange call
 * flips isChanged and shows the matching string. The first call after Start shows changedText, and
 * a second call restores the default.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// テキストを切り替えるクラス(ボタンUIッ使用)
/// </summary>
public class TextChanger : MonoBehaviour
{
    [SerializeField]
    private Text                useText;

    [SerializeField]
    private string              defaultText;

    [SerializeField]
    private string              changedText;

    /// <summary>
    /// ボタンを押したかどうかの判定用のFlag
    /// </summary>
    private bool                isChanged;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Start()
    {
        useText.text = defaultText;
    }

    /// <summary>
    /// テキストを切り替えます。
    /// </summary>
    public void TextChange()
    {
        if (!isChanged)
        {
            isChanged = true;
            useText.text = changedText;
        }
        else
        {
            isChanged = false;
            useText.text = defaultText;
        }
    }
}
