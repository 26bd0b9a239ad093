/// <summary>
/// One sample over time.
/// </summary>
public class DynamicData
{
    public float Time { get; set; }
    public float NeutronCount { get; set; }
    public float Rho { get; set; }
    /// <summary>
    /// Stores the three values as given with no checks; the setters are public, so they can change
    /// later.
    /// </summary>
    public DynamicData(float time, float neutronCount, float rho)
    {
        this.Time = time;
        this.NeutronCount = neutronCount;
        this.Rho = rho;
    }
}
