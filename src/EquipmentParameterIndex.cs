namespace Saga
{
	/// <summary>
	/// Stat keys of equipment; each name is the server key of that stat, as
	/// CharacterParameter.UpdateParameters reads it.
	/// </summary>
	public enum EquipmentParameterIndex
	{
		hp,
		heavy,
		physical_attack,
		magic_attack,
		physical_defense,
		magic_defense,
		agility,
		hit,
		dodge,
		critical,
	}
}
