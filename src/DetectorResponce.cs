/*
 * Applies inverse point kinetics to a single detector signal. InitPrecursorDensities seeds one
 * precursor density per delayed group from a steady-state value. Each CalcInverseKinetics call
 * then advances those densities by one Dt and turns the change in signal and precursors into a
 * reactivity output. CalcDetectorReaction forms the signal by weighting fast and thermal flux with
 * fixed cross sections. KineticsParam has to be set before the first call.
 */
using UnityEngine;

/// <summary>
/// 計算パラメータの保持、検出器応答の計算、検出器応答を考慮した逆時間後はを行うクラス
/// </summary>
public class DetectorResponce
{
	// 1つ前の時間ステップでの全核分裂率(中性子フラックスで代用)
	private double prevFlux;
	// 先行核密度
	private double[] precursorDensities;
	// 検出器応答について
	private double fastXs = 5.377e-07 ;// 中性子断面積(U235で固定.第2回演習より)
	private double thermalXs = 9.494e-07 ;// 熱中性子断面積(U235で固定.第2回演習より)

	public PointKineticsParam KineticsParam { get; set; }

	#region MainMethod
	/// <summary>
	/// 逆時間方程式テーブルの初期化
	/// </summary>
	/// <param name="flux">定常状態の全フラックス</param>
	public void InitPrecursorDensities(double flux)
	{
		// 先行核密度を計算
		prevFlux = flux;
		precursorDensities = new double[KineticsParam.BetaList.Count];
		for (int i = 0; i < KineticsParam.BetaList.Count; i++)
		{
			// Steady state gives beta_i / lambda_i / Lambda * flux. For example, beta 0.0002,
			// lambda 0.1, Lambda 1e-5 and flux 1 give 200.
			precursorDensities[i] = KineticsParam.BetaList[i] /
				KineticsParam.SmallLambdaList[i] / KineticsParam.LargeLambda * flux;
		}
	}

	/// <summary>
	/// 先行核密度の更新
	/// </summary>
	/// <param name="flux"></param>
	private void UpdatePrecursorDensities(double flux)
	{
		for (int i = 0; i < precursorDensities.Length; i++)
		{
			// Exact exponential decay over Dt, with the source term taken as constant through the
			// step.
			double exp = Mathf.Exp(-KineticsParam.SmallLambdaList[i] * KineticsParam.Dt);
			precursorDensities[i] = precursorDensities[i] * exp +
				(1 - exp) / KineticsParam.SmallLambdaList[i] *
				KineticsParam.BetaList[i] / KineticsParam.LargeLambda * flux;
		}
	}

	/// <summary>
	/// 逆時間方程式の計算
	/// </summary>
	/// <param name="flux">着目時刻での全核分裂率(中性子フラックスで代用)</param>
	/// <returns>着目時刻での検出器応答/整数出力(m_beta・m_Lambdaが計算機固定値の場合は出力=反応度)</returns>
	public double CalcInverseKinetics(double flux)
	{
		// The old densities are copied first because the update overwrites them in place, and the
		// output needs the difference.
		double[] prevPrecursor = new double[precursorDensities.Length];
		for (int i = 0; i < prevPrecursor.Length; i++)
		{
			prevPrecursor[i] = precursorDensities[i];
		}

		UpdatePrecursorDensities(flux);

		// The output is Lambda/flux times the rate of change over Dt of the signal, plus the same
		// for every precursor group.
		double inverseOut = KineticsParam.LargeLambda / flux * (flux - prevFlux) / KineticsParam.Dt;
		for (int i = 0; i < precursorDensities.Length; i++)
		{
			inverseOut += KineticsParam.LargeLambda / flux * (precursorDensities[i] - prevPrecursor[i]) / KineticsParam.Dt;
		}

		prevFlux = flux;

		// fによる規格化は行わない
		//整数出力  (dk / k)
		return inverseOut;
	}

    public double CalcDetectorReaction(double fastflux,double thermalflux)
    {
        return fastflux * fastXs + thermalflux * thermalXs;
    }
    #endregion
}
