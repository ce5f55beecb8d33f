/// <summary>
/// Stat ids by position: None is 0, SilverBullet is 1.
/// </summary>
public enum EStatNames
{
	None,
	SilverBullet,
}
