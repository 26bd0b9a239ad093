/// <summary>
/// ControlParamDriver subclass whose overrides only call the base versions; MaxRodPos and MinRodPos
/// return base MaxXParam and MinXParam.
/// </summary>
public class RodReactivityDriver : ControlParamDriver
{

    public override void SetUp(string fileName)
    {
        base.SetUp(fileName);
    }

    public override float CalcYParam(float xParam)
    {
        return base.CalcYParam(xParam);
    }

    public override float CalcXParam(float yParam)
    {
        return base.CalcXParam(yParam);
    }

    public float MaxRodPos()
    {
        return base.MaxXParam();
    }

    public float MinRodPos()
    {
        return base.MinXParam();
    }
}
