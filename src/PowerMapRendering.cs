using System.Runtime.InteropServices;
using Shader;
using UnityEngine;

/// <summary>
/// ComputeShaderを仲介して整数出力から分布図を作るクラス
/// </summary>
public class PowerMapRendering : MonoBehaviour
{
    /// <summary>
    /// マテリアルのシェーダーのtex名
    /// </summary>
    [SerializeField]
    private string m_texPropertyName = "_MainTex";

    /// <summary>
    /// 色の切り替わり境界
    /// </summary>
    [SerializeField]
    private float m_cutOffValue = 0.1f;

    [SerializeField]
    private ComputeShader m_shaderSource;

    [SerializeField]
    private Texture m_colorMapTexSource;

    [SerializeField]
    private MeshRenderer m_planeRenderer;

    /// <summary>
    /// 分割数　横
    /// </summary>
    [SerializeField]
    private int m_width = 55;

    /// <summary>
    /// 分割数　縦
    /// </summary>
    [SerializeField]
    private int m_height = 55;

    /// <summary>
    /// シェーダー内部の処理関数ID
    /// </summary>
    private int m_shaderKernelId;

    /// <summary>
    /// ComputeShader本体
    /// </summary>
    private ComputeShader m_shaderInstance;

    /// <summary>
    /// ComputeShaderに送る配列についてのバッファ
    /// </summary>
    private ComputeBuffer m_shaderBuffer;

    /// <summary>
    /// ComputeShaderの処理結果を受け取るRenderTexture
    /// </summary>
    private RenderTexture m_resultRenderText;

    private void Start()
    {

        // One float per mesh cell; the shader is dispatched with the same width and height, so
        // arrays passed to UpdatePowerMap must hold exactly width x height values.
        int bufferSize = m_width * m_height;
        // A copy of the shader is made so each plane keeps its own constants and buffer without
        // overwriting other planes that share the source.
        m_shaderInstance = Instantiate(m_shaderSource);
        m_shaderKernelId = m_shaderInstance.FindKernel(ShaderProperty.KERNEL);
        m_shaderBuffer = new ComputeBuffer(bufferSize, Marshal.SizeOf(typeof(float)));
        m_resultRenderText = new RenderTexture(m_width, m_height, 0, RenderTextureFormat.ARGB32);
        // Random write must be enabled before Create so the compute kernel can write the result
        // texture.
        m_resultRenderText.enableRandomWrite = true;
        m_resultRenderText.Create();

        //定数値送る
        m_shaderInstance.SetTexture(m_shaderKernelId, ShaderProperty.COLOR_MAP_TEXT, m_colorMapTexSource);
        m_shaderInstance.SetInt(ShaderProperty.COLOR_MAP_TEXT_WIDTH, m_colorMapTexSource.width);
        m_shaderInstance.SetFloat(ShaderProperty.CUT_OFF_VALUE, m_cutOffValue);
        m_shaderInstance.SetInt(ShaderProperty.RESOLUTION_X, m_width);
        m_shaderInstance.SetInt(ShaderProperty.RESOLUTION_Y, m_height);
        m_shaderInstance.SetTexture(m_shaderKernelId, ShaderProperty.RESULT_TEXT, m_resultRenderText);
    }

    /// <summary>
    /// 分布図の送信
    /// </summary>
    /// <param name="powerMap"></param>
    public void UpdatePowerMap(float[] powerMap)
    {
        m_shaderBuffer.SetData(powerMap);
        m_shaderInstance.SetBuffer(m_shaderKernelId, ShaderProperty.VALUE_BUFFER, m_shaderBuffer);
        // Thread groups equal to width by height; with the default 55 x 55 that is 3025 groups.
        m_shaderInstance.Dispatch(m_shaderKernelId, m_width, m_height, 1);
        m_planeRenderer.material.SetTexture(m_texPropertyName, m_resultRenderText);
    }


    private void OnDestroy()
    {
        // Released with the plane, not when it is disabled, because Start runs once and would not
        // make them again on a re-enable.
        m_shaderBuffer.Release();
        m_resultRenderText.Release();
        Destroy(m_shaderInstance);
    }
}
