/// <summary>
/// Holds one table row: an x value and the y value paired with it.
/// </summary>
public class ControlParam
{
    public float XParam { get; private set; }
    public float YParam { get; private set; }
    public ControlParam(float xParam, float yParam)
    {
        this.XParam = xParam;
        this.YParam = yParam;
    }
}
