/*
 * Advances point-kinetics equations with delayed-neutron groups and an external source by one
 * implicit backward Euler step, and estimates reactivity back from counts by inverse kinetics. The
 * constructor precomputes per-group coefficients that depend only on Dt, β, λ and Λ.
 * CalcPointKinetics solves the new neutron count from the old count and old precursors, then
 * updates each group's precursors from that new count. CalcInverseKinetics reads InitRho, which
 * the caller sets before use.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>点近似の計算はマヨラナの数値解法を想定している</summary>
public class PointKineticsSolver
{
    /// <summary>計算の時間刻み</summary>
    public float Dt { get; private set; }
    /// <summary>遅発中性子生成割合のリスト</summary>
    public List<float> BetaList { get; private set; }
    /// <summary>先行核崩壊定数のリスト</summary>
    public List<float> SmallLambdaList { get; private set; }
    /// <summary>即発中性子の平均寿命</summary>
    public float LargeLambda { get; private set; }
    /// <summary>
    /// Taken from BetaList's length, so SmallLambdaList must have at least as many entries.
    /// </summary>
    public int GroupCount { get; private set; }

    /// <summary>
    /// λDt/(1+λDt) weights the old precursors in the count equation. βDt/(Λ(1+λDt)) and 1/(1+λDt)
    /// build the new precursors from the new count and the old precursors.
    /// </summary>
    readonly List<float> pCprevConstList = new List<float>();
    readonly List<float> cPafterConstList = new List<float>();
    readonly List<float> cCprevConstList = new List<float>();
    private float pPafterConst;

    //負性子の生成がマイナスで計算結果がおかしくなるときは代入する
    public float InitRho { get; set; }
    public PointKineticsSolver(PointKineticsParam pointKineticsParam)
    {
        Dt = pointKineticsParam.Dt;
        BetaList = pointKineticsParam.BetaList;
        SmallLambdaList = pointKineticsParam.SmallLambdaList;
        LargeLambda = pointKineticsParam.LargeLambda;
        GroupCount = pointKineticsParam.BetaList.Count;
        for(int i = 0; i < GroupCount; i++)
        {
            pCprevConstList.Add(SmallLambdaList[i] * Dt / (1 + SmallLambdaList[i] * Dt));
            cPafterConstList.Add(BetaList[i] / LargeLambda * Dt / (1 + SmallLambdaList[i] * Dt));
            cCprevConstList.Add(1 / (1 + SmallLambdaList[i] * Dt));
        }
    }


    public (float pAfter, List<float> cAfterList) CalcPointKinetics(float pPrev, List<float> cPrevList, float rho, float sourceStrength)
    {
        // Rebuilt on every call because it depends on rho. It equals 1 − (ρ − Σβ)Dt/Λ minus the
        // precursor feedback terms.
        pPafterConst = 1 - (rho - BetaList.Sum()) * Dt / LargeLambda;
        for (int i = 0; i < GroupCount; i++)
        {
            pPafterConst -= Dt * Dt / LargeLambda * BetaList[i] * SmallLambdaList[i] / (1 + SmallLambdaList[i] * Dt);
        }

        float pAfter = (pPrev + sourceStrength * Dt) / pPafterConst;
        for (int i = 0; i < GroupCount; i++)
        {
            pAfter += pCprevConstList[i] * cPrevList[i] / pPafterConst;
        }

        List<float> cAfterList = new List<float>();
        for (int i = 0; i < GroupCount; i++)
        {
            float cPafter = cPafterConstList[i] * pAfter + cCprevConstList[i] * cPrevList[i];
            cAfterList.Add(cPafter);
        }
        return (pAfter, cAfterList);
    }

    public float CalcInverseKinetics(float pPrev, float pAfter, List<float> cPrevList, float pInit)
    {
        List<float> cBufferList = new List<float>();
        for (int i = 0; i < GroupCount; i++)
        {
            cBufferList.Add((cPrevList[i] + BetaList[i] / LargeLambda * pAfter * Dt) / (1 + SmallLambdaList[i] * Dt));
        }

        // P plus the total precursors changes at ρP/Λ + S, with S replaced by −InitRho·pInit/Λ,
        // the source that keeps pInit steady at InitRho. For example, InitRho = −0.01, pInit = 10
        // and Λ = 0.001 give S = 100.
        return LargeLambda / pAfter
            * ((pAfter - pPrev) / Dt + (cBufferList.Sum() - cPrevList.Sum()) / Dt - pInit / LargeLambda * (-InitRho));
    }
}
