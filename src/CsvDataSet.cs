/*
 * Holds one control's parsed CSV settings: display name, category, axis units, speed, start x and
 * its x-to-y table.
 */
using System.Collections.Generic;

public class CsvDataSet
{
    public string Name { get; set; }
    public RodCategory RodCategory { get; set; }
    public string XUnit { get; set; }
    public string YUnit { get; set; }
    public float Speed { get; set; } = 1.0f;
    public float InitXParam { get; set; }
    public List<ControlParam> DataTable { get; set; } = new List<ControlParam>();
}
