/// <summary>
/// Where an item's image sits on the character: its anchored position.
/// </summary>
public class PositionInfo
{
	public float x;
	public float y;

	public PositionInfo(float x, float y)
	{
		this.x = x;
		this.y = y;
	}
}
