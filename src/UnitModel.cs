/// <summary>
/// Base for units, holding the id that every settings lookup uses.
/// </summary>
public abstract class UnitModel
{
	protected uint id;

	public UnitModel(uint id)
	{
		this.id = id;
	}

	public uint Id {
		get {
			return id;
		}
	}
}
