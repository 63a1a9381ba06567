/*
 * Holds a power type for a pickup on the map, and once its health falls below zero it swaps to a
 * burn tile set, plays that animation and then clears its map tile and marks itself for deletion.
 */
namespace CymeVan
{
	public class PowerUpObject : BaseObject
	{
        private enum PowerUpAnim
        {
            Idle = 0,
        }

		protected PowerType		m_PowerType;
        protected bool          m_SwappedGraphics;

        public PowerUpObject()
        {
            m_Type = ObjectType.PowerUp;
            m_DoubleResSprites = true;
            // Construction reuses Reset so a new object starts in the same state as a reset one.
            Reset();
        }

        public override void Reset ()
        {
	        m_SwappedGraphics		= false;
	        m_PowerType				= PowerType.None;
	        base.Reset();
        }

        public override void Tick (float TimePassed)
        {
            if (m_ToBeDeleted)
                return;
            
            // Integer division maps pixel position to tile cells, e.g. m_PosX 40 gives column 2.
            int x = (int) m_PosX / 16, 
                y = (int) m_PosY / 16, 
                z = global.QueryMap((int)m_PosZ);
            if (m_Health < 0.0f)
            {
                m_Health = -1;
                // The flag makes the swap and animation restart happen once, not on every tick.
                if (!m_SwappedGraphics)
                {
                    m_SwappedGraphics = true;
                    SetTileInfo(CBoxBurnTI.TI, 0, 1);
                    m_CurrentAnim = 0;
                    m_Frame = 0;
                    m_Delay = 0;
                }

                // Removal waits for frame 6 with under one sixtieth of a second left of its delay.
                if (m_Frame == 6 && m_Delay >= m_AnimSpeed - (1.0f / 60.0f))
                {
                    global.m_ActiveGameInfo.m_GameBoard.ClearTile(false, z, x, y);
                    m_ToBeDeleted = true;
                }
            }
        }

        public void SetPowerType(PowerType power)
        {
	        m_PowerType			= power;
        }

        public PowerType QueryPowerType ()
        {
        	return m_PowerType;
        }
	}
}
