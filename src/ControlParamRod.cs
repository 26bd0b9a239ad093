/*
 * Binds one control's slider, input field and button to a data set and to a driver that maps x to
 * y. SetUp must run first: it finds the parent ControlParamManager, gives the driver the table and
 * sets the slider's range and start value. Every slider change calls the manager's SetRho.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ControlParamRod : MonoBehaviour
{
    public CsvDataSet CsvDataSet { get; set; } = new CsvDataSet();
    public ControlParamDriver Driver { get; set; } = new ControlParamDriver();
    ControlParamManager controlParamManager;
    public float XParam { get; private set; }
    public float YParam { get; private set; }
    public IsSelected ButtonSelected { get; private set; }
    [SerializeField] private Slider slider;
    [SerializeField] private InputField inputField;
    [SerializeField] private Button button;
    [SerializeField] private Text buttonText;
    /// <summary>
    /// Holds the last started timer coroutine for OnClickExit.
    /// </summary>
    IEnumerator setContinuedButtonSetect;
    public Slider Slider
    {
        get { return slider; }
    }
    public InputField InputField
    {
        get { return inputField; }
    }
    public Button Button
    {
        get { return button; }
    }
    public Text ButtonText
    {
        get { return buttonText; }
    }
    public void SetUp()
    {
        controlParamManager = GetComponentInParent<ControlParamManager>();
        // Added before the value is set below, so the start value can already trigger SetRho.
        slider.onValueChanged.AddListener((float d) =>
        {
            controlParamManager.SetRho();
        });
        Driver.ControlParams = CsvDataSet.DataTable;
        // The range is set first, so the start value is clamped to this table's limits.
        Slider.maxValue = Driver.MaxXParam();
        Slider.minValue = Driver.MinXParam();
        slider.value = CsvDataSet.InitXParam;
        buttonText.text = CsvDataSet.Name;
    }
    /// <summary>
    /// On a parse error, logs and restores the field from the previous XParam; otherwise clamps to
    /// the driver's range, e.g. 150 with a range of 0 to 100 becomes 100.
    /// </summary>
    public void SetXParam(string xParam)
    {
        try
        {
            XParam = float.Parse(xParam);
        }
        catch (System.FormatException e)
        {
            Debug.LogError(e);
            inputField.text = XParam.ToString("F2") + CsvDataSet.XUnit;
            return;
        }
        if (XParam < Driver.MinXParam())
        {
            XParam = Driver.MinXParam();
        }
        else if (XParam > Driver.MaxXParam())
        {
            XParam = Driver.MaxXParam();
        }
        inputField.text = XParam.ToString() + CsvDataSet.XUnit;
        slider.value = XParam;
    }
    /// <summary>
    /// No range check; the value is mirrored into the field and slider.
    /// </summary>
    public void SetXParam(float xParam)
    {
        XParam = xParam;
        inputField.text = XParam.ToString("F2") + CsvDataSet.XUnit;
        slider.value = XParam;
    }
    public void CalcYParam()
    {
        YParam = Driver.CalcYParam(XParam);
    }
    /// <summary>
    /// NotSelected turns light blue and starts the timer; ContinueSelected goes back to white with
    /// the plain name; Selected goes white and restarts the timer.
    /// </summary>
    public void SetButtonSelect()
    {
        if (ButtonSelected == IsSelected.NotSelected)
        {
            ButtonSelected = IsSelected.Selected;
            button.image.color = new Color(168.0f / 255.0f, 206.0f / 255.0f, 1.0f);
            setContinuedButtonSetect = SetContinuedButtonSetect();
            StartCoroutine(setContinuedButtonSetect);
        }
        else if (ButtonSelected == IsSelected.ContinueSelected)
        {
            ButtonSelected = IsSelected.NotSelected;
            button.image.color = Color.white;
            ButtonText.text = CsvDataSet.Name;
        }
        else
        {
            ButtonSelected = IsSelected.NotSelected;
            button.image.color = Color.white;
            setContinuedButtonSetect = SetContinuedButtonSetect();
            StartCoroutine(setContinuedButtonSetect);
        }
    }
    /// <summary>
    /// Sums Time.deltaTime per frame until one second passes, then marks the button continued and
    /// green, with a second label line.
    /// </summary>
    IEnumerator SetContinuedButtonSetect()
    {
        var pressedTime = 0f;
        while (pressedTime < 1f)
        {
            pressedTime += Time.deltaTime;
            yield return null;
        }
        ButtonSelected = IsSelected.ContinueSelected;
        button.image.color = new Color(28.0f / 255.0f, 255.0f / 255.0f, 85.0f / 255.0f);
        buttonText.text = CsvDataSet.Name + "\n.Cont";
    }
    public void OnClickExit()
    {
        StopCoroutine(setContinuedButtonSetect);
    }
}
