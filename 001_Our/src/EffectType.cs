namespace Our
{
	/// <summary>
	/// The kind of effect, which says where on an object it is shown.
	/// </summary>
	public enum EffectType
	{
		Particles
	}
}
