/// <summary>
/// Declares four enums: two Off/Int/Float modes, a Default/Rho category and a three-state selection
/// value.
/// </summary>
public enum PeriodIndicationType
{
    Off,
    Int,
    Float
}

public enum RhoIndicationType
{
    Off,
    Int,
    Float
}

public enum RodCategory
{
    Default,
    Rho
}

public enum IsSelected
{
    NotSelected,
    Selected,
    ContinueSelected,
}
