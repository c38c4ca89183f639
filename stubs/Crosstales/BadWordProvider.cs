// Stand-in for Crosstales Bad Word Filter's BadWordProvider (a source of bad words, in the asset loaded from its text
// resources): here a component holding its word list as given to it (by the host's scene or a test).
using System.Collections.Generic;
using UnityEngine;

namespace Crosstales.BadWord
{
	public class BadWordProvider : MonoBehaviour
	{
		public List<string> Words = new List<string>();
	}
}
