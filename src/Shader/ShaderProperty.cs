/*
 * Holds the compute shader's kernel name and property names as string constants, so every user
 * refers to the shader by one shared spelling. Each value must match the name in the shader text
 * exactly, or a lookup by that name will not find it.
 */
namespace Shader
{
    /// <summary>
    /// コンピュートシェーダに関する名称（カーネル名，変数名）を保持するクラス
    /// </summary>
    public class ShaderProperty
    {
        /// <summary>
        /// Only KERNEL names a kernel; every other constant names a shader property.
        /// </summary>
        public const string KERNEL              = "GetColorMapTex";                   // カーネル名
        public const string COLOR_MAP_TEXT      = "_ColorMapTex";                     // テクスチャ（変換テクスチャ）
        public const string COLOR_MAP_TEXT_WIDTH= "_ColorMapTexWidth";                // テクスチャの横幅
        public const string CUT_OFF_VALUE       = "_CutOffValue";                     // カットオフする値
        public const string RESOLUTION_X        = "_ResolutionX";                     // テクスチャを生成するサイズ（幅）
        public const string RESOLUTION_Y        = "_ResolutionY";                     // テクスチャを生成するサイズ（高さ）
        public const string RESULT_TEXT         = "_ResultTex";                       // テクスチャ（計算結果保存テクスチャ）
        public const string VALUE_BUFFER        = "_ValueBuffer";                     // 変数値バッファ
    }
}
