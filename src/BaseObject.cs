/*
 * Base class for board objects: it holds a pixel position (X, Y) and a height Z, a sprite sheet,
 * animation state and health. Each frame, Tick clamps health, and UpdateSprite advances the
 * animation, works out a sort value from Y and the object type, then calls DrawSprite and
 * AddExtraSprites, which subclasses may override. DrawSprite picks the source rectangle from the
 * frame (column) and the animation row, crops sprites that cross a floor boundary, maps board
 * coordinates to the screen and draws. The Move methods save the previous position so
 * ChangedTileThisFrame can compare tiles. SetTileInfo must run before any drawing, because both
 * drawing and frame wrapping read m_TI.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CymeVan
{
    public class BaseObject
    {
        protected ObjectType m_Type;
		public int m_ID;
        /// <summary>
        /// When true, DrawSprite doubles the source rectangle's position and size and keeps the
        /// draw scale at SCALE; when false, it doubles the scale instead.
        /// </summary>
        protected bool m_DoubleResSprites;
        

        protected TilesInfo m_TI;
		/// <summary>
		/// A nonzero value lets UpdateSprite step frames; SetTileInfo sets it to 1 for sheets with
		/// more than one frame, or to an explicit value.
		/// </summary>
		protected int m_Animated;

		/// <summary>
		/// m_CurrentAnim is the base animation row; m_LastSeenAnim is the row actually drawn, which
		/// for players includes the facing offset and only changes on a frame step.
		/// </summary>
		protected int m_CurrentAnim, m_LastSeenAnim;
		/// <summary>
		/// Seconds gathered since the last frame step, compared with m_AnimSpeed (1/12 s by
		/// default, so 12 steps per second).
		/// </summary>
		protected float m_Delay;
		/// <summary>
		/// Frame step of +1 or -1; only the player victory dance sets it to -1.
		/// </summary>
		protected int m_Frame, m_AnimDirection;
		protected float m_AnimSpeed;

		protected bool m_FlipHorizontal, m_StackedSpriteHack;

		/// <summary>
		/// Board pixels; Z is a height that SetPosZ and AddPosZ keep between 0 and NUM_MAPS *
		/// LEVEL2_Z.
		/// </summary>
		protected float m_PosX, m_PosY, m_PosZ;
		/// <summary>
		/// Position before the most recent Move call, read by ChangedTileThisFrame.
		/// </summary>
		protected float m_LastX, m_LastY;
		/// <summary>
		/// 9999 means no override; any other value replaces the sort value computed in
		/// UpdateSprite.
		/// </summary>
		protected int m_OverrideSortPos;
		protected int m_MovedThisFrame;

		protected int m_SizeX, m_SizeY;

		/// <summary>
		/// Sprite anchor that is subtracted from the position; SetTileInfo sets it to the bottom
		/// centre of a frame.
		/// </summary>
		protected int m_OffsetX, m_OffsetY;

		protected int m_Transparent;

		/// <summary>
		/// Health is a float but the maximum is an int; AddHealth keeps health at or below the
		/// maximum and turns any negative value into -1.
		/// </summary>
		protected float m_Health;
		protected int m_MaxHealth;

		protected bool m_ToBeDeleted;

		public BaseObject()
		{
			m_ID = 0;
			m_Type = ObjectType.None;
            m_DoubleResSprites = true;
			m_Animated = 0;

			m_SizeX = 0;
			m_SizeY = 0;
			m_OffsetX = 0;
			m_OffsetY = 0;

            // Reset is virtual, so a subclass override runs here before the subclass constructor
            // body.
            Reset();
        }

        public virtual void Reset()
	    {
		    m_Delay = 0.0f;
		    m_Frame = 0;
		    m_AnimDirection = 1;
		    m_AnimSpeed = 1.0f/12.0f;
		    m_FlipHorizontal = false;
		    m_StackedSpriteHack = false;
		    m_CurrentAnim = 0; m_LastSeenAnim = 0;

		    // Current and last positions start out equal, so ChangedTileThisFrame returns false
		    // until the first move.
		    m_PosX = -64; m_PosY = -64;
		    m_PosZ = 0;
		    m_OverrideSortPos = 9999;

		    m_LastX = -64; m_LastY = -64;
		    m_MovedThisFrame = 0;
		    m_Transparent = 0;

		    m_Health = 1000;
		    m_MaxHealth = 1000;

		    m_ToBeDeleted = false;
	    }

	    public void SetTileInfo(TilesInfo TI, int sprite)
	    {
		    SetTileInfo(TI, sprite, -1);
	    }

	    /// <summary>
	    /// An animated value of -1 keeps the numFrames rule; any other value forces m_Animated, and
	    /// a single-frame sheet with -1 leaves the earlier setting in place. The sprite argument
	    /// becomes the starting frame.
	    /// </summary>
	    public void SetTileInfo(TilesInfo TI, int sprite, int animated)
	    {
		    m_TI = TI;
		    if(m_TI.numFrames > 1)
			    m_Animated = 1;
            if(animated != -1)
			    m_Animated = animated;

		    m_Frame = sprite;

		    m_SizeX = m_TI.MinWidth;
		    m_SizeY = m_TI.MinHeight;

            // Anchors at the bottom centre: a 32x48 frame gives offsets (16, 48), so the position
            // marks the sprite's feet.
            m_OffsetX = m_TI.OrigWidth[0] / 2;
            m_OffsetY = m_TI.OrigHeight[0];
	    }
	    public TilesInfo QueryTileInfo() { return m_TI; }

	    /// <summary>
	    /// Does nothing once the object is marked for deletion; otherwise it only clamps health to
	    /// the maximum.
	    /// </summary>
	    public virtual void Tick(float TimePassed)
	    {
		    if(m_ToBeDeleted)
			    return;
		    if(m_Health > m_MaxHealth)
			    m_Health = m_MaxHealth;
	    }

	    public virtual void UpdateSprite(float TimePassed) { UpdateSprite(TimePassed, false); }
        /// <summary>
        /// Uses the same board-to-screen mapping as DrawSprite but with a fixed factor of 2; for
        /// example posX 100 with offset 16 gives (BOARD_OFFSET_X + 84) * 2 + PLAYAREA_X.
        /// </summary>
        public Vector2 QuerySpriteLocationOnScreen()
		{
			Vector2 ret = new Vector2();

			int posx = (int)m_PosX;
			int posy = (int)m_PosY;
			global.QueryMap((int)m_PosZ);


			ret.X = global.BOARD_OFFSET_X + posx - m_OffsetX;
			ret.Y = global.BOARD_OFFSET_Y + posy - m_OffsetY + global.MAP0_OFFSET_Y - (int)m_PosZ;
			ret *= 2;
			ret.X += global.PLAYAREA_X;
			ret.Y += global.PLAYAREA_Y;

			return ret;
		}

		public virtual void UpdateSprite(float TimePassed, bool uselastseenanim)
		{
			int posx = (int)m_PosX;
			int posy = (int)m_PosY;
			int mapfloor = global.QueryMap((int)m_PosZ);

			// Top-left corner of the sprite in board pixels, raised by Z so that higher objects
			// draw further up.
			int scrx = posx - m_OffsetX;
			int scry = posy - m_OffsetY;
			scry -= (int)m_PosZ;

			Directions dirfaced = Directions.OBJECTDIR_Up;
			int gscreen = 0;
			int team = 0;

			if(m_Type == ObjectType.Player)
			{
				dirfaced = ((PlayerObject)this).QueryDirectionFaced();
				team = ((PlayerObject)this).QueryPlayerTeam();
			}

			if(m_Type == ObjectType.Elevator || m_Type == ObjectType.Player)
			{
				if(gscreen == 1 && m_PosZ < global.LEVEL2_Z - 20)
				{
					return;
				}
			}

			if(m_Animated != 0)
			{
				int newanim = 0;
				// The delay is set back to 0 rather than reduced, so time beyond m_AnimSpeed is
				// dropped, and TimePassed is added after the check.
				if(m_Delay >= m_AnimSpeed)
				{
					m_Delay = 0;
					m_Frame += m_AnimDirection;
					newanim = m_CurrentAnim;
					// The victory dance plays frames 0 to 8 once, turns back at 9, and after that
					// first bounce moves between 6 and 8: 8, 7, 6, 5→6, 7, 8, 9→8.
					if(m_Type == ObjectType.Player && m_CurrentAnim == (int)PlayerAnim.VictoryDance)
					{
						if(m_Frame == 9)
						{
							m_Frame = 8;
							m_AnimDirection = -1;
							((PlayerObject)this).m_VictoryAnimBouncedAtLeastOnce = true;
						}
						if(((PlayerObject)this).m_VictoryAnimBouncedAtLeastOnce && m_Frame == 5)
						{
							m_Frame = 6;
							m_AnimDirection = 1;
						}
					}
					if(m_Type == ObjectType.Player)
					{
						// Facing down keeps the base row, left or right adds 3, and up adds 6;
						// left and right share a row, and DrawSprite flips it for left.
						if(dirfaced != Directions.OBJECTDIR_Down)
						{
							if(dirfaced == Directions.OBJECTDIR_Right || dirfaced == Directions.OBJECTDIR_Left)
								newanim += 3;
							else
								newanim += 6;
						}
					}
					// Wraps against the frame count of the row that will be shown, not the base
					// row.
					if(m_Frame >= m_TI.numAnimFrames[newanim])
						m_Frame = 0;
					if(m_Frame < 0)
						m_Frame = 0;
					m_LastSeenAnim = newanim;
				}
				m_Delay += TimePassed;
			}

			// Objects on the same row are split by type: blocks +0.1, power-ups +0.2, bombs +0.3,
			// flames +1, gas +2, and players +0.01 per player number.
			float sortposy = m_PosY;

			if(m_Type == ObjectType.Player)
				sortposy += 0.01f * ((PlayerObject)this).QueryPlayerNum();

			if(m_Type == ObjectType.BreakableBlock)
				sortposy += 0.1f;
			if(m_Type == ObjectType.PowerUp)
				sortposy += 0.2f;
			if(m_Type == ObjectType.FakeBomb || m_Type == ObjectType.Bomb)
				sortposy += 0.3f;
			if(m_Type == ObjectType.Flame)
				sortposy += 1.0f;
			if(m_Type == ObjectType.GasCloud)
			{
				sortposy += 2.0f;
			}

			if(m_OverrideSortPos != 9999)
				sortposy = m_OverrideSortPos;

			DrawSprite(m_TI, scrx, scry, dirfaced, gscreen, sortposy, m_Frame, m_LastSeenAnim);

			AddExtraSprites(sortposy, scrx, scry);
		}

        /// <summary>
        /// The source column is the frame and the source row is lastseenanim, each one frame size
        /// wide or high.
        /// </summary>
        public virtual void DrawSprite(TilesInfo TI, int scrx, int scry, Directions dirfaced, int screen, float sortposy, int frame, int lastseenanim)
		{
			bool flip = false;
			if(m_FlipHorizontal || dirfaced == Directions.OBJECTDIR_Left)
				flip = true;

			Vector2 pos = new Vector2(scrx, scry);

			int x = frame * TI.OrigWidth[0];
			int y = lastseenanim * TI.OrigHeight[0];

			Rectangle r = new Rectangle(x, y, TI.OrigWidth[0], TI.OrigHeight[0]);
            if(m_DoubleResSprites)
			    r = new Rectangle(x * 2, y * 2, TI.OrigWidth[0] * 2, TI.OrigHeight[0] * 2);

			bool draw = false;

			int z = (int)m_PosZ;
			if(m_Type == ObjectType.Elevator)
				z -= 4;
			// Folds Z into the range of one floor height below 0: for example with a floor height
			// of 64, Z 70 becomes -58, Z 60 becomes -4 and Z 64 becomes 0.
			while(z > 0)
				z -= global.LEVEL2_Z;
			// A sprite just under a floor boundary is trimmed from the bottom: a folded z of -10
			// takes 20 texel rows off the height, then non-elevators get 2 back.
			if(z > -32 && z < 0)
			{
				r.Height += z*2;
				if(m_Type != ObjectType.Elevator)
					r.Height += 2;
				draw = true;
			}
			else if(z >= 0)
				draw = true;

			if(!draw)
			{
				// Otherwise, if the sprite's top sits more than 40 board pixels above zero, that
				// many rows are cut from the top; if the cut reaches the full height, nothing is
				// drawn.
				int vert = (int)m_PosY - m_OffsetY - (int)m_PosZ + 40;
				if(vert < 0)
				{
					vert = -vert;
					if(vert < r.Height)
					{
						pos.Y += vert;
						r.Y += vert;
						r.Height -= vert;
						draw = true;
					}
				}
				else
					draw = true;
			}

			if(draw)
			{
				SpriteEffects effect = SpriteEffects.None;
				if(flip)
					effect = SpriteEffects.FlipHorizontally;
				Vector2 origin = new Vector2(0, 0);
				// Layer depth falls as the sort value rises, for example 175 gives 0.5; it is
				// clamped to the range 0 to 1 before drawing.
				float z1 = 1.0f - (sortposy / 350.0f);
				float renderedscale = global.SCALE * global.DSSCALE;
				float scale = global.SCALE;
                if(!m_DoubleResSprites)
                    scale *= 2;

				pos.X += global.BOARD_OFFSET_X;
				pos.Y += global.BOARD_OFFSET_Y + global.MAP0_OFFSET_Y;
				// The board offsets are added first and then scaled by SCALE * DSSCALE; the
				// play-area offsets are added after scaling.
				pos *= renderedscale;

				pos.X += global.PLAYAREA_X;
				pos.Y += global.PLAYAREA_Y;

				Texture2D t = TI.Texture;
				Color white = Color.White;

				if(m_Type == ObjectType.Player)
				{
					int color = ((PlayerObject)this).m_Color;
					int team = ((PlayerObject)this).QueryPlayerTeam();
					// In team games a fixed team-to-texture table replaces the player's own colour
					// (team 0→1, 1→4, 2→0, 3→2, 4→3); teams outside 0 to 7 keep the player colour.
					if(global.m_ActiveGameInfo.m_TeamGame)
					{
						if(team == 0)
							color = 1;
						else if(team == 1)
							color = 4;
						else if(team == 2)
							color = 0;
						else if(team == 3)
							color = 2;
						else if(team == 4)
							color = 3;
						else if(team == 5)
							color = 5;
						else if(team == 6)
							color = 6;
						else if(team == 7)
							color = 7;
					}
					t = Program.game.m_PlayerTextures[color];
					if(((PlayerObject)this).m_IsAGhost)
					{
						// Fades the tint by transparency / 255, for example 128 gives about 0.5.
						white *= ((float)((PlayerObject)this).m_GhostTranparency / 255);
					}
				}

				if(z1 > 1)
					z1 = 1;
				if(z1 < 0)
					z1 = 0;

                Program.game.screenManager.SpriteBatch.Draw(t, pos.ToInt(), r, white, 0.0f, origin, scale, effect, z1);
			}
		}
        public virtual void AddExtraSprites(float sortposy, int x, int y)
		{
		}

		public void SetTransparent(int transparent)
		{
			m_Transparent = transparent;
		}

        /// <summary>
        /// Restarts the frame and the delay; the row that is drawn changes at the next frame step,
        /// when m_LastSeenAnim is updated.
        /// </summary>
        public void SetCurrentAnim(int action)
        {
            m_CurrentAnim = action;
            m_Frame = 0;
            m_Delay = 0;
        }
        public int QueryCurrentAnim() { return m_CurrentAnim; }

        public virtual void MoveAbsToTile(float tx, float ty)
        {
            m_LastX = m_PosX;
            m_LastY = m_PosY;

            m_PosX = tx * global.TILE_WIDTH;
            m_PosY = ty * global.TILE_HEIGHT;
        }
		
		public virtual void MoveAbs(float x, float y)
		{
			m_LastX = m_PosX;
			m_LastY = m_PosY;

			m_PosX = x;
			m_PosY = y;
		}
		public virtual void MoveRelative(float x, float y)
		{
			m_LastX = m_PosX;
			m_LastY = m_PosY;

			m_PosX += x;
			m_PosY += y;
		}

		public virtual void SetPosZ(float z)
		{
			m_PosZ = z;
			if(m_PosZ < 0)
				m_PosZ = 0;
			// With, for example, NUM_MAPS 2 and LEVEL2_Z 64, Z is capped at 128.
			if(m_PosZ > global.m_ActiveGameInfo.NUM_MAPS * global.LEVEL2_Z)
				m_PosZ = global.m_ActiveGameInfo.NUM_MAPS * global.LEVEL2_Z;
		}
		public void AddPosZ(float z)
		{
			m_PosZ += z;
			if(m_PosZ < 0)
				m_PosZ = 0;
			if(m_PosZ > global.m_ActiveGameInfo.NUM_MAPS * global.LEVEL2_Z)
				m_PosZ = global.m_ActiveGameInfo.NUM_MAPS * global.LEVEL2_Z;
		}

		public bool ChangedTileThisFrame()
		{
			// Adding 8 and shifting right by 4 gives the nearest 16-pixel tile: X 7 is tile 0 and
			// X 8 is tile 1.
			if((((int)m_PosX + 8) >> 4) != (((int)m_LastX + 8) >> 4))
				return true;
			if((((int)m_PosY + 8) >> 4) != (((int)m_LastY + 8) >> 4))
				return true;
			return false;
		}

		public ObjectType QueryObjectType() { return m_Type; }
		public void SetFlipHorizontal(bool flip) { m_FlipHorizontal = flip; }
		public bool GetFlipHorizontal() { return m_FlipHorizontal; }
		public int QueryPosX() { return (int)m_PosX; }
		public int QueryPosY() { return (int)m_PosY; }
		public int QueryPosZ() { return (int)m_PosZ; }
		public int QueryLastX() { return (int)m_LastX; }
		public int QueryLastY() { return (int)m_LastY; }
		public int QueryMap() { return global.QueryMap((int)m_PosZ); }
		/// <summary>
		/// Same rounding by +8, but divides by TILE_WIDTH; the cast applies before the integer
		/// division.
		/// </summary>
		public int QueryTileX() { return (int)(m_PosX + 8) / global.TILE_WIDTH; }
		public int QueryTileY() { return (int)(m_PosY + 8) / global.TILE_HEIGHT; }
		/// <summary>
		/// Flat node index: with a 15x13 map, tile (2, 3) on map 1 gives 195 + 45 + 2 = 242.
		/// </summary>
		public int QueryNodeNumber() { return (QueryMap() * global.m_ActiveGameInfo.MAP_WIDTH * global.m_ActiveGameInfo.MAP_HEIGHT) + (QueryTileY() * global.m_ActiveGameInfo.MAP_WIDTH) + QueryTileX(); }
		public bool QueryOnSameTile(BaseObject otherobj) { if(otherobj.QueryTileX() == QueryTileX() && otherobj.QueryTileY() == QueryTileY()) return true; return false; }
        public bool QueryOnSameTile(int tx, int ty) { if (tx == QueryTileX() && ty == QueryTileY()) return true; return false; }
		public int QuerySizeX() { return m_SizeX; }
		public int QuerySizeY() { return m_SizeY; }

		public virtual void AddHealth(float diff)
		{
			m_Health += diff;
			if(m_Health > m_MaxHealth)
				m_Health = m_MaxHealth;
			// Health of exactly 0 stays 0; only values below zero become -1, which is what
			// BreakableBlockObject.Tick checks for.
			if(m_Health < 0)
				m_Health = -1;
		}
		public float QueryHealth() { return m_Health; }
		public int QueryMaxHealth() { return m_MaxHealth; }

		/// <summary>
		/// Missing health as an int, using truncated health: 1000 - (int)999.5 gives 1.
		/// </summary>
		public int IsDamaged() { return m_MaxHealth - (int)m_Health; }

		public void MarkToBeDeleted() { m_ToBeDeleted = true; }
		public bool QueryToBeDeleted() { return m_ToBeDeleted; }
    }
}
