using UnityEngine;

namespace Bravivio
{
	public static class Utils
	{
		/// <summary>
		/// Level data lives under Resources/World_{world}/SubWorld_{subWorld}, one GameLevel a file.
		/// </summary>
		public static int GetNumLevels (int world, int subWorld)
		{
			return Resources.LoadAll<GameLevel> ("World_" + world + "/SubWorld_" + subWorld).Length;
		}
	}
}
