// Stand-in for the studio's analytics (Veltalia.HogAnalytics): events are printed.
using UnityEngine;

namespace Veltalia
{
	public static class HogAnalytics
	{
		public static void skipTutorialStep(string step)
		{
			Debug.Log("HogAnalytics.skipTutorialStep(" + step + ")");
		}
	}
}
