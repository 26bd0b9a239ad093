/// <summary>グラフと操作パネルを制御するクラス</summary>

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using XCharts;

/// <summary>
/// Runs the point-kinetics simulation step by step in a coroutine and streams neutron count,
/// reactivity, precursor densities and each rod's XParam into XCharts line charts that keep a
/// window of about 100 points. UI buttons toggle plotting and count integration, export a CSV, and
/// move the neutron source in or out.
/// </summary>
public class GraphIndicator : MonoBehaviour
{
    /// <summary>
    /// Neutron count read from InitParam. It seeds the first plotted point and the starting
    /// precursor equilibrium, and is passed as pInit to the inverse-kinetics estimate on every
    /// step.
    /// </summary>
    float initNeutronCount;


    #region GraphValue


    [SerializeField] GameObject mainChartObj;
    private LineChart mainChart;
    [SerializeField] GameObject precursorDensityChartObj;
    private LineChart precursorDensityChart;
    [SerializeField] GameObject rhoChartObj;
    private LineChart rhoChart;
    [SerializeField] ControlParamManager controlParamManager;
    /// <summary>制御パネルを複製する際に必要</summary>
    [SerializeField] GameObject TabCanvas;
    /// <summary>
    /// Filled in Start with one chart per entry of controlParamManager.RodList, in the same order,
    /// so PlotData can pair chart j with RodList[j].
    /// </summary>
    private List<LineChart> controlParamCharts = new List<LineChart>();

    /// <summary>
    /// Gets one entry per simulation step and, unlike the charts, is never trimmed, so
    /// OutputDynamicData exports the whole run. PlotData also reads it back by step index, which
    /// only works because nothing else adds to it.
    /// </summary>
    public List<DynamicData> PointKineticsDatas { get; private set; } = new List<DynamicData>();

    PointKineticsSolver solver;


    /// <summary>
    /// Loaded into sourceStrengthDriver, which maps source position (X) to source strength (Y) in
    /// SendSource and ReturnSource.
    /// </summary>
    [SerializeField] string sourceStrengthFileName;
    private ControlParamDriver sourceStrengthDriver = new ControlParamDriver();
    /// <summary>
    /// Loaded into timePosDriver, which maps elapsed move time (X) to travelled source position (Y)
    /// during a send or return.
    /// </summary>
    [SerializeField] string timePosFileName;
    private ControlParamDriver timePosDriver = new ControlParamDriver();

    /// <summary>反応度をFloat表示するかInt表示するか（中間ビルド用スクリプト変更不要）</summary>
    public RhoIndicationType RhoIndicationType { get; private set; } = RhoIndicationType.Float;



    #endregion

    #region Text

    /// <summary>1回目のシミュレーションが開始してからの経過時間</summary>
    public float CurrentTime { get; private set; }
    [SerializeField] Text timeText;
    PeriodIndicationType periodIndicationType = PeriodIndicationType.Float;
    [SerializeField] Text periodText;
    [SerializeField] Text neutronCountText;
    [SerializeField] Text integratedCountText;
    /// <summary>
    /// Running sum of count times Dt over the steps taken while integration is on. It survives
    /// toggling off and on, and only resetIntegration zeroes it.
    /// </summary>
    float integratedCount;
    [SerializeField] InputField accelerationRateInput;
    /// <summary>
    /// Divides the real wait between steps and scales the source-move clock. SetAccelerationRate
    /// keeps it above zero.
    /// </summary>
    public float AccelerationRate { get; private set; } = 1;
    #endregion

    #region MenuControl

    /// <summary>
    /// SendButtonDown requires Store and ReturnButtonDown requires InCore. After Awake, only the
    /// finishing source coroutines change it.
    /// </summary>
    SourceStatus sourceStatus;
    /// <summary>線源移動制御</summary>
    private bool canMoveSource = true;
    /// <summary>
    /// Receives the SkipSend, SendSource, SendFinish, ReturnSource and ReturnFinish triggers. It is
    /// paused by disabling it while plotting is stopped.
    /// </summary>
    [SerializeField] Animator sendLampAnimator;
    #endregion


    #region PlotControl

