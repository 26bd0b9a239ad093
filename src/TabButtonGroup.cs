/*
 * Keeps the registered tab canvases and switches between them. For a given index, every matching
 * entry is highlighted and sorted in front, and every other entry is reset. An index that matches
 * nothing leaves no tab in front.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 対応するタブキャンバスをTabCanvasGroupプロパティで保持する
public class TabButtonGroup : MonoBehaviour
{
    public List<TabCanvas> TabCanvasGroup { get; set; } = new List<TabCanvas>();

    #region methods
    // index値に対応したタブキャンバスを表示させるようにする
    public void SetTabCanvasOrder(int index)
    {
        foreach (var obj in TabCanvasGroup)
        {
            if (obj.Index == index)
            {
                // This is a light blue highlight: the 0–255 channels are scaled to 0–1, so 168/255
                // ≈ 0.66.
                obj.Button.image.color = new Color(168 / 255.0f, 206 / 255.0f, 255 / 255.0f);
                obj.Canvas.sortingOrder = 1;
            }
            else
            {
                obj.Button.image.color = Color.white;
                obj.Canvas.sortingOrder = 0;
            }
        }
    }
    #endregion
}
