/// <summary>
/// Quality tiers in ascending order, from NotSupport at 0 up to Max at 4.
/// </summary>
public enum QualityLevel
{
    NotSupport,
    Low,
    Medium,
    High,
    Max,
}