    /// <summary>計算のループを管理する</summary>
    IEnumerator plotCoroutine;
    /// <summary>
    /// Set only by GraphPlot. The source coroutines advance only while it is true, so a source move
    /// freezes together with the plot.
    /// </summary>
    public bool IsPlotData { get; private set; }
    /// <summary>
    /// Read by PlotData on each step. Its value at the moment plotting first starts becomes
    /// solver.InitRho.
    /// </summary>
    public float Rho { get; set; }
    bool isIntegrated;
    public float SourceStrength { get; private set; }
    public float ExcessReactivity { get; private set; }
    /// <summary>
    /// Current source location on the source-strength table's X axis. It stays 0 unless Awake puts
    /// the source in core.
    /// </summary>
    private float sourcePos;
    /// <summary>
    /// Forwards to the solver, so it can only be used after Awake has built it.
    /// </summary>
    public float Dt { get { return solver.Dt; } }

    #endregion

    #region OtherMethod

    /// <summary>
    /// Builds the solver and reads start values from the two CSV resources before Start runs,
    /// because Start's precursor chart needs solver.BetaList and PlotData needs initNeutronCount.
    /// The drivers must be set up here, before the Max calls below.
    /// </summary>
    private void Awake()
    {
        //各数値の初期値を計算する部分
        PointKineticsParam pointKineticsParam = CsvParser.CsvParseToPointKineticsParam("PointKineticsParam");
        solver = new PointKineticsSolver(pointKineticsParam);
        var initParam
            = CsvParser.CsvParseToInitParam("InitParam");
        initNeutronCount = initParam.neutronCount;
        ExcessReactivity
            = initParam.excessReactivity;
        sourceStatus = initParam.sourceStatus;
        RhoIndicationType = initParam.rhoIndicationType;
        periodIndicationType = initParam.periodIndicationType;


        //線源強度と時間変化の取得
        sourceStrengthDriver.SetUp(sourceStrengthFileName);
        timePosDriver.SetUp(timePosFileName);

        // With the source already in core, the send animation is skipped and the source sits at
        // the table's maximum position with the maximum strength. Otherwise SourceStrength keeps
        // its default of 0.
        if (sourceStatus == SourceStatus.InCore)
        {
            sendLampAnimator.SetTrigger("SkipSend");
            SourceStrength = sourceStrengthDriver.MaxYParam();
            sourcePos = sourceStrengthDriver.MaxXParam();
        }
    }

    #endregion


    #region Chart

    // Start is called before the first frame update
    void Start()
    {
        // The chart components must be cached before the Init calls that configure them.
        mainChart = mainChartObj.GetComponent<LineChart>();
        precursorDensityChart = precursorDensityChartObj.GetComponent<LineChart>();
        rhoChart = rhoChartObj.GetComponent<LineChart>();
        InitMainChart();
        InitPrecursorDensitiesChart();
        InitRhoChart();
        controlParamCharts = InitControlParamCharts(controlParamManager);
        // The enumerator is created once and kept, so GraphPlot stops and restarts this same
        // object and a paused run continues where it stopped instead of starting over.
        plotCoroutine = PlotData();
        // Writing "1" into the field and parsing it keeps AccelerationRate and the displayed text
        // in agreement from the start.
        accelerationRateInput.text = 1.ToString();
        SetAccelerationRate(accelerationRateInput.text);
        // PlotData writes the period only from the second step on, so the bare label is set here
        // for the Off case.
        if (periodIndicationType == PeriodIndicationType.Off) periodText.text = "Period：";

    }

    /// <summary>
    /// Rescales the neutron-count axis from 0 to 1.2 times the largest value in the window plus 1,
    /// truncated to an int, taking data[1] as each point's value. A window maximum of 50 gives
    /// (int)61.0 = 61, and 0.3 gives (int)1.36 = 1. Max throws on an empty list, so this is only
    /// called after a point has been added.
    /// </summary>
    private void ResizeYAxis(List<SerieData> datas)
    {
        mainChart.yAxis0.type = Axis.AxisType.Value;
        mainChart.yAxis0.minMaxType = Axis.AxisMinMaxType.Custom;
        mainChart.yAxis0.min = 0;
        float maxValue = datas.Max(d => d.data[1]);
        mainChart.yAxis0.max = (int)(maxValue * 1.2f + 1);
        mainChart.yAxis0.splitNumber = 4;
    }

