/*
 * Holds the bomb explosion's sprite layout as static tables and gathers them into TI on first use
 * of the class: one animation, Explode, covering all 9 frames from offset 0, each frame 16 wide
 * and 32 high.
 */
namespace CymeVan
{
	public static class CBombExplodeTI
	{
		public static int BombExplodeNumFrames = 9;
		public static int BombExplodeNumAnims = 1;

		public static int[] BombExplodeAnimFrames = {
			9
		};

		public static int[] BombExplodeAnimFrameOffset = {
			0
		};

		public static int[] BombExplodeTilesOrigWidth = {
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
		};

		public static int[] BombExplodeTilesOrigHeight = {
			32,
			32,
			32,
			32,
			32,
			32,
			32,
			32,
			32,
		};

		public static int BombExplodeTilesMinWidth = 13;
		public static int BombExplodeTilesMinHeight = 14;

		public enum BombExplodeAnims
		{
			Explode = 0,
		};

		public static TilesInfo TI;

		/// <summary>
		/// Static field initializers run before this body, so every table is already set when it is
		/// copied into TI.
		/// </summary>
		static CBombExplodeTI()
		{
			TI.TIType = TITypes.CBombExplodeTI;
			TI.numFrames = BombExplodeNumFrames;
			TI.numAnims = BombExplodeNumAnims;
			TI.numAnimFrames = BombExplodeAnimFrames;
			TI.AnimFrameOffset = BombExplodeAnimFrameOffset;
			TI.OrigWidth = BombExplodeTilesOrigWidth;
			TI.OrigHeight = BombExplodeTilesOrigHeight;
			TI.MinWidth = BombExplodeTilesMinWidth;
			TI.MinHeight = BombExplodeTilesMinHeight;
		}
	}
}
