/// <summary>シミュレータの外部中性子線源から中性子の線源強度を計算する機構</summary>


public class SourceStrengthDriver : ControlParamDriver
{
    /// <summary>
    /// Both overrides forward unchanged to ControlParamDriver, so the behavior is the base class's.
    /// </summary>
    public override void SetUp(string fileName)
    {
        base.SetUp(fileName);
    }

    public override float CalcYParam(float xParam)
    {
        return base.CalcYParam(xParam);
    }
}