    /// <summary>
    /// Sets up three series whose indexes PlotData relies on. Series 0 holds CurrentTime on a
    /// hidden third y axis with an invisible line, series 1 holds the neutron count on yAxis0, and
    /// series 2 holds the reactivity on yAxis1.
    /// </summary>
    private void InitMainChart()
    {
        mainChart.RemoveData();
        mainChart.yAxis0.show = true;
        mainChart.yAxis0.type = Axis.AxisType.Value;
        mainChart.yAxis0.minMaxType = Axis.AxisMinMaxType.Custom;
        mainChart.yAxis0.min = 0;
        // Placeholder ceiling that ResizeYAxis replaces on the first plotted step.
        mainChart.yAxis0.max = 80;
        mainChart.yAxis0.splitNumber = 4;
        mainChart.yAxis1.show = true;
        mainChart.yAxis1.type = Axis.AxisType.Value;
        mainChart.yAxis1.minMaxType = Axis.AxisMinMaxType.MinMax;
        mainChart.yAxis1.splitNumber = 4;
        mainChart.yAxis1.axisName.name = "Reactivity";
        mainChart.yAxis1.axisName.show = true;
        mainChart.yAxis1.axisName.location = AxisName.Location.Middle;
        mainChart.yAxis1.axisName.textStyle.rotate = 90;
        mainChart.yAxis1.axisName.textStyle.offset = new Vector2(-130, 100);
        mainChart.yAxis1.axisName.textStyle.fontSize = 36;
        mainChart.yAxis1.axisLabel.textStyle.fontSize = 20;
        mainChart.yAxis1.axisLabel.numericFormatter = "E1";
        // Creates yAxes[2], which must exist before series 0 is bound to yAxisIndex 2. Keeping the
        // time values on their own axis stops them from stretching the visible axes.
        mainChart.yAxes.Add(new YAxis());
        mainChart.yAxes[2].show = false;
        mainChart.yAxes[2].type = Axis.AxisType.Value;
        mainChart.yAxes[2].minMaxType = Axis.AxisMinMaxType.MinMax;
        mainChart.xAxis0.splitNumber= 100;
        mainChart.xAxis0.boundaryGap = false;

        // One hundred empty category labels fix the visible window at 100 points, matching the
        // trimming that starts at i >= 99 in PlotData.
        for (int i = 0; i < 100; i++)
        {
            mainChart.AddXAxisData("");
        }

        mainChart.series.AddSerie(SerieType.Line, "Current Time", true);
        mainChart.series.list[0].show = true;
        mainChart.series.list[0].yAxisIndex = 2;

        mainChart.series.list[0].symbol.type = SerieSymbolType.None;
        mainChart.series.list[0].lineStyle.opacity = 0;

        mainChart.series.AddSerie(SerieType.Line, "Neutron Count", true);
        mainChart.series.list[1].symbol.type = SerieSymbolType.None;
        mainChart.series.list[1].yAxisIndex = 0;
        mainChart.series.list[1].symbol.show = false;

        mainChart.series.AddSerie(SerieType.Line, "Reactivity", true);
        mainChart.series.list[2].symbol.type = SerieSymbolType.None;
        mainChart.series.list[2].yAxisIndex = 1;
    }

    /// <summary>
    /// Series 0 holds CurrentTime on the hidden yAxis1. Series 1 to n hold the precursor groups,
    /// named "1" to "n" for n = solver.BetaList.Count, which lines up with the group + 1 indexes in
    /// PlotData.
    /// </summary>
    private void InitPrecursorDensitiesChart()
    {
        precursorDensityChart.RemoveData();
        precursorDensityChart.yAxis1.show = false;
        precursorDensityChart.yAxis1.type = Axis.AxisType.Value;
        precursorDensityChart.yAxis1.minMaxType = Axis.AxisMinMaxType.MinMax;
        for (int i = 0; i < 100; i++)
        {
            precursorDensityChart.AddXAxisData("");
        }

        precursorDensityChart.AddSerie(SerieType.Line, "Current Time", true);
        precursorDensityChart.series.list[0].show = true;
        precursorDensityChart.series.list[0].yAxisIndex = 1;
        precursorDensityChart.series.list[0].symbol.type = SerieSymbolType.None;
        precursorDensityChart.series.list[0].lineStyle.opacity = 0;

        for (int i = 0; i < solver.BetaList.Count; i++)
        {
            precursorDensityChart.AddSerie(SerieType.Line, (i + 1).ToString(), true);
            precursorDensityChart.series.list[i + 1].symbol.type = SerieSymbolType.None;
            precursorDensityChart.series.list[i + 1].yAxisIndex = 0;
        }
        precursorDensityChart.yAxis0.show = true;
        precursorDensityChart.yAxis0.type = Axis.AxisType.Value;
    }

