/*
 * The game's sound manager; its music and sounds live under Resources/Sound.
 */
using Zalvinix.Common.Sound;

namespace Zalvinix.SweetBall
{
    public class SoundManager : SoundManagerBase
    {
        /// <summary>
        /// The instance is created on first access of instance. It is a plain object, so Init still
        /// has to be called on it before anything plays.
        /// </summary>
        private static SoundManager mInstance;

        public static SoundManager instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new SoundManager();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// These folders go to SfxData.GetSfxData as the base for every music or sound name.
        /// </summary>
        protected override string musicFolder { get { return "Sound/Music"; } }
        protected override string soundFolder { get { return "Sound/Sfx"; } }
    }
}
