/*
 * Holds what is needed to play one sound effect; GetSfxData sets full volume with no delay,
 * fade-in or loop.
 */
namespace Zalvinix.Common.Sound
{
    public struct SfxData
	{
		public string	folder;
		public string	sfx;
		public float	volume;
		public float	delay;
		public float	fadein;
		public bool 	loop;

		public static SfxData	GetSfxData(string folder, string sfx)
		{
			SfxData s = new SfxData();
			s.folder = folder;
			s.sfx = sfx;
			s.volume = 1;
			s.delay = 0;
			s.fadein = 0;
			s.loop = false;
			
			return s;
		}
	}
}
