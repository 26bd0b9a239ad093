/*
 * Unit tests for the CSV parsers, the table interpolation driver, and the point-kinetics and
 * detector solvers. Write puts text into a fresh Assets copy from Scene.NewAssets, which also
 * points Application.dataPath there. Each parser then reads the file by its name without the
 * extension. The driver and kinetics tests build their objects directly, with no scene or frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class CsvParserTests
{
    /// <summary>
    /// Each call makes a new temporary Assets directory, so a second Write in one test leaves only
    /// the copied resources plus this file.
    /// </summary>
    static void Write(string name, string text)
    {
        File.WriteAllText(Path.Combine(Scene.NewAssets(), "Resources", name + ".csv"), text);
    }

    [Fact]
    public void PointKineticsParamTakesEachKeyAndSkipsEmptyCells()
    {
        // The later DT row leaves Dt at 0.5, and the empty cells in the beta and smalllambda rows
        // are dropped rather than read as zero.
        Write("Kinetics", "dt,0.5\nbeta,0.1,,0.2\nsmalllambda,1,2,\nlargelambda,0.001\nDT,9\n");
        var param = CsvParser.CsvParseToPointKineticsParam("Kinetics");
        Assert.Equal(0.5f, param.Dt);
        Assert.Equal(new[] { 0.1f, 0.2f }, param.BetaList);
        Assert.Equal(new[] { 1f, 2f }, param.SmallLambdaList);
        Assert.Equal(0.001f, param.LargeLambda);
    }

    [Fact]
    public void InitParamReadsEnumsInAnyCaseAndFallsBackOnUnknownNames()
    {
        Write("Init", "neutroncount,100\nexcessreactivity,0.0035\nsourcestatus,incore\nrhoindicationtype,Nowhere\nperiodindicationtype,off\n");
        var init = CsvParser.CsvParseToInitParam("Init");
        // Enum names match regardless of case ("incore" gives InCore, "off" gives Off), and the
        // unknown rho indication falls back to Float.
        Assert.Equal((100f, 0.0035f, SourceStatus.InCore, RhoIndicationType.Float, PeriodIndicationType.Off), init);

        // With only an unknown source status in the file, it falls back to Store.
        Write("Init", "sourcestatus,Nowhere\n");
        Assert.Equal(SourceStatus.Store, CsvParser.CsvParseToInitParam("Init").sourceStatus);
    }

    [Fact]
    public void ControlParamReadsOnlyTheRowsBetweenTableAndTableend()
    {
        // The row before "table" and the row after "tableend" are ignored.
        Write("Table", "0,5\ntable\n0,1\n2,3\ntableend\n9,9\n");
        var table = CsvParser.CsvParseToControlParam("Table");
        Assert.Equal(new[] { (0f, 1f), (2f, 3f) }, table.Select(p => (p.XParam, p.YParam)));
    }

    [Fact]
    public void FloatParamKeepsEmptyCellsAsZero()
    {
        // Unlike the kinetics lists, an empty cell here becomes 0, and each row keeps its own
        // length.
        Write("Floats", "1,,3\n4\n");
        var rows = CsvParser.CsvParseToFloatParam("Floats");
        Assert.Equal(new[] { 1f, 0f, 3f }, rows[0]);
        Assert.Equal(new[] { 4f }, rows[1]);
    }

    [Fact]
    public void CsvDataSetReadsItsKeysAndTableAndFallsBackOnAnUnknownCategory()
    {
        // The label row gives the name and category ("rho" gives Rho), and the unit row gives the
        // X and Y units. initx and speed sit as key-value pairs on one row, and the table gives
        // the curve.
        Write("RodDataSet", "label,R1,rho\nunit,cm,dk/k\ninitx,5,speed,2\ntable\n0,-1\n10,0\ntableend\n");
        var dataSet = CsvParser.CsvParseToCsvDataSet("RodDataSet");
        Assert.Equal(("R1", RodCategory.Rho, "cm", "dk/k", 5f, 2f), (dataSet.Name, dataSet.RodCategory, dataSet.XUnit, dataSet.YUnit, dataSet.InitXParam, dataSet.Speed));
        Assert.Equal(new[] { (0f, -1f), (10f, 0f) }, dataSet.DataTable.Select(p => (p.XParam, p.YParam)));

        // An unknown category gives Default, and a file without a speed key gives a speed of 1.
        Write("RodDataSet", "label,R2,Length\n");
        var unknown = CsvParser.CsvParseToCsvDataSet("RodDataSet");
        Assert.Equal((RodCategory.Default, 1f), (unknown.RodCategory, unknown.Speed));

        // A label row without a category cell also gives Default.
        Write("RodDataSet", "label,R3\n");
        Assert.Equal(RodCategory.Default, CsvParser.CsvParseToCsvDataSet("RodDataSet").RodCategory);
    }
}

public class ControlParamDriverTests
{
    /// <summary>
    /// Table points (0,0), (2,10) and (4,30), interpolated linearly between neighbours in either
    /// direction.
    /// </summary>
    readonly ControlParamDriver driver = new ControlParamDriver
    {
        ControlParams = new List<ControlParam> { new ControlParam(0, 0), new ControlParam(2, 10), new ControlParam(4, 30) },
    };

    [Fact]
    public void InterpolatesBothWays()
    {
        // x = 1 is halfway from 0 to 2, so y = 5; x = 3 gives 20; and y = 20 maps back to x = 3.
        Assert.Equal(5f, driver.CalcYParam(1));
        Assert.Equal(20f, driver.CalcYParam(3));
        Assert.Equal(3f, driver.CalcXParam(20));
    }

    [Fact]
    public void AnEndPointReturnsItsStoredValue()
    {
        // End points are inclusive in both directions.
        Assert.Equal(30f, driver.CalcYParam(4));
        Assert.Equal(0f, driver.CalcXParam(0));
    }

    [Fact]
    public void AValueOutsideTheTableThrows()
    {
        // x = 5 lies above the last x and y = -1 below the first y, so both calls throw.
        Assert.Throws<ArgumentOutOfRangeException>(() => driver.CalcYParam(5));
        Assert.Throws<ArgumentOutOfRangeException>(() => driver.CalcXParam(-1));
    }
}

public class KineticsTests
{
    /// <summary>
    /// A time step of 0.1, six delayed groups with their decay constants, and a generation time of
    /// 0.0001.
    /// </summary>
    static readonly PointKineticsParam param = new PointKineticsParam(0.1f,
        new List<float> { 0.000215f, 0.001424f, 0.001274f, 0.002568f, 0.000748f, 0.000273f },
        new List<float> { 0.0124f, 0.0305f, 0.111f, 0.301f, 1.14f, 3.01f }, 0.0001f);

    static List<float> SteadyPrecursors(float count)
    {
        // Equilibrium precursor density beta_i / lambda_i / generation time * count; group 1 at a
        // count of 100 gives 0.000215 / 0.0124 / 0.0001 * 100 ≈ 17339.
        return param.BetaList.Select((beta, i) => beta / param.SmallLambdaList[i] / param.LargeLambda * count).ToList();
    }

    [Fact]
    public void ASteadyStateStaysFlat()
    {
        var solver = new PointKineticsSolver(param);
        // Subcritical with a source that holds the count, and critical without one.
        foreach (var (rho, source) in new[] { (-0.0055f, 5500f), (0f, 0f) })
        {
            // The source that holds a count of 100 at rho = -0.0055 is 0.0055 * 100 / 0.0001 =
            // 5500.
            var (count, precursors) = (100f, SteadyPrecursors(100));
            for (int i = 0; i < 100; i++)
            {
                (count, precursors) = solver.CalcPointKinetics(count, precursors, rho, source);
            }
            Assert.Equal(100f, count, 0.01f);
        }
    }

    [Fact]
    public void APositiveReactivityRaisesTheCountAndTheInverseKineticsReadsIt()
    {
        var solver = new PointKineticsSolver(param);
        var (count, precursors) = (100f, SteadyPrecursors(100));
        for (int i = 0; i < 200; i++)
        {
            var (after, next) = solver.CalcPointKinetics(count, precursors, 0.001f, 0);
            Assert.True(after > count);
            // The inverse kinetics, given the count before and after the step and the precursors
            // before it, must recover the 0.001 that was put in.
            Assert.Equal(0.001f, solver.CalcInverseKinetics(count, after, precursors, 100), 0.00001f);
            (count, precursors) = (after, next);
        }
    }

    [Fact]
    public void TheDetectorReadsNoReactivityWhileTheFluxHolds()
    {
        var detector = new DetectorResponce { KineticsParam = param };
        var reading = detector.CalcDetectorReaction(2e12, 1e12);
        // Sets the detector's precursors to equilibrium at this reading, so repeated calls at the
        // same reading keep returning zero without drifting.
        detector.InitPrecursorDensities(reading);
        for (int i = 0; i < 10; i++)
        {
            Assert.Equal(0, detector.CalcInverseKinetics(reading), 8);
        }
        // A reading 1% higher gives a positive reactivity.
        Assert.True(detector.CalcInverseKinetics(reading * 1.01) > 0);
    }
}
