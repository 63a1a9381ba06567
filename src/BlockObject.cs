/*
 * Counts hits on each of a breakable block's four sides and folds them into a four-bit damage mask
 * that also serves as the sprite frame. SetDamageToSide can spread heavy damage to the
 * perpendicular sides and, once every side is worn, drops health below zero. Tick then, a single
 * time, clears the board tile, flags it as holding a destroyed block and shows the destroyed
 * frame.
 */
namespace CymeVan
{
    public class BlockObject : BaseObject
    {
        public enum BlockAnim
        {
            Idle = 0,

        };

        /// <summary>
        /// With recursion allowed, a side whose count is from 8 to 16 passes one hit to each
        /// perpendicular side.
        /// </summary>
        static int HITS_TO_BREAK_BLOCK = 8;

        /// <summary>
        /// Hit count per side, indexed by the side's enum value; the side's bit in m_DamagedSides
        /// is set from its third hit.
        /// </summary>
        protected int[] m_DamagePerSide = new int[4];
        protected int m_DamagedSides;
        protected bool m_SwappedGraphics;

        public BlockObject()
            : base()
        {
            m_Type = ObjectType.Block;
            Reset();
        }
        public override void Reset()
        {
            m_DamagedSides = 0;
            m_DamagePerSide[0] = 0;
            m_DamagePerSide[1] = 0;
            m_DamagePerSide[2] = 0;
            m_DamagePerSide[3] = 0;
            m_SwappedGraphics = false;
            base.Reset();
        }
        public override void Tick(float TimePassed)
        {

            if (m_ToBeDeleted)
                return;



            int posx = (int)m_PosX / 16;
            int posy = (int)m_PosY / 16;
            int map = global.QueryMap((int)m_PosZ);

            if (m_Health < 0)
            {
                m_Health = -1;
                // The flag keeps the board update to one tick, since health stays at -1
                // afterwards.
                if (!m_SwappedGraphics)
                {
                    m_SwappedGraphics = true;
                    global.m_ActiveGameInfo.m_GameBoard.ClearTile(false, map, posx, posy);
                    global.m_ActiveGameInfo.m_GameBoard.SetTileHasDestroyedBlock(map, posx, posy, true);
                    // Frame 16 lies just past the 0 to 15 range that m_Frame takes from the damage
                    // mask.
                    m_Frame = (int)BlockAnim.Idle + 16;


                }
            }
        }

        public override void AddExtraSprites(float sortposy, int x, int y)
        {
         
        }

        public int SetDamageToSide(BlockSide side)
        {
            return SetDamageToSide(side, false, false, false);
        }
        public int SetDamageToSide(BlockSide side, bool allowdestruction)
        {
            return SetDamageToSide(side, allowdestruction, false, false);
        }

        public int SetDamageToSide(BlockSide side, bool allowdestruction, bool allowrecursion)
        {
            return SetDamageToSide(side, allowdestruction, allowrecursion, false);
        }
        public int SetDamageToSide(BlockSide side, bool allowdestruction, bool allowrecursion, bool recursive)
        {
         
            // Destruction needs all four bits set and every count at 4 or more; that call returns
            // 1 without counting a hit.
            if (m_DamagedSides == 0xF)
            {
                if (allowdestruction && m_DamagePerSide[0] > 3 && m_DamagePerSide[1] > 3 &&
                   m_DamagePerSide[2] > 3 && m_DamagePerSide[3] > 3)
                {

                    m_Health = -1;
                    return 1;

                }
            }
            
            
            // A mirrored block counts left hits as right and right hits as left; the nested calls
            // below go through this swap too.
            if (m_FlipHorizontal)
            {
                if (side == BlockSide.Right)
                    side = BlockSide.Left;
                else if (side == BlockSide.Left)
                    side = BlockSide.Right;
             }

            m_DamagePerSide[(int)side]++;

            // Those calls may spread back to this side's pair while their own counts are in range;
            // each call adds a hit, so the 16 cap ends the chain.
            if (allowrecursion && m_DamagePerSide[(int)side] >= HITS_TO_BREAK_BLOCK && m_DamagePerSide[(int)side] <= HITS_TO_BREAK_BLOCK * 2)
            {
                if ((int)side == (int)BlockSide.Bottom || side == BlockSide.Top)
                {
                    SetDamageToSide(BlockSide.Left, false, true, true);
                    SetDamageToSide(BlockSide.Right, false, true, true);
                }
                else
                {
                    SetDamageToSide(BlockSide.Bottom, false, true, true);
                    SetDamageToSide(BlockSide.Top, false, true, true);
                }
            }
            
            if (m_DamagePerSide[(int)side] > 2)
            {
                m_DamagedSides = m_DamagedSides | (1 << (int)side);
                
            }

          
            m_Frame = m_DamagedSides;

            return 0;
        }

        public int QueryDamageBits()
        {
            return m_DamagedSides;
        }

        public int SetDamageBits(int damage)
        {
            m_DamagedSides = damage;
            // Set bits get a count of 3, enough to read as damaged; counts for clear bits keep
            // their values.
            for (int i = 0; i < global.NUM_BLOCK_SIDES; i++)
            {
                if ((damage & (1 << i)) > 0)
                    m_DamagePerSide[i] = 3;
            }

            return damage;
        }
        public void SetDestroyed()
        {
            m_Health = -1;
        }
    }
}
