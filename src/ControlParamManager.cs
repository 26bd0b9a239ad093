/*
 * Creates one rod UI object for each CSV in the Resources folder whose name contains DataSet, and
 * moves selected rods' sliders through press-and-hold buttons or a continuous-move mode. It sums
 * the reactivity of Rho-category rods into the graph indicator. It also runs a scram that drives
 * the Rho rods toward their minimum along the Scram time curve. A held button calls MoveSlider
 * once per frame through ContinuePointerDown, while each rod in continuous mode gets its own
 * coroutine, tracked in continueMoveSliderList. The shared isScram flag stops continuous moves and
 * blocks a second scram.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ControlParamManager : MonoBehaviour
{

    /// <summary>
    /// Direction passed from the button handlers to MoveSlider and the continuous coroutine; Up
    /// raises the slider value and Down lowers it.
    /// </summary>
    public enum RodStatus
    {
        Up,
        Down,
    };

    private List<ControlParamRod> rodList = new List<ControlParamRod>();
    public List<ControlParamRod> RodList { get { return this.rodList; }  }

    /// <summary>
    /// Table of scram time against inserted amount; Scram reads CalcYParam and the axis maxima from
    /// it.
    /// </summary>
    private ControlParamDriver scramDriver = new ControlParamDriver();

    private List<string> csvNameList;

    [SerializeField]
    private GameObject rodInstance;
    [SerializeField]
    private GameObject rodParent;

    [SerializeField]
    private Text rhoIndicator;
    [SerializeField]
    private GraphIndicator graphIndicator;
    private bool isPointerDown;
    /// <summary>
    /// Rods with a running CotinueMoveSlider coroutine; MoveSlider checks this list so a held
    /// button does not start a new coroutine for the same rod every frame.
    /// </summary>
    private List<ControlParamRod> continueMoveSliderList = new List<ControlParamRod>();

    //スクラム機能起動で初期化
    private bool isScram;


    private void Awake()
    {
        //csvファイルの名前からRodインスタンスを生成
        List<string> csvNameAllList = Directory.GetFiles(Application.dataPath + "/Resources", "*.csv").ToList();
        // Names are kept without extension, and only those containing DataSet become rods. rodList
        // and csvNameList share indices, so rod i gets the data of file i in the second loop.
        this.csvNameList = csvNameAllList.Select(x => Path.GetFileNameWithoutExtension(x)).Where(x => x.Contains("DataSet")).ToList();
        for (int i = 0; i < this.csvNameList.Count; i++)
        {
            // GetComponent on the new instance is added directly, so the prefab is expected to
            // carry a ControlParamRod.
            var inistantiatedRod = Instantiate(this.rodInstance, this.rodParent.transform);
            this.rodList.Add(inistantiatedRod.GetComponent<ControlParamRod>());
        }
        //Csvファイルで決められているデータを入力,制御棒をセットアップ
        for (int i = 0; i < this.rodList.Count; i++)
        {
            this.rodList[i].CsvDataSet = CsvParser.CsvParseToCsvDataSet(this.csvNameList[i]);
            this.rodList[i].SetUp();
        }

        //ScramのParam読み込み
        this.scramDriver.SetUp("Scram");
    }

    void Start()
    {
        // Start runs after this object's Awake, so every rod already has its CsvDataSet when the
        // reactivity is first summed.
        this.SetRho();
    }

    public void MoveSlider(RodStatus status)
    {
        foreach (var rod in this.rodList)
        {
            // A rod in continuous mode is handed to its own coroutine once; later calls skip it
            // while it is still listed.
            if (rod.ButtonSelected == IsSelected.ContinueSelected && !this.continueMoveSliderList.Any(x => x == rod))
            {
                this.continueMoveSliderList.Add(rod);
                StartCoroutine(this.CotinueMoveSlider(rod,status));
            }
            if (rod.ButtonSelected == IsSelected.Selected)
            {
                Slider rodSlider = rod.Slider;

                if (status == RodStatus.Up)
                {
                    // A slider already at its limit is skipped with continue, so the other
                    // selected rods still move this frame.
                    if (rodSlider.value >= rodSlider.maxValue)
                    {
                        continue;
                    }
                    // The step scales with frame time, the indicator's Dt and AccelerationRate,
                    // and the rod's Speed. For example, deltaTime 0.02, Dt 1, rate 1 and Speed 5
                    // move the slider by 0.1.
                    rodSlider.value += Time.deltaTime * graphIndicator.Dt * graphIndicator.AccelerationRate * rod.CsvDataSet.Speed;
                }
                else if (status == RodStatus.Down)
                {
                    if (rodSlider.value <= rodSlider.minValue)
                    {
                        continue;
                    }
                    rodSlider.value -= Time.deltaTime * graphIndicator.Dt * graphIndicator.AccelerationRate * rod.CsvDataSet.Speed;
                }
            }

        }
    }


    /// <summary>
    ///連続的なスライダー移動
    /// </summary>
    /// <param name="rod"></param>
    /// <param name="status"></param>
    /// <returns></returns>
    IEnumerator CotinueMoveSlider(ControlParamRod rod, RodStatus status)
    {
        Slider rodSlider = rod.Slider;
        // Manual slider and field input stay locked while the rod moves on its own.
        rod.Slider.interactable = false;
        rod.InputField.interactable = false;
        // The loop ends when the rod leaves continuous mode, when a scram starts, or when the
        // slider hits its limit through break.
        while (rod.ButtonSelected == IsSelected.ContinueSelected && !isScram)
        {
            //プロットが終了している場合はスライダーが動作していないため
            if (!graphIndicator.IsPlotData) 
            {
                yield return null;
                continue;
            }

            if (status == RodStatus.Up)
            {
                if (rodSlider.value >= rodSlider.maxValue)
                {
                    break;
                }
                rodSlider.value += Time.deltaTime * graphIndicator.Dt * graphIndicator.AccelerationRate * rod.CsvDataSet.Speed;
            }
            else if (status == RodStatus.Down)
            {
                if (rodSlider.value <= rodSlider.minValue)
                {
                    break;
                }
                rodSlider.value -= Time.deltaTime * graphIndicator.Dt * graphIndicator.AccelerationRate * rod.CsvDataSet.Speed;
            }

            yield return null;
        }

        // Selection is reset only when the rod reached its limit or a scram began, not when the user
        // deselected it; during a scram the inputs stay locked until the scram ends.
        if(rod.ButtonSelected == IsSelected.ContinueSelected) { 
            rod.SetButtonSelect();
        }
        rod.Slider.interactable = !isScram;
        rod.InputField.interactable = !isScram;
        // Removing the rod last lets MoveSlider start a fresh coroutine the next time the rod is
        // in continuous mode.
        this.continueMoveSliderList.Remove(rod);
    }

    public void RodUpOnPointerDown()
    {
        isPointerDown = true;
        // Each press starts a coroutine that repeats MoveSlider every frame until OnPointerUp
        // clears isPointerDown.
        StartCoroutine(ContinuePointerDown(RodStatus.Up));
    }

    public void RodDownOnPointerDown()
    {
        isPointerDown = true;
        StartCoroutine(ContinuePointerDown(RodStatus.Down));
    }

    public void OnPointerUp()
    {
        // Clearing the shared flag ends every ContinuePointerDown coroutine on its next frame,
        // whichever button started it.
        isPointerDown = false;
    }

    //長押しで連続的な挙動
    IEnumerator ContinuePointerDown(RodStatus status)
    {
        while (isPointerDown)
        {
            MoveSlider(status);
            yield return null;
        }
    }


    //制御棒稼働後，GraphIndicatorでの表示を評記載する
    public void SetRho()
    {
        // The total starts from the indicator's excess reactivity, and each Rho rod recomputes its
        // YParam and adds it. For example, excess 0.001 with rods giving -0.0004 and -0.0003
        // yields 0.0003.
        float rho = graphIndicator.ExcessReactivity;
        foreach (var item in this.rodList)
        {
            if (item.CsvDataSet.RodCategory == RodCategory.Rho)
            {
                item.CalcYParam();
                rho += item.YParam;
            }
        }
        // Rho is stored on the indicator before the text is built. Off shows only the label, Int
        // shows one significant digit ("E0"), and Float shows four ("E3").
        graphIndicator.Rho = rho;
        switch (graphIndicator.RhoIndicationType)
        {
            case RhoIndicationType.Off:
                rhoIndicator.text = "Reactivity：";
                break;
            case RhoIndicationType.Int:
                rhoIndicator.text = "Reactivity：" + rho.ToString("E0") + " dk/k";
                break;
            case RhoIndicationType.Float:
                rhoIndicator.text = "Reactivity：" + rho.ToString("E3") + " dk/k";
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// スクラム実行中はデータ転送ボタンを無効
    /// スクラム中にプロット,ボタンが押されていこともできる
    /// 並行して行われない(待機時間やスライダーの有効などで対応できるのであれば新規作成しない)
    /// </summary>
    public void activateScram()
    {
        // A call during a running scram returns at once, so only one Scram coroutine runs at a
        // time.
        if (isScram)
        {
            return;
        }
        else
        {
            isScram = true;
        }
        StartCoroutine(Scram());
    }

    IEnumerator Scram()
    {
        // Every rod, not only the Rho ones, is locked, buttons included.
        foreach(var rod in this.rodList)
        {
            rod.Slider.interactable = false;
            rod.InputField.interactable = false;
            rod.Button.interactable = false;
        }

        // Only Rho-category rods are driven and counted; the others are just locked and reset
        // afterwards.
        var rods = this.rodList.Where(x => x.CsvDataSet.RodCategory == RodCategory.Rho).ToList();
        int finishedCount = 0;
        float time = 0f;
        float insertValue = 0;
        //すべての棒を対象
        while (finishedCount < rods.Count && insertValue < this.scramDriver.MaxYParam())
        {
            float preInserValue = insertValue;
            // insertValue is the cumulative amount at the current scram time, and only the change
            // since the previous frame is applied. For example, 0.3 then 0.5 lowers each slider by
            // 0.2.
            insertValue = this.scramDriver.CalcYParam(time);

            // The count is rebuilt each frame, so it reflects only the rods at their minimum now.
            finishedCount = 0;
            foreach (var rod in rods)
            {
                Slider slider = rod.Slider;
                //MinValue - ActualValue  %の誤差
                if (slider.value - slider.minValue <= 0.001)
                {
                    finishedCount++;
                }
                else
                {
                    // Each moving rod drops by the same increment, regardless of its own Speed.
                    slider.value -= (insertValue - preInserValue);
                }
            }
            yield return null;

            // Time is clamped at the table end so CalcYParam stays in range; once the curve is
            // complete the loop ends, and a rod not yet at its minimum is put there below.
            time += Time.deltaTime * this.graphIndicator.AccelerationRate;
            if(time > scramDriver.MaxXParam()) 
            {
                time = scramDriver.MaxXParam();
            }
        }

        
        foreach (var rod in this.rodList)
        {
            rod.Slider.value = rod.Slider.minValue;
            rod.Slider.interactable = true;
            rod.InputField.interactable = true;
            rod.Button.interactable = true;
        }
        // isScram is cleared last. A continuous-move coroutine that ended during the scram left
        // its rod locked, and the loop above has unlocked it.
        isScram = false;
    }



}
