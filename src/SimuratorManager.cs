/*
 * Drives the simulation once per second in a coroutine. It sets up the native solver at the first
 * scripted rod position, forms a detector signal from the fast and thermal flux at one mesh cell,
 * and seeds the precursor densities from it. Each later step moves the rod along the scripted
 * series and runs one solver step. It then converts the new detector signal to reactivity through
 * inverse kinetics, redraws the power maps, and records time, rod position and reactivity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


public class SimuratorManager : MonoBehaviour
{
    //0.1秒，計算に要する時間から，時間オーダーを考えると計算が間に合わない
    //それよりかは，棒位置を大きく動かすことで反応度変化が起こる

    //スライダー
    [SerializeField]
    private Slider m_slider;

    [SerializeField]
    private DLLExport m_dllExport;

    [SerializeField]
    private RenderingManager m_renderingManager;


    [SerializeField]
    private SimulatorOutput m_simulatorOutput;

    [SerializeField]
    private RodAutoManipulationData m_manipulationData;

    DetectorResponce m_detectorResponce = new DetectorResponce();
    /// <summary>
    /// Cells per energy group; GetFlux returns twice this many values.
    /// </summary>
    int m_meshSize = 302500;
    int m_detectorId = 152654;//レベル回路での座標id
    double[] m_fastflux;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(SimuratorLoop());
    }
    private IEnumerator SimuratorLoop()
    {
        int time = 0;
        //0秒
        m_slider.value = m_manipulationData.m_timeSeriesRodPositions[0];   
        // Setup runs before the first GetFlux, so the initial flux belongs to the starting rod
        // position.
        m_dllExport.Setup(m_slider.value);
        m_detectorResponce.KineticsParam= CsvParser.CsvParseToPointKineticsParam("PointKineticsParam");
        double[] fastflux = new double[m_meshSize];
        double[] thermalflux = new double[m_meshSize];

        var flux = m_dllExport.GetFlux();
        for(int i = 0; i < thermalflux.Length; i++)
        {
            fastflux[i] = flux[i];
            thermalflux[i] = flux[m_meshSize + i];
        }//fastflux,thermalflux更新
        var detectorReaction = m_detectorResponce.CalcDetectorReaction(fastflux[m_detectorId], thermalflux[m_detectorId]);
        m_detectorResponce.InitPrecursorDensities(detectorReaction);
        // Step 0 is recorded with reactivity 0, since inverse kinetics has not run yet.
        m_simulatorOutput.OutputDatas.Add(new OutputData(time,m_slider.value,0));


        Debug.Log(time);
        yield return new WaitForSeconds(1);
       

        while (true)
        {
            time++;
            // Past the end of the series the slider keeps its current value, and the steps go on.
            if(time< m_manipulationData.m_timeSeriesRodPositions.Length)
            {
                m_slider.value = m_manipulationData.m_timeSeriesRodPositions[time];
            }
            var powerDist = m_dllExport.RunOneStepDist(m_slider.value);
            var powerDistMax = powerDist.Max();
            //計算直後のフラックスを検出器応答反映
            //検出器応答反映に逆時間後景を渡す


            flux = m_dllExport.GetFlux();
            for (int i = 0; i < thermalflux.Length; i++)
            {
                fastflux[i] = flux[i];
                thermalflux[i] = flux[m_meshSize + i];
            }//ここでfastflux,thermalflux更新
            detectorReaction = m_detectorResponce.CalcDetectorReaction(fastflux[m_detectorId], thermalflux[m_detectorId]);
            // CalcInverseKinetics uses the signal and precursor state from the previous call, so
            // it is called once per step after InitPrecursorDensities.
            var inverse = m_detectorResponce.CalcInverseKinetics(detectorReaction);

            m_renderingManager.RenderPowerMap(powerDist, powerDistMax);
            m_simulatorOutput.OutputDatas.Add(new OutputData(time,m_slider.value, inverse));
            Debug.Log(time);
            yield return new WaitForSeconds(1);
        }
    }
}
