/// <summary>
/// One sample over time; the constructor's power argument is stored as NeutronCount.
/// </summary>
public class DynamicData
{
    public float Time { get; set; }
    public float NeutronCount { get; set; }
    public float Rho { get; set; }
    public DynamicData(float time, float power, float rho)
    {
        this.Time = time;
        this.NeutronCount = power;
        this.Rho = rho;
    }
}
