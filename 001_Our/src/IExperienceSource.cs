namespace Our
{
	/// <summary>
	/// Something that adds to the commander's experience; it raises OnExperienceSourceChanged when
	/// its share changes.
	/// </summary>
	public interface IExperienceSource
	{
		OnExperienceSourceChangedDelegate OnExperienceSourceChanged { get; set; }

		int CalcCurrentExperience();
	}
}
