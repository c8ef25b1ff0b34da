// Graphics quality levels, best first.
public enum QualityConfig
{
	Ultra,
	High,
	MediumPlus,
	Medium,
	Low,
	Min,
}