    /// <summary>
    /// Series 0 holds the hidden CurrentTime, series 1 the Rho fed to the solver and series 2 the
    /// inverse-kinetics estimate. Series 1 and 2 sit on yAxis0, so they share one scale.
    /// </summary>
    private void InitRhoChart()
    {
        rhoChart.RemoveData();
        rhoChart.yAxis1.show = false;
        rhoChart.yAxis1.type = Axis.AxisType.Value;
        rhoChart.yAxis1.minMaxType = Axis.AxisMinMaxType.MinMax;
        for (int i = 0; i < 100; i++)
        {
            rhoChart.AddXAxisData("");
        }

        rhoChart.AddSerie(SerieType.Line, "Current Time", true);
        rhoChart.series.list[0].show = true;
        rhoChart.series.list[0].yAxisIndex = 1;
        rhoChart.series.list[0].symbol.type = SerieSymbolType.None;
        rhoChart.series.list[0].lineStyle.opacity = 0;

        rhoChart.series.AddSerie(SerieType.Line, "Input Rho", true);
        rhoChart.series.list[1].symbol.type = SerieSymbolType.None;
        rhoChart.series.list[1].yAxisIndex = 0;

        rhoChart.series.AddSerie(SerieType.Line, "Estimate Rho", true);
        rhoChart.series.list[2].symbol.type = SerieSymbolType.None;
        rhoChart.series.list[2].yAxisIndex = 0;
    }

    /// <summary>
    /// Clones TabCanvas once per rod and configures its chart like the others, with series 0 for
    /// time and series 1 named after the rod's button text. Tab button indexes start at 2 and rise
    /// by one per rod, so three rods get 2, 3 and 4.
    /// </summary>
    private List<LineChart> InitControlParamCharts(ControlParamManager manager)
    {
        List<LineChart> controlParamCharts = new List<LineChart>();
        int buttonIndex = 2;

        foreach (ControlParamRod rod in manager.RodList)
        {
            GameObject tabCanvas = Instantiate(TabCanvas);
            tabCanvas.GetComponentInChildren<TabButton>().ButtonIndex = buttonIndex;
            LineChart controlParamChart = tabCanvas.GetComponentInChildren<LineChart>();
            controlParamChart.RemoveData();
            controlParamChart.yAxis0.axisName.name = "Log Data";
            controlParamChart.yAxis1.show = false;
            controlParamChart.yAxis1.type = Axis.AxisType.Value;
            controlParamChart.yAxis1.minMaxType = Axis.AxisMinMaxType.MinMax;
            for (int i = 0; i < 100; i++)
            {
                controlParamChart.AddXAxisData("");
            }

            controlParamChart.AddSerie(SerieType.Line, "Current Time", true);
            controlParamChart.series.list[0].show = true;
            controlParamChart.series.list[0].yAxisIndex = 1;
            controlParamChart.series.list[0].symbol.type = SerieSymbolType.None;
            controlParamChart.series.list[0].lineStyle.opacity = 0;

            controlParamChart.title.text = rod.ButtonText.text;
            controlParamChart.series.AddSerie(SerieType.Line, rod.ButtonText.text, true);
            controlParamChart.series.list[1].symbol.type = SerieSymbolType.None;
            controlParamChart.series.list[1].yAxisIndex = 0;

            controlParamCharts.Add(controlParamChart);
            buttonIndex += 1;
        }

        return controlParamCharts;
    }
    #endregion

    #region ButtonPush


    /// <summary>
    /// Flips counting on or off; the running sum is kept either way.
    /// </summary>
    public void activeIntegration()
    {
        if (isIntegrated == false)
        {
            isIntegrated = true;
        }
        else
        {
            isIntegrated = false;
        }
    }

    /// <summary>
    /// Zeroes the sum and refreshes its text at once, so it works even while plotting is paused.
    /// </summary>
    public void resetIntegration()
    {
        integratedCount = 0;
        integratedCountText.text = integratedCount.ToString("E3") + " count";
    }
    #endregion

