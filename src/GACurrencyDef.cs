/// <summary>
/// Currencies reported to GameAnalytics.
/// </summary>
public enum GACurrencyDef
{
    exp,
    diamonds
}
