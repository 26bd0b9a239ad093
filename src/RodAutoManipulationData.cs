using UnityEngine;

/// <summary>
/// 制御棒の自動操作でのパラメータを保持するクラス
/// </summary>
[CreateAssetMenuAttribute]
public class RodAutoManipulationData : ScriptableObject
{
    /// <summary>
    /// 時系列での棒位置コントロールパラメータ
    /// </summary>
    public float[] m_timeSeriesRodPositions;
}