    /// <summary>
    /// Step 0 plots the starting state without solving. Each later step advances the solver by Dt,
    /// updates the texts, appends one point to every series and then waits. The loop ends after
    /// 60000 steps.
    /// </summary>
    private IEnumerator PlotData()
    {
        int i = 0;
        float pPrev = initNeutronCount;
        List<float> cPrevList = new float[solver.GroupCount].ToList();
        for(int j = 0; j < cPrevList.Count; j++)
        {
            // Starts each group in equilibrium with the initial count, C = β / (λ·Λ) · P. For β =
            // 0.002, λ = 0.1, Λ = 0.001 and P = 10, this gives 0.002 / 0.1 / 0.001 · 10 = 200.
            cPrevList[j] = solver.BetaList[j] / solver.SmallLambdaList[j] / solver.LargeLambda * pPrev;
        }

        // Runs once, when GraphPlot first starts the enumerator. The reactivity in force at that
        // moment becomes the reference for every inverse-kinetics estimate.
        solver.InitRho = Rho;

        while (i < 60000)
        {
            // At step 0 there is no previous step, so the estimate shown is InitRho itself.
            float preInverseKineticsValue = solver.InitRho;
            if (i != 0)
            {

                float pBefore = pPrev;
                // Keeps the pre-step list by reference. CalcPointKinetics returns a new list, so
                // these old values stay intact for the inverse-kinetics call below.
                List<float> cBeforeList = cPrevList;
                
                (pPrev, cPrevList) = solver.CalcPointKinetics(pPrev, cPrevList, Rho, SourceStrength);
                
                // Period is Dt / ln(Pnew / Pold). With Dt = 0.1 and a count going from 10 to 10.1,
                // the log ratio is about 0.00995 and the period about 10.05 s. A falling count
                // gives a negative period, and an unchanged count gives a zero denominator and an
                // infinite float.
                float period = solver.Dt / (Mathf.Log(pPrev) - Mathf.Log(pBefore));
                switch(periodIndicationType)
                {
                    case PeriodIndicationType.Off:
                        periodText.text = "Period：";
                        break;
                    case PeriodIndicationType.Int:
                        periodText.text = "Period：" + period.ToString("F0") + " s";
                        break;
                    case PeriodIndicationType.Float:
                        periodText.text = "Period：" + period.ToString("F2") + " s";
                        break;
                }
                
                // Estimates reactivity from the counts before and after this step and from the
                // precursors before it.
                preInverseKineticsValue
                    = solver.CalcInverseKinetics(pBefore, pPrev, cBeforeList, initNeutronCount);
            }
            neutronCountText.text = "NeutronCount：" + pPrev.ToString("E3") + " count";
            if(isIntegrated)
            {
                // Rectangle rule using the count at the end of the step.
                integratedCount += pPrev * solver.Dt;
                integratedCountText.text = integratedCount.ToString("E3") + " count";
            }

            PointKineticsDatas.Add(new DynamicData(CurrentTime, pPrev, Rho));
            mainChart.AddData(0, CurrentTime);
            precursorDensityChart.AddData(0, CurrentTime);
            rhoChart.AddData(0, CurrentTime);
            // Index i is this step's entry because exactly one item is added to PointKineticsDatas
            // per iteration.
            mainChart.AddData(1, PointKineticsDatas[i].NeutronCount);
            // When reactivity display is Off, series 2 gets no points. The trimming below skips it
            // for the same reason, so it never loses data it did not receive.
            if (RhoIndicationType != RhoIndicationType.Off)
            {
                mainChart.AddData(2, Rho);
            }
            for (int group = 0; group < cPrevList.Count; group++)
            {
                precursorDensityChart.AddData(group+1, cPrevList[group]);
            }

            rhoChart.AddData(1, Rho);
            rhoChart.AddData(2, preInverseKineticsValue);
            // Chart j is paired with RodList[j], relying on InitControlParamCharts having created
            // the charts in list order.
            for(int j = 0;j < controlParamCharts.Count; j++)
            {
                controlParamCharts[j].AddData(0, CurrentTime);
                controlParamCharts[j].AddData(1, controlParamManager.RodList[j].XParam);
            }
            // Refits the count axis every step to the points currently in the window.
            ResizeYAxis(mainChart.series.list[1].data);
            
            // Waits Dt / AccelerationRate real seconds, e.g. 0.1 / 2 = 0.05 s. CurrentTime still
            // advances by the full Dt, so it is simulated time.
            yield return new WaitForSeconds(solver.Dt / AccelerationRate);
            CurrentTime += solver.Dt;
            timeText.text = "CurrentTime：" + CurrentTime.ToString("F1") + " s";
            // From the 100th point on (i = 99), each series drops its oldest point after adding
            // one. Each series therefore holds 100 points when the new one is added and 99 after
            // trimming.
            if (i >= 99)
            {
                mainChart.series.list[0].RemoveData(0);
                mainChart.series.list[1].RemoveData(0);
                if (RhoIndicationType != RhoIndicationType.Off)
                {
                    mainChart.series.list[2].RemoveData(0);
                }
                precursorDensityChart.series.list[0].RemoveData(0);
                for (int j = 0; j < cPrevList.Count; j++)
                {
                    precursorDensityChart.series.list[j + 1].RemoveData(0);
                }
                rhoChart.series.list[0].RemoveData(0);
                rhoChart.series.list[1].RemoveData(0);
                rhoChart.series.list[2].RemoveData(0);

                for(int j = 0;j < controlParamCharts.Count; j++)
                {
                    controlParamCharts[j].series.list[0].RemoveData(0);
                    controlParamCharts[j].series.list[1].RemoveData(0);
                }
            }
            i++;
        }
    }

