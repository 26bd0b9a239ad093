using UnityEngine;

/// <summary>
/// Uses ControlParamDriver's setup and Y calculation unchanged, and adds MaxTime, which returns
/// MaxXParam.
/// </summary>
public class TimePosDriver : ControlParamDriver
{
    public override void SetUp(string fileName)
    {
        base.SetUp(fileName);
    }

    public override float CalcYParam(float xParam)
    {
        return base.CalcYParam(xParam);
    }

    public float MaxTime()
    {
        return MaxXParam();
    }
}
