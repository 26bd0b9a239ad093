/*
 * Wraps a native solver library. Awake creates one solver handle from a configuration file. The
 * public methods pass that handle, with a rod position, to set up the solver, advance it one step,
 * or read its results. Pointer results are copied into managed double arrays of fixed length.
 */
using UnityEngine;
using System.Runtime;
using System.Runtime.InteropServices;


public class DLLExport : MonoBehaviour
{
    [DllImport("Mordred_Dll.dll")]
    private static extern System.IntPtr CreateExport(string filename);

    [DllImport("Mordred_Dll.dll")]
    private static extern void Setup(System.IntPtr instance, double initpos);

    [DllImport("Mordred_Dll.dll")]
    private static extern void Run(System.IntPtr mysolver);

    [DllImport("Mordred_Dll.dll")]
    private static extern double RunOneStepTotalPower(System.IntPtr mysolver, double pos);

    [DllImport("Mordred_Dll.dll")]
    private static extern System.IntPtr RunOneStepPowerDist(System.IntPtr mysolver,double pos);

    [DllImport("Mordred_Dll.dll")]
    private static extern System.IntPtr GetReconstructFlux(System.IntPtr mysolver);

    [DllImport("Mordred_Dll.dll")]
    private static extern double GetTotalReaction(System.IntPtr mysolver);

    /// <summary>
    /// Handle returned by CreateExport in Awake; every public method passes it on.
    /// </summary>
    System.IntPtr solver;

    
    void Awake()
    {
        solver = CreateExport("./Assets/LMW_Bank1.xml");
    }

 
    public void Setup(float initrodpos)
    {
        Setup(solver, initrodpos);
    }

    public double RunOneStep(float rodpos)
    {
        return RunOneStepTotalPower(solver,rodpos);
    }

    public double[] RunOneStepDist(float rodpos)
    {
        var buffer=  RunOneStepPowerDist(solver, rodpos);
        // The copy length is 302500 values, which equals the 55 by 55 by 100 grid that
        // RenderingManager indexes.
        var dist = new double[302500];
        System.Runtime.InteropServices.Marshal.Copy(buffer, dist, 0, dist.Length);
        return dist;
    }

    public double[] GetFlux()
    {
        var buffer = GetReconstructFlux(solver);
        // Twice the distribution length; SimuratorManager reads the first half as fast flux and
        // the second half as thermal flux.
        var flux = new double[605000];
        System.Runtime.InteropServices.Marshal.Copy(buffer, flux, 0, flux.Length);
        return flux;
    }
}
