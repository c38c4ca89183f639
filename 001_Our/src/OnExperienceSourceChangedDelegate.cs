/*
 * Callback that is handed the experience source that changed.
 */
namespace Our
{
	public delegate void OnExperienceSourceChangedDelegate( IExperienceSource experienceSource );
}
