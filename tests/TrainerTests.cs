/*
 * Drives the "trainer" scene through the Player. xUnit builds a new class instance for each test,
 * so each test starts its own scene on a fresh Assets copy in the field initializers. Each test
 * then types or clicks commands through Scene.Run and checks two things: the text printed by the
 * "show" command, and fields read from scene objects such as the GraphIndicator, the rods' sliders
 * and the XCharts line charts. The rod helper matches on the rod's CSV dataset name, the chart
 * helper matches on the object name, and Latest reads the y value of a series' last point.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XCharts;
using Xunit;

public class TrainerTests
{
    readonly Player player = Scene.Start("trainer");
    /// <summary>
    /// Relies on field order: the player above must already have started the scene for this lookup
    /// to find its GraphIndicator.
    /// </summary>
    readonly GraphIndicator graph = Object.FindObjectOfType<GraphIndicator>();

    static ControlParamRod Rod(string name)
    {
        // Single throws if no rod or more than one rod carries the name.
        return Object.FindObjectOfType<ControlParamManager>().RodList.Single(r => r.CsvDataSet.Name == name);
    }

    static LineChart Chart(string name)
    {
        return Object.FindObjectsOfType<LineChart>().Single(c => c.gameObject.name == name);
    }

    static float Latest(string chart, int serie)
    {
        return Chart(chart).series.list[serie].data.Last().data[1];
    }

    [Fact]
    public void StartUpShowsTheReactivityTheRodsTheTabsAndTheLamp()
    {
        var shown = player.Run("show");
        // All rods start at 0, giving 0.0035 - 0.004 - 0.004 - 0.001 = -0.0055, the same sum the
        // rod-drive test uses with C1 at 0.
        Assert.Contains("Reactivity: Reactivity：-5.500E-003 dk/k", shown);
        Assert.Contains("SendLamp: SkipSend", shown);
        Assert.Equal(new[] { "C1", "C2", "C3" }, Object.FindObjectOfType<ControlParamManager>().RodList.Select(r => r.ButtonText.text).OrderBy(n => n));
        Assert.All(new[] { "C1", "C2", "C3" }, name => Assert.Equal(0, Rod(name).Slider.value));
        Assert.Equal(5, Object.FindObjectOfType<TabButtonGroup>().TabCanvasGroup.Count);
    }

    [Fact]
    public void PlotAdvancesFlatAndAPauseFreezesIt()
    {
        player.Run("click Plot", "wait 2");
        // Starting at -0.0055 with a source of 5500 is the steady state from the kinetics tests,
        // so the count stays at 100; the 0.15 s tolerance allows for frame timing.
        Assert.Equal(2f, graph.CurrentTime, 0.15f);
        Assert.Equal(graph.PointKineticsDatas.Count, Chart("MainChart").series.list[1].data.Count);
        Assert.All(graph.PointKineticsDatas, d => Assert.Equal(100f, d.NeutronCount, 0.01f));
        Assert.Contains("Stop", player.Run("show"));

        // A second click pauses: two more seconds change neither the time nor the point count, and
        // a third click resumes from the paused time.
        player.Run("click Plot");
        var (time, points) = (graph.CurrentTime, graph.PointKineticsDatas.Count);
        player.Run("wait 2");
        Assert.Equal((time, points), (graph.CurrentTime, graph.PointKineticsDatas.Count));

        player.Run("click Plot", "wait 1");
        Assert.Equal(time + 1f, graph.CurrentTime, 0.15f);
        // "show" prints the graph's current time with one decimal.
        Assert.Contains("CurrentTime：" + graph.CurrentTime.ToString("F1") + " s", player.Run("show"));
    }

    [Fact]
    public void AnAccelerationRateRunsThePlotFasterAndABadOneIsRefused()
    {
        player.Run("type Rate 5", "click Plot", "wait 2");
        // A rate of 5 runs 2 s of waiting as about 10 s of simulated time.
        Assert.Equal(10f, graph.CurrentTime, 0.6f);
        // Zero, negative and non-numeric rates are each refused, and the rate and its shown value
        // stay 5.
        foreach (var rate in new[] { "0", "-2", "fast" })
        {
            player.Run("type Rate " + rate);
            Assert.Equal(5f, graph.AccelerationRate);
            Assert.Contains("Rate: 5\n", player.Run("show"));
        }
    }

    [Fact]
    public void ARodIsSelectedDeselectedAndHeld()
    {
        player.Run("click C1");
        Assert.Equal(IsSelected.Selected, Rod("C1").ButtonSelected);
        // A click toggles the selection; holding the button for 1.5 s sets continuous selection
        // and appends ".Cont" on a new line to the label.
        player.Run("click C1", "wait 2");
        Assert.Equal(IsSelected.NotSelected, Rod("C1").ButtonSelected);
        player.Run("hold C1 1.5");
        Assert.Equal((IsSelected.ContinueSelected, "C1\n.Cont"), (Rod("C1").ButtonSelected, Rod("C1").ButtonText.text));
    }

    [Fact]
    public void TheRodDriveMovesSelectedRodsWithinTheTableAndAHeldRodWhileThePlotRuns()
    {
        player.Run("click C1", "hold Up 5");
        // Five seconds of Up move only the selected C1, to about 5; unselected C2 stays at 0.
        Assert.Equal(5f, Rod("C1").Slider.value, 0.1f);
        Assert.Equal(0, Rod("C2").Slider.value);
        // C1 at 5 contributes -0.0039495; the other terms are the excess and the C2 and C3
        // contributions.
        Assert.Equal(0.0035f - 0.0039495f - 0.004f - 0.001f, graph.Rho, 0.00001f);
        player.Run("hold Down 8");
        // Eight seconds of Down stop at 0, the lower end of the table.
        Assert.Equal(0, Rod("C1").Slider.value);

        // C2 is deselected from C1 and held into continuous mode, but it does not move while the
        // plot is stopped.
        player.Run("click C1", "hold C2 1.5", "hold Up 0.1", "wait 2");
        Assert.Equal(0, Rod("C2").Slider.value);
        player.Run("click Plot", "wait 3");
        // Once plotting, C2 moves about 1 cm per second on its own with its input field locked;
        // clicking it stops the motion and unlocks the field.
        Assert.Equal(3f, Rod("C2").Slider.value, 0.2f);
        Assert.False(Rod("C2").InputField.interactable);
        player.Run("click C2", "wait 1");
        var stopped = Rod("C2").Slider.value;
        player.Run("wait 1");
        Assert.Equal((stopped, true), (Rod("C2").Slider.value, Rod("C2").InputField.interactable));
    }

    [Fact]
    public void ATypedPositionMovesTheRodIsClampedAndTextIsRefused()
    {
        // C1 at 35 changes the reactivity from -0.0055 to -0.0043, so its contribution goes from
        // -0.004 to -0.0028.
        Assert.Contains("Reactivity：-4.300E-003 dk/k", player.Run("type C1 35", "show"));
        Assert.Equal((35f, "35.00cm"), (Rod("C1").Slider.value, Rod("C1").InputField.text));
        // Non-numeric text leaves both the slider and the formatted field unchanged, and 150 is
        // clamped to the maximum of 100.
        player.Run("type C1 deep");
        Assert.Equal((35f, "35.00cm"), (Rod("C1").Slider.value, Rod("C1").InputField.text));
        player.Run("type C1 150");
        Assert.Equal(100f, Rod("C1").Slider.value);
    }

    [Fact]
    public void AScramInsertsEveryRodAlongItsCurveAndLocksThemWhileItRuns()
    {
        player.Run("type C1 35", "type C2 60", "click Scram");
        // During the scram, clicks and typed positions print the lock message, and the second
        // scram is ignored.
        Assert.Contains("C1 is locked", player.Run("click C1", "type C2 10", "click Scram", "wait 0.4"));
        // 25 frames, half a second into the curve, put the rods 20 cm in; a second scram would have pushed them further.
        Assert.Equal(15f, Rod("C1").Slider.value, 0.1f);
        Assert.Equal(40f, Rod("C2").Slider.value, 0.1f);
        player.Run("wait 2");
        // Once the curve ends, every rod is at 0 and clickable again, and the reactivity is back
        // to its start-up value.
        Assert.All(new[] { "C1", "C2", "C3" }, name => Assert.Equal((0f, true), (Rod(name).Slider.value, Rod(name).Button.interactable)));
        Assert.Equal(-0.0055f, graph.Rho, 0.000001f);

        // A rod held in continuous move stops at the scram, stays locked while it runs and ends at its minimum.
        player.Run("hold C2 1.5", "hold Up 0.1", "click Plot", "wait 1", "click Scram");
        Assert.False(Rod("C2").InputField.interactable);
        player.Run("wait 2");
        // The held rod ends at 0 and is no longer selected.
        Assert.Equal((0f, IsSelected.NotSelected), (Rod("C2").Slider.value, Rod("C2").ButtonSelected));

        // A curve that inserts less than a rod is out still ends, with the rod at its minimum.
        File.WriteAllText(Application.dataPath + "/Resources/Scram.csv", "table\n0,0\n1,50\ntableend\n");
        // The new Player reads the rewritten Scram.csv from the same Assets copy, so the file must
        // be written before it is built.
        var shortCurve = new Player("trainer");
        PlayerLoop.Frame();
        shortCurve.Run("type C1 80", "click Scram", "wait 2");
        Assert.Equal((0f, true), (Rod("C1").Slider.value, Rod("C1").Button.interactable));
    }

    [Fact]
    public void TheSourceMovesOutAndInOnlyWhileThePlotRuns()
    {
        var lamp = Object.FindObjectOfType<Animator>();
        // Send and Return fire the lamp triggers, but with the plot stopped the source strength
        // stays at 5500.
        player.Run("click Send", "click Return", "wait 1");
        Assert.Equal(("ReturnSource", 5500f), (lamp.lastTrigger, graph.SourceStrength));

        player.Run("click Plot", "wait 0.5");
        // Half a second into the plot the source is partway out, then it reaches 0 with
        // ReturnFinish, and the count falls below 50.
        Assert.InRange(graph.SourceStrength, 1, 5499);
        player.Run("wait 5");
        Assert.Equal(("ReturnFinish", 0f), (lamp.lastTrigger, graph.SourceStrength));
        Assert.True(Latest("MainChart", 1) < 50);

        player.Run("click Return", "click Send", "wait 1");
        Assert.Equal("SendSource", lamp.lastTrigger);
        var sent = Latest("MainChart", 1);
        // The travel table's 3 s pass on the simulation clock, as for the return.
        player.Run("wait 2.5");
        Assert.Equal(("SendFinish", 5500f), (lamp.lastTrigger, graph.SourceStrength));
        // Sending the source back restores 5500 and lifts the count more than 30 above its value
        // when the send started.
        Assert.True(Latest("MainChart", 1) > sent + 30);
    }

    [Fact]
    public void IntegrationSumsTheCountWhileOnAndResets()
    {
        player.Run("click Plot", "click Integrate", "wait 1");
        // A flat count of 100 summed over one second is about 100, whose exponent form begins with
        // "1.0".
        Assert.StartsWith("1.0", Object.FindObjectsOfType<Text>().Single(t => t.gameObject.name == "IntegratedCount").text);
        // Switching integration off freezes the sum through a further second, and Reset sets it to
        // zero.
        player.Run("click Integrate");
        var integrated = Object.FindObjectsOfType<Text>().Single(t => t.gameObject.name == "IntegratedCount").text;
        Assert.Contains("IntegratedCount: " + integrated, player.Run("wait 1", "show"));
        Assert.Contains("IntegratedCount: 0.000E+000 count", player.Run("click Reset", "show"));
    }

    [Fact]
    public void TheExportWritesEveryPlottedStepAndIsRefusedBeforeAny()
    {
        // Before any plotting, Output prints the refusal message and writes no file.
        Assert.Contains("プロット中のみ出力が行われます", player.Run("click Output"));
        Assert.Empty(Directory.GetFiles(Application.dataPath + "/Resources", "output*"));

        player.Run("click Plot", "wait 1", "click Output");
        var lines = File.ReadAllLines(Directory.GetFiles(Application.dataPath + "/Resources", "output*.csv").Single());
        Assert.Equal("CurremtTime,NeutronCount,Rho", lines[0]);
        // One line per stored point, plus the header.
        Assert.Equal(graph.PointKineticsDatas.Count, lines.Length - 1);
        // The second point, at 0.1 s, holds the flat count of 100 and the float -0.0055 written
        // with its round-trip digits.
        Assert.Equal("0.1,100,-0.0055000004", lines[2]);
    }

    [Fact]
    public void AClickedTabRaisesItsCanvasAndTintsItsButton()
    {
        player.Run("click Tab4");
        foreach (var tab in Object.FindObjectOfType<TabButtonGroup>().TabCanvasGroup)
        {
            // "Tab4" has the zero-based index 3; only it is raised to sorting order 1 and tinted
            // (168, 206, 255), and every other tab is at 0 and white.
            var raised = tab.Index == 3;
            Assert.Equal(raised ? 1 : 0, tab.Canvas.sortingOrder);
            Assert.Equal(raised ? new Color(168 / 255f, 206 / 255f, 1f) : Color.white, tab.Button.image.color);
        }
    }

    [Fact]
    public void TheEstimatedReactivityTracksTheInputAtRestAndAfterARodMove()
    {
        player.Run("click Plot", "wait 1");
        // Series 1 holds the input reactivity and series 2 the estimate; they agree at rest and
        // again a second after C1 moves to 60, where the input reads -0.0030.
        Assert.Equal(Latest("RhoChart", 1), Latest("RhoChart", 2), 0.000001f);
        player.Run("type C1 60", "wait 1");
        Assert.Equal(-0.0030f, Latest("RhoChart", 1), 0.000001f);
        Assert.Equal(Latest("RhoChart", 1), Latest("RhoChart", 2), 0.00001f);
    }
}
