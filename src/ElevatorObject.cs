/*
 * Moves an elevator between height 0 and game.LEVEL2_Z on the round clock: TouchElevator schedules
 * a move, Tick starts it once that time has passed and slides m_PosZ at ELEVATORSPEED until the
 * far end, then counts down a pause before IsElevatorReadyToMove is true again. m_TimeToMove is -1
 * while nothing is scheduled.
 */
using game = CymeVan.global;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CymeVan
{
    public class ElevatorObject : BaseObject
    {
		public static float ELEVATORPAUSEAFTERMOVING = 1.0f;
		public static float ELEVATORDELAY = 1.0f;
		public static float ELEVATORSPEED = 270.0f;

		protected float m_TimeToMove;
		protected float m_TimeBeforeNextMove;
		protected bool m_Moving;
		protected float m_Dir;
		protected int m_ElevatorNumber;
		protected bool m_ShowHiders;
		protected float m_InitialZ;

		public ElevatorObject()
        {
            m_Type = ObjectType.Elevator;
            Reset();
        }

	    public override void Reset()
		{
			m_TimeToMove = -1.0f;
			m_TimeBeforeNextMove = 0.0f;
			m_Moving = false;
			m_Dir = 0.0f;
			m_ElevatorNumber = 0;
			base.Reset();
		}

		public void SetShowHiders(bool show )
		{
			m_ShowHiders = show;
		}

		public void SetInitialZ(float z)
		{
			m_InitialZ = z;
		}

		public void ResetToInitialZ()
		{
			SetPosZ( m_InitialZ );
		}

        public override void Tick(float TimePassed)
		{
			if (m_ToBeDeleted)
			{
				return;
			}

			if (!m_Moving && m_TimeToMove != -1.0f && m_TimeToMove < game.m_ActiveGameInfo.m_TimeSinceRoundStarted)
			{
				m_TimeBeforeNextMove = ELEVATORPAUSEAFTERMOVING;
				m_TimeToMove = -1.0f;
				m_Moving = true;
				m_Dir = 0.0f;

				// Exact equality works here because every stop assigns exactly 0 or LEVEL2_Z.
				if (m_PosZ == 0.0f) {
					m_Dir = 1.0f * ELEVATORSPEED;
				}

                if ( m_PosZ == (float) game.LEVEL2_Z)
                {
					m_Dir = -1.0f * ELEVATORSPEED;
				}
			}

			if (m_Moving)
			{
				m_PosZ += m_Dir * TimePassed;

				if (m_PosZ < 0)
				{
					m_PosZ = 0;
					m_Moving = false;
				}

				if (m_PosZ > (float)game.LEVEL2_Z)
				{						
					m_PosZ = (float)game.LEVEL2_Z;
					m_Moving = false;
				}
            }
			else
			{
				// The pause set when the move began counts down only once the elevator has
				// stopped; after ELEVATORPAUSEAFTERMOVING seconds at rest it turns negative and
				// the elevator is ready.
				if (m_TimeBeforeNextMove >= 0)
				{
                    m_TimeBeforeNextMove -= TimePassed;
				}
			}
        }

		public override void AddExtraSprites(float sortposy, int x, int y)
		{
			int ranged = m_ElevatorNumber;
			int rangez = 0;
			// Numbers 2 and 3 map to ranged 0 and 1 with rangez 1, so 3 yields (1, 1), while 0 and
			// 1 keep rangez 0.
			if (ranged >= 2) { ranged -= 2; rangez = 1; }

			if (m_ShowHiders)
			{
				DrawSprite(CElevatorHidersBottomTI.TI, x, (int)m_PosY - 4, Directions.OBJECTDIR_Down, 0, sortposy + 1, ranged, rangez);
				DrawSprite(CElevatorHidersTopTI.TI, x, (int)m_PosY - 4, Directions.OBJECTDIR_Down, 1, sortposy + 1, ranged, rangez);                
            }
		}

		public void SetElevatorNumber(int number)
		{
			m_ElevatorNumber = number;
			// Reads m_PosY as it is at the time of the call, so the position should be set first.
			m_OverrideSortPos = (int)m_PosY - 32;
		}

		public bool IsElevatorReadyToMove()
		{
			if (m_TimeBeforeNextMove >= 0)
			{
				return false;
			}
			return true;
		}

		public void TouchElevator(float TimeToMove)
		{
            SoundPlayer.PlaySound( SoundPlayer.WelmeLiaSound.Elevator );

			// Clamps the request into [now, now + ELEVATORDELAY]: with the round clock at 10, a
			// request of 8 becomes 10 and one of 12.5 becomes 11.
			if (TimeToMove < game.m_ActiveGameInfo.m_TimeSinceRoundStarted)
			{
				TimeToMove = game.m_ActiveGameInfo.m_TimeSinceRoundStarted;
			}

			if (TimeToMove - game.m_ActiveGameInfo.m_TimeSinceRoundStarted > ELEVATORDELAY)
			{
				TimeToMove = game.m_ActiveGameInfo.m_TimeSinceRoundStarted + ELEVATORDELAY;
			}

			// A touch during travel snaps the elevator to the end it was heading for.
			if (m_Moving)
			{
				m_Moving = false;
			    if (m_Dir < 0)
				{
					m_PosZ = 0;
				}
				else
				{
					m_PosZ = (float)game.LEVEL2_Z;
				}
			}

			m_TimeToMove = TimeToMove;
			// Keeps IsElevatorReadyToMove false until Tick starts the move and swaps in the
			// post-move pause.
			m_TimeBeforeNextMove = 1000;
		}

		public float QueryTimeBeforeWeStartMoving()
		{
			if (m_TimeToMove != -1.0f)
			{
				// While a move is scheduled this returns the time left until it, at most
				// ELEVATORDELAY.
				return m_TimeToMove - game.m_ActiveGameInfo.m_TimeSinceRoundStarted;
			}

			// With nothing scheduled this is the remaining pause plus ELEVATORDELAY, for example
			// 2.0 just after arriving.
			return m_TimeBeforeNextMove + ELEVATORDELAY;
		}

        public int GetDirectionMoving()
        {
            return (int) m_Dir;
        }
        
        public bool GetIsMoving()
        {
            return m_Moving;
        }
    }
}