    #region SourceControl

    /// <summary>
    /// Moves the source once per frame from sourcePos toward the strength table's largest X. The
    /// position gained is the change in the time-to-position table since the last frame, and
    /// strength is looked up from the new position. While plotting is stopped nothing advances, and
    /// the animator is disabled with its normalized time saved so it can resume from there. On
    /// arrival it sets the maximum strength, marks InCore and unlocks the buttons.
    /// </summary>
    IEnumerator SendSource()
    {
        sendLampAnimator.SetTrigger("SendSource");
        float time = 0;
        float sendValue = 0;
        float animatorTime = 0;
        // Stops within 0.001 of the end rather than requiring exact equality, which float steps
        // may never hit.
        while (sourceStrengthDriver.MaxXParam() - sourcePos >= 0.001f)
        {
            if (IsPlotData)
            {
                if (sendLampAnimator.enabled == false)
                {
                    sendLampAnimator.enabled = true;
                    sendLampAnimator.Play("SendlampAnimation", 0, animatorTime);
                }

                float beforeValue = sendValue;
                sendValue = timePosDriver.CalcYParam(time);
                // Adds only the increment since the previous frame, so the table's own starting
                // value does not matter. For example, table values 0.2 then 0.5 move the source by
                // 0.3.
                sourcePos += sendValue - beforeValue;
                if (sourcePos > sourceStrengthDriver.MaxXParam())
                {
                    sourcePos = sourceStrengthDriver.MaxXParam();
                }
                SourceStrength = sourceStrengthDriver.CalcYParam(sourcePos);
                // Table time advances with the simulation clock, as in ReturnSource.
                time += Time.deltaTime * AccelerationRate;
                // Clamps the move clock at the table end so CalcYParam is not asked for a time
                // beyond its range.
                if (time > timePosDriver.MaxXParam())
                {
                    time = timePosDriver.MaxXParam();
                }
            }
            else
            {
                sendLampAnimator.enabled = false;
                animatorTime = sendLampAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            }
            yield return null;
        }
        // Snaps to the table maximum, since the loop may end up to 0.001 short.
        SourceStrength = sourceStrengthDriver.MaxYParam();
        // Makes sure the animator is running before the finishing trigger is set.
        if (sendLampAnimator.enabled == false)
        {
            sendLampAnimator.enabled = true;
            sendLampAnimator.Play("SendlampAnimation", 0, animatorTime);
        }
        sendLampAnimator.SetTrigger("SendFinish");
        sourceStatus = SourceStatus.InCore;
        canMoveSource = true;
    }

