/*
 * Drives the "core" scene through the Player and checks the rod schedule, the power map planes,
 * the detector's reactivity and the CSV export. Each test gets a fresh scene and Assets copy from
 * Scene.Start or Scene.NewAssets. It then types commands through Scene.Run, with one frame after
 * each, and reads results back from scene objects found by type. Rows returns
 * SimulatorOutput.OutputDatas, one record per simulated step, and the schedule, reactivity and
 * export checks compare against it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class CoreTests
{
    /// <summary>
    /// The texts "1" to "6", which the scene should print one per step over six waited seconds; the
    /// trailing newline's empty entry is dropped before comparing.
    /// </summary>
    static readonly string[] Steps = Enumerable.Range(1, 6).Select(i => i.ToString()).ToArray();

    static OutputData[] Rows()
    {
        return Object.FindObjectOfType<SimulatorOutput>().OutputDatas.ToArray();
    }

    [Fact]
    public void TheRodFollowsTheScheduleAStepASecondThenStaysWhereItIsLeft()
    {
        var player = Scene.Start("core");
        Assert.Equal(Steps, player.Run("wait 6").Split('\n', StringSplitOptions.RemoveEmptyEntries));
        var rod = Object.FindObjectOfType<Slider>();
        Assert.Equal(60, rod.value);
        player.Run("wait 15", "type Rod 70", "wait 2");
        // Twenty-four steps: five each at 50, 60 and 40, then 50 held until the typed 70 shows in
        // the last two rows.
        Assert.Equal(new float[] { 50, 50, 50, 50, 50, 60, 60, 60, 60, 60, 40, 40, 40, 40, 40, 50, 50, 50, 50, 50, 50, 50, 70, 70 }, Rows().Select(r => r.Rodpos));
        Assert.Equal(70, rod.value);
    }

    [Fact]
    public void EachPlaneGetsItsSliceOfThePowerMapNormalizedByItsMaximum()
    {
        Scene.Start("core").Run("wait 1");
        var planes = Object.FindObjectsOfType<PowerMapRendering>().ToDictionary(p => p.gameObject.name);
        // Copies a plane's private compute buffer through reflection, 55 columns by height rows of
        // floats.
        float[] Plane(string name, int height)
        {
            var values = new float[55 * height];
            ((ComputeBuffer)typeof(PowerMapRendering).GetField("m_shaderBuffer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(planes[name])).GetData(values);
            return values;
        }
        // The side planes are 55 by 100 and the others 55 by 55; every value of the first step's
        // map lies in 0..1.
        Assert.All(Plane("m_leftSidePlaneRendering", 100), v => Assert.InRange(v, 0, 1));
        Assert.Equal(1f, Plane("m_middlePlaneRendering", 55).Max(), 0.0001f);

        // A map whose every cell holds its own index shows which cell lands where.
        var map = Enumerable.Range(0, 302500).Select(i => (double)i).ToArray();
        Object.FindObjectOfType<RenderingManager>().RenderPowerMap(map, 302499);
        void Check(string name, int height, Func<int, int> cell)
        {
            Assert.Equal(Enumerable.Range(0, 55 * height).Select(i => (float)(cell(i) / 302499.0)), Plane(name, height));
        }
        Check("m_lowerPlaneRendering", 55, i => 99 * 3025 + i);
        Check("m_middlePlaneRendering", 55, i => 50 * 3025 + i);
        Check("m_upperPlaneRendering", 55, i => i);
        // Right side: output i = 56 gives layer 1, column 1, at fixed row 54, so it holds cell
        // 3025 + 2970 + 1 = 5996.
        Check("m_rightSidePlaneRendering", 100, i => i / 55 * 3025 + 54 * 55 + i % 55);
        // Left side: output i = 56 gives layer 1, row 1, at fixed column 0, so it holds cell 3025
        // + 55 = 3080.
        Check("m_leftSidePlaneRendering", 100, i => i / 55 * 3025 + i % 55 * 55);
    }

    [Fact]
    public void TheDetectorReadsNoReactivityWhileTheRodHoldsAndItsSignAfterAMove()
    {
        Scene.Start("core").Run("wait 15");
        var rows = Rows();
        // Zero to eight places while the schedule holds the rod at 50, positive after it steps to
        // 60 and negative at the fifteenth step, after the drop to 40.
        Assert.All(rows.Take(5), r => Assert.Equal(0, r.Paramvalue, 8));
        Assert.All(rows.Skip(5).Take(5), r => Assert.True(r.Paramvalue > 0));
        Assert.True(rows[14].Paramvalue < 0);
    }

    [Fact]
    public void TheExportWritesEveryStepAndIsRefusedBeforeAny()
    {
        Scene.NewAssets();
        // The Player is built without a first frame, so no step has been output when Output is
        // clicked and only the refusal message is printed.
        var player = new Player("core");
        Assert.Contains("プロット中のみ出力が行われます", player.Run("click Output"));
        Assert.Empty(Directory.GetFiles(Application.dataPath + "/Resources", "output*"));

        player.Run("wait 3", "click Output");
        var lines = File.ReadAllLines(Directory.GetFiles(Application.dataPath + "/Resources", "output*.csv").Single());
        Assert.Equal("CurremtTime,RodPosition,Reactivity", lines[0]);
        // Only the first data row is compared whole; later rows are cut to their first five
        // characters, time and rod position, because their reactivity value is not fixed.
        Assert.Equal(new[] { "0,50,0", "1,50,", "2,50,", "3,50," }, lines.Skip(1).Select(l => l.Substring(0, l.StartsWith("0,") ? l.Length : 5)));
    }
}
