/*
 * A destructible board block that can hold a power-up. Once its health is below zero, Tick
 * switches to the burn sheet a single time, plays the break sound and restarts the animation. When
 * the burn reaches frame 6 at the end of that frame's delay, Tick clears the block's board tile,
 * marks it for deletion and spawns its stored power-up at the same position.
 */
namespace CymeVan
{
    public class BreakableBlockObject : BaseObject
    {
        protected bool m_SwappedGraphics;
        protected PowerType m_PowerUp;

        enum BreakableBlockAnim
        {
            Idle = 0
        };

        public BreakableBlockObject()
            : base()
        {
            m_Type = ObjectType.BreakableBlock;
            m_DoubleResSprites = true;
            Reset();
        }

        public override void Reset()
        {
            m_SwappedGraphics = false;
            m_PowerUp = PowerType.None;


            base.Reset();
        }

        public override void Tick(float TimePassed)
        {
            if (m_ToBeDeleted)
                return;

            // Fixed 16-pixel tiles without the +8 rounding that QueryTileX uses.
            int tx = (int)m_PosX / 16;
            int ty = (int)m_PosY / 16;
            int tz = global.QueryMap((int)m_PosZ);

            if (m_Health < 0)
            {
                m_Health = -1;
                if (m_SwappedGraphics == false)
                {
                    SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.BoxDeath);

                    m_SwappedGraphics = true;

                    // The third argument forces animation on whatever the burn sheet's frame count
                    // is.
                    SetTileInfo(CBoxBurnTI.TI, 0, 1);

                    m_CurrentAnim = 0;
                    m_Frame = 0;
                    m_Delay = 0;
                }
                // UpdateSprite sets the delay back to 0 at each step, so this matches the last
                // tick before leaving frame 6, allowing 1/60 s of slack.
                if (m_Frame == 6 && m_Delay >= (m_AnimSpeed - 1.0f / 60.0f))
                {
                    global.m_ActiveGameInfo.m_GameBoard.ClearTile(false, tz, tx, ty);
                    m_ToBeDeleted = true;

                    if (m_PowerUp != PowerType.None)
                        global.m_ActiveGameInfo.m_ObjectManager.AddPowerUp((int)m_PosX, (int)m_PosY, (int)m_PosZ, m_PowerUp);
                }
            }
        }

        public override void AddExtraSprites(float sortposy, int x, int y)
        {
        }

        public void SetPowerUp(PowerType powerup)
        {
            m_PowerUp = powerup;
        }

        public PowerType QueryPowerUp() { return m_PowerUp; }
    }
}
