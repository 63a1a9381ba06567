/*
 * Holds 25 best-time slots, each starting at UNSET_TIME so that slots without a recorded time can
 * be recognized.
 */
using Microsoft.Xna.Framework;

namespace CymeVan
{
    public class SaveInfo
    {
        public static float UNSET_TIME = 999999.0f;

        public float[] m_BestTimes = new float[25];

        public SaveInfo()
        {
            for (int i = 0; i < 25; ++i)
                m_BestTimes[i] = UNSET_TIME;
        }
    }
}
