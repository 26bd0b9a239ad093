/*
 * Holds the time step, the per-group delayed fractions and decay constants, and the prompt
 * lifetime that PointKineticsSolver copies in its constructor. The lists are stored by reference.
 */
using System.Collections.Generic;

public class PointKineticsParam
{
    public float Dt { get; private set; }
    public List<float> BetaList { get; private set; } = new List<float>();
    public List<float> SmallLambdaList { get; private set; } = new List<float>();
    public float LargeLambda { get; private set; }

    public PointKineticsParam(float dt, List<float> betaList, List<float> smallLambdaList, float largeLambda)
    {
        Dt = dt;
        BetaList = betaList;
        SmallLambdaList = smallLambdaList;
        LargeLambda = largeLambda;
    }
}
