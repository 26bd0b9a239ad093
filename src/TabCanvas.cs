/*
 * Pairs a tab index with its button and canvas. The values are set once in the constructor and
 * exposed only through getters, which the group reads to compare and restyle.
 */
using UnityEngine;
using UnityEngine.UI;

// TabButtonが管理するタブキャンバスのクラス
public class TabCanvas
{
    private int index;
    private Button button;
    private Canvas canvas;
    #region properties
    public int Index
    {
        get { return index; }
    }

    public Button Button
    {
        get { return button; }
    }

    public Canvas Canvas
    {
        get { return canvas; }
    }
    #endregion

    public TabCanvas(int index, Button button, Canvas canvas)
    {
        this.index = index;
        this.button = button;
        this.canvas = canvas;
    }

}
