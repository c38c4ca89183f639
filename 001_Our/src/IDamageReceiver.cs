namespace Our
{
	/// <summary>
	/// Something that takes damage (a soldier, a cover, an emplacement, a destructable objective);
	/// its DamageHandlerComponent hands it the damage actions it receives.
	/// </summary>
	public interface IDamageReceiver
	{
		/// <summary>
		/// Takes the damage as its armour allows; returns the damage asked for.
		/// </summary>
		float TakeDamage(float damage);

		void TakeRawDamage(float damage);

		void ShowDamage(float damage);

		bool IsAlive();

		ActionCentral GetActionCentral();
	}
}
