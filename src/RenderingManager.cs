/*
 * Turns a flattened 3D power distribution into five 2D float maps, with each value divided by
 * powerMax, and hands each map to its own PowerMapRendering. Cell (x, y, z) is read at z*55*55 +
 * y*55 + x. The three horizontal maps come from z = 99, 50 and 0. The two vertical maps come from
 * the plane y = 54 and the plane x = 0.
 */
using UnityEngine;

public class RenderingManager : MonoBehaviour
{
    //平面XY
    [SerializeField]
    private PowerMapRendering m_lowerPlaneRendering;
    [SerializeField]
    private PowerMapRendering m_middlePlaneRendering;
    [SerializeField]
    private PowerMapRendering m_upperPlaneRendering;
    //平面XZ
    [SerializeField]
    private PowerMapRendering m_rightSidePlaneRendering;
    //平面YZ
    [SerializeField]
    private PowerMapRendering m_leftSidePlaneRendering;


    /// <summary>
    /// The slab stride multiplies m_ResolutionX by itself, so the layout holds only while the X and
    /// Y resolutions are equal.
    /// </summary>
    private int m_ResolutionX = 55;
    private int m_ResolutionY = 55;
    private int m_ResolutionZ = 100;

    public void RenderPowerMap(double[] powerDist, double powerMax)
    {
        RenderTopButtomSurface(powerDist,powerMax);
        RenderSideSurface(powerDist, powerMax);
    }

    private void RenderTopButtomSurface(double[] powerDist, double powerMax)
    {
        var lowerSurface = new float[m_ResolutionX * m_ResolutionY];
        var middleSurface = new float[m_ResolutionX * m_ResolutionY];
        var upperSurface = new float[m_ResolutionX * m_ResolutionY];
        for (int y = 0; y< m_ResolutionY; y++)
        {
            for(int x = 0; x< m_ResolutionX; x++)
            {
                int index = x + y * m_ResolutionX;
                // For example, x 2 and y 1 in the lower map read index 99*3025 + 55 + 2 = 299532.
                lowerSurface[index] = (float)(powerDist[(m_ResolutionZ-1) * m_ResolutionX * m_ResolutionX + y * m_ResolutionX + x] / powerMax);
                middleSurface[index] = (float)(powerDist[50 * m_ResolutionX * m_ResolutionX  + y * m_ResolutionX  + x] / powerMax);
                upperSurface[index] = (float)(powerDist[0  * m_ResolutionX * m_ResolutionX + y * m_ResolutionX + x] / powerMax);

            }
        }
        m_lowerPlaneRendering.UpdatePowerMap(lowerSurface);
        m_middlePlaneRendering.UpdatePowerMap(middleSurface);
        m_upperPlaneRendering.UpdatePowerMap(upperSurface);

    }

    private void RenderSideSurface(double[] powerDist, double powerMax)
    {
        var rightSideSurface = new float[m_ResolutionX * m_ResolutionZ];
        var leftSideSurface = new float[m_ResolutionY * m_ResolutionZ];

        for (int z = 0; z < m_ResolutionZ; z++)
        {
            for(int x = 0; x< m_ResolutionX; x++)
            {
                // Side maps are filled row by row in z, so row z of the right map is the y = 54
                // row of slab z.
                int index = x + z * m_ResolutionX;
                rightSideSurface[index] = (float)(powerDist[z * m_ResolutionX * m_ResolutionX + (m_ResolutionY -1) * m_ResolutionX + x]/ powerMax);

            }

            for(int y = 0; y < m_ResolutionY; y++)
            {
                int index = y + z * m_ResolutionY;
                // Only x = 0 of each row is read, which gives the left face.
                leftSideSurface[index] = (float)(powerDist[z * m_ResolutionX * m_ResolutionX + y * m_ResolutionX] / powerMax);
            }

        }
        m_rightSidePlaneRendering.UpdatePowerMap(rightSideSurface);
        m_leftSidePlaneRendering.UpdatePowerMap(leftSideSurface);

    }
}
