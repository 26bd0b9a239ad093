/*
 * A tab button sets itself up in Start. It labels itself from its index, finds the object tagged
 * TabButtonGroup, moves under it and registers its button and canvas there. It then asks the group
 * to bring tab 0 to the front. A click passes the button's own index back to the group. Every
 * button's Start resets the group to tab 0, so the first tab is shown once all buttons have
 * started.
 */
using UnityEngine;
using UnityEngine.UI;

// TabButtonが外部呼び出しで必要とするメソッド、メンバ。
public class TabButton : MonoBehaviour
{
    [SerializeField] private int buttonIndex;             // 自身のボタンインデックス。インデックスが小さい順にTextのタブ数値が1から順に割り当てられる。
    [SerializeField] private Canvas myCanvas;             // TabButtonと紐づけされるタブキャンバス
    [SerializeField] private Text myText;                 // 自身のインデックス値に対応したTextコンポーネント
    [SerializeField] private Button myButton;             // TabButton自身のボタンコンポーネント
    /// <summary>
    /// This is set only in Start, so OnClick works only after Start has run.
    /// </summary>
    private TabButtonGroup tabButtonGroup;                // TabButtonGroupクラスのインスタンスを参照するためのプロパティ

    #region properties
    public int ButtonIndex
    {
        get { return buttonIndex; }
        set { buttonIndex = value; }
    }
    #endregion
    
    #region methods
    private void Start()
    {
        // The label is one-based, so index 0 shows Tab1 and index 2 shows Tab3.
        myText.text = "Tab" + (buttonIndex + 1).ToString();

        // TabButtonGroupクラスのGameObjectを探索して、TabCanvasGroupプロパティに自身のボタンコンポーネントと、対応するキャンバスを登録する
        tabButtonGroup = GameObject.FindGameObjectWithTag("TabButtonGroup").GetComponent<TabButtonGroup>();
        gameObject.transform.SetParent(tabButtonGroup.transform);
        gameObject.transform.SetSiblingIndex(buttonIndex);  // Hierarchy上の自分のウィンドウを見やすい位置に移動
        // Registration adds one entry per button; two buttons with the same index would both be
        // shown together.
        tabButtonGroup.TabCanvasGroup.Add(new TabCanvas(buttonIndex, myButton, myCanvas));

        // 最初はボタンインデックスが0(1番目)のキャンバスを表示するように設定
        tabButtonGroup.SetTabCanvasOrder(0);
    }

    // ボタンが押されたら呼び出されるメソッド
    public void OnClick()
    {
        // TabButtonGroupのTabCanvasGroupを走査して、自身のボタンインデックスが一致するキャンバスを表示させるように設定する
        tabButtonGroup.SetTabCanvasOrder(buttonIndex);
    }
    #endregion
}
