/*
 * Raises the source's OnExperienceSourceChanged delegate with the source itself as argument, and
 * does nothing when no handler is attached.
 */
using UnityEngine;

namespace Our
{
    public static class ExperienceSourceExtensions
    {
        // METHODS

        public static void ExperienceSourceChanged( this IExperienceSource experienceSource )
        {
            if( experienceSource.OnExperienceSourceChanged != null )
            {
                experienceSource.OnExperienceSourceChanged( experienceSource );
            }
        }
    }
}
