namespace Our
{
	/// <summary>
	/// A GUI component that shows the skill tree of some game data.
	/// </summary>
	public interface IComponentWithGameDataWithSkillTree
	{
		IGameDataWithSkillTree GameDataWithSkillTree { get; }
	}
}