    /// <summary>
    /// Mirrors SendSource, but runs the move clock backward from the time table's end toward its
    /// start. returnValue = maxY − Y(time) grows from 0, and only its increase since the last frame
    /// is subtracted. For example, with maxY 0.5 and Y going from 0.5 to 0.3, the source moves back
    /// by 0.2. On arrival it sets the minimum strength and marks Store.
    /// </summary>
    IEnumerator ReturnSource()
    {
        sendLampAnimator.SetTrigger("ReturnSource");
        float time = timePosDriver.MaxXParam();
        float returnValue = 0;
        float animatorTime = 0;
        while (sourcePos - sourceStrengthDriver.MinXParam() >= 0.001f)
        {
            if (IsPlotData)
            {
                if (sendLampAnimator.enabled == false)
                {
                    sendLampAnimator.enabled = true;
                    sendLampAnimator.Play("SendlampAnimation", 0, animatorTime);
                }

                float beforeValue = returnValue;
                returnValue = timePosDriver.MaxYParam() - timePosDriver.CalcYParam(time);
                sourcePos -= returnValue - beforeValue;
                if (sourcePos < sourceStrengthDriver.MinXParam())
                {
                    sourcePos = sourceStrengthDriver.MinXParam();
                }
                SourceStrength = sourceStrengthDriver.CalcYParam(sourcePos);
                time -= Time.deltaTime * AccelerationRate;
                if (time < timePosDriver.MinXParam())
                {
                    time = timePosDriver.MinXParam();
                }
            }
            else
            {
                sendLampAnimator.enabled = false;
                animatorTime = sendLampAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            }
            yield return null;
        }

        // Snaps to the table minimum, since the loop may stop up to 0.001 above the lowest
        // position.
        SourceStrength = sourceStrengthDriver.MinYParam();
        if (sendLampAnimator.enabled == false)
        {
            sendLampAnimator.enabled = true;
            sendLampAnimator.Play("SendlampAnimation", 0, animatorTime);
        }
        sendLampAnimator.SetTrigger("ReturnFinish");
        canMoveSource = true;
        sourceStatus = SourceStatus.Store;
    }
    #endregion

    #region ButtonFunction


    /// <summary>
    /// Ignored unless the source is stored and no move is running. Clearing canMoveSource blocks
    /// both buttons until the coroutine finishes.
    /// </summary>
    public void SendButtonDown()
    {
        if (sourceStatus != SourceStatus.Store || canMoveSource == false) return;
        canMoveSource = false;
        StartCoroutine(SendSource());
    }

    /// <summary>
    /// Same guard as SendButtonDown, but it requires the source to be in core.
    /// </summary>
    public void ReturnButtonDown()
    {
        if (sourceStatus != SourceStatus.InCore || canMoveSource == false) return;
        canMoveSource = false;
        StartCoroutine(ReturnSource());
    }

    /// <summary>
    /// Toggles plotting by starting or stopping the single plotCoroutine. Stopping also pauses any
    /// running source move through IsPlotData.
    /// </summary>
    public void GraphPlot()
    {
        if (IsPlotData == false)
        {
            IsPlotData = true;
            StartCoroutine(plotCoroutine);
        }
        else
        {
            IsPlotData = false;
            StopCoroutine(plotCoroutine);
        }
    }

    /// <summary>
    /// Accepts only values above zero. Zero, negative or non-numeric input logs an error and puts
    /// the previous rate back in the field. Parsing follows float.Parse's current-culture rules.
    /// </summary>
    public void SetAccelerationRate(string rateValue)
    {
        try
        {
            float value = float.Parse(rateValue);
            if(value > 0)
            {
                AccelerationRate = value;
            }
            else
            {
                Debug.LogError("負の値は入力できません");
                accelerationRateInput.text = AccelerationRate.ToString();
            }
        }
        catch (FormatException exception)
        {
            Debug.LogError(exception);
            accelerationRateInput.text = AccelerationRate.ToString();
        }
    }

    /// <summary>
    /// Writes every recorded step, not just the visible window, as time, count and reactivity rows
    /// to a new CSV under Application.dataPath/Resources. Nothing is written before the first point
    /// exists.
    /// </summary>
    public void OutputDynamicData()
    {
        if(PointKineticsDatas.Count == 0)
        {
            Debug.LogError("プロット中のみ出力が行われます");
            return;
        }
        System.DateTime dateTime = System.DateTime.Now;
        // The date and time parts are joined without zero padding, with no separator between month
        // and day or among hour, minute and second.
        string fileName = "output" + dateTime.Year + "_" + dateTime.Month + dateTime.Day + "_" + dateTime.Hour + dateTime.Minute + dateTime.Second;
        // The false argument overwrites any existing file of the same name.
        StreamWriter sw = new StreamWriter(Application.dataPath + "/Resources/" + fileName + ".csv", false, Encoding.GetEncoding("utf-8"));
        sw.WriteLine("CurremtTime,NeutronCount,Rho");

        foreach(DynamicData datas in PointKineticsDatas)
        {
            var s = new StringBuilder();
            s.Append(datas.Time).Append(",").Append(datas.NeutronCount).Append(",").Append(datas.Rho);
            sw.WriteLine(s);
        }

        sw.Flush();
        sw.Close();

        Debug.Log("データを出力しました");
    }
    #endregion
}
