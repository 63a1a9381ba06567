/*
 * Shows a help screen built on MenuScreen with three entries. On every Draw it reads the
 * highlighted entry, selectedEntry[0], and paints the matching page of text and sprites before
 * base.Draw paints the menu. Pages are laid out by adding to a vertical offset from a fixed origin
 * of (200, 50). Each string is written into the shared @global.m_StringBuilder, cleared before
 * every use, and then drawn by DrawTextWithSymbols. Animations keep no state of their own: each
 * frame index is derived from @global.m_RealTimePassedSinceLaunched. Cancel leaves the screen, and
 * selecting an entry does nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace CymeVan
{
    /// <summary>
    /// The how to play screen shows a help page for each
    /// menu entry the user selects.
    /// </summary>
    class Screen_HowToPlay : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public Screen_HowToPlay()
        {
            // Create our menu entries.

            int CurrEntry;
            
            // The order of these calls fixes the indices 0, 1 and 2 that Draw compares with
            // selectedEntry[0]; adding or reordering entries means changing those comparisons and
            // the page methods they call to match.
            CurrEntry = AddMenuEntry( "Explosive Gas" );

            CurrEntry = AddMenuEntry( "Powerups" );

            CurrEntry = AddMenuEntry( "Minefield" );
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Kept empty: which page appears depends only on selectedEntry[0], which Draw reads on
        /// every frame, so moving through the entries is enough to switch pages.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex, int controller)
        {
        }
        #endregion

        #region Handle Input

        protected override void OnCancel()
        {
            ExitScreen();
        }

        #endregion

        #region Update and Draw

        public override void LoadContent()
        {
        }

        /// <summary>
        /// Draws the menu background and the help page for the selected entry, then
        /// chains to the base MenuScreen.Draw method, which draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The background goes through a plain Begin/End pair, separate from the deferred
            // alpha-blended batch used for the help pages below.
            ScreenManager.SpriteBatch.Begin();

            // DrawMenuBackground returns a Y coordinate, and that value plus 500 is stored in the
            // base-class m_Position before base.Draw runs at the end of this method.
            m_Position.Y = ScreenManager.DrawMenuBackground( 3.8f, 3.6f, 245 );
            m_Position.Y += 500;
            

            // An XNA SpriteBatch throws if Begin is called while a batch is open, so this End has
            // to come before the next batch is begun.
            ScreenManager.SpriteBatch.End();

            ScreenManager.MySpriteBatchBegin(SpriteSortMode.Deferred, SpriteBlendMode.AlphaBlend);

            int currChoice;
            // Only the first element of selectedEntry is read; a value outside 0 to 2 matches none
            // of the tests and leaves just the background and the menu on screen.
            currChoice = selectedEntry[0];
            if (currChoice == 0)
                DrawHelpPage_ExplosiveGas();
            if (currChoice == 1)
                DrawHelpPage_Powerups();
            if (currChoice == 2)
                DrawHelpPage_Minefield();

            // Closes the help-page batch before base.Draw, so the menu is drawn after the page.
            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }

        private void DrawHelpPage_ExplosiveGas()
        {
            Vector2 DrawPos;
            // Length of one animation step in the units of @global.m_RealTimePassedSinceLaunched:
            // twelve steps per unit here, and six per unit for the runner below.
            float TimeForOneIter = ((float)1/12.0f);
            int DrawOffX = 200;
            int DrawOffY = 50;
            int CurrOffX=0;
            int CurrOffY=0;

            CurrOffX = CurrOffY = 0;

            //Draw the help text
            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("General Help");
            DrawPos = new Vector2((float)(DrawOffX+CurrOffX+350), (float)(DrawOffY+CurrOffY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Gray, false);
            // CurrOffY is the running line position: each block advances it by a fixed gap (50
            // after the title, 30 after a heading, 25 to 60 after body lines), so inserting a line
            // means shifting everything after it.
            CurrOffY+=50;

            //-------------------------------------------------------------------------------------
            //
            //Crate info
            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX, DrawOffY + CurrOffY, EditorObject.Crate);

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("Boxes and Crates:");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX+40), (float)(DrawOffY + CurrOffY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
            CurrOffY+=30;

            
            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("Destroy these to reveal powerups.");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX + 60), (float)(DrawOffY + CurrOffY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
            CurrOffY+=60;
            
            

            //-------------------------------------------------------------------------------------
            //
            //Death
            TimeForOneIter = ((float)1/6.0f);
            int CurrRunFrame;
            // Four-step run cycle at 1/6 per step: the time is taken modulo 4/6 and divided by
            // 1/6, giving 0 to 3. At time 1.25, 1.25 mod 0.667 is 0.583, and 0.583 / 0.167 is 3.5,
            // so the frame is 3.
            CurrRunFrame = (int)((@global.m_RealTimePassedSinceLaunched%(TimeForOneIter*4))/TimeForOneIter);
            // The step length goes back to 1/12 for the bomb and flame animations further down;
            // without this reset they would run at half speed.
            TimeForOneIter = ((float)1/12.0f);

            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX-16, DrawOffY + CurrOffY-16, EditorObject.RunningGuyRight, 5, CurrRunFrame, Program.game.m_PlayerTextures[1]);

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("Death:");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX+40), (float)(DrawOffY + CurrOffY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
            CurrOffY+=30;

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("In the unfortunate event of combustion, it's not over yet,");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX + 60), (float)(DrawOffY + CurrOffY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
            CurrOffY+=25;

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("chase down the other players and take them out with you.");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX + 60), (float)(DrawOffY + CurrOffY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
            CurrOffY+=60;
            

            //-------------------------------------------------------------------------------------
            //
            //Walls and Fire
            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX, DrawOffY + CurrOffY, EditorObject.SolidBlock);

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("Destructable Environments:");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX+40), (float)(DrawOffY + CurrOffY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
            CurrOffY+=30;

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("Be aware of your surroundings,");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX + 60), (float)(DrawOffY + CurrOffY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
            CurrOffY+=25;

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("repeated explosions will cause walls to crumble.");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX + 60), (float)(DrawOffY + CurrOffY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
            CurrOffY+=40;

            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX+200, DrawOffY + CurrOffY, EditorObject.SolidBlock, 0, 4);
            int currAnimFrame;
            // Two-step cycle: the bomb alternates between frames 0 and 1 every 1/12 unit. The same
            // value is reused for the second bomb below, so both blink together.
            currAnimFrame = (int)((@global.m_RealTimePassedSinceLaunched%(TimeForOneIter*2))/TimeForOneIter);
            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX+75, DrawOffY + CurrOffY, EditorObject.Bomb, 3, currAnimFrame);

            int TotNumFrames;
            int currFlameFrame;
            int maxRange = 3;
            int i;
            TotNumFrames = 20;
            // The flame timeline is 20 steps long (0 to 19) and repeats every 20/12 units.
            currFlameFrame = (int)((@global.m_RealTimePassedSinceLaunched%(TimeForOneIter*TotNumFrames))/TimeForOneIter);
            for (i=0; i<maxRange+1; i++)
            {
                // Segment i shows frame (currFlameFrame + maxRange - i) mod 20 only while that
                // value is below 6, so each segment burns for 6 of the 20 steps and nearer
                // segments light first. With currFlameFrame 18, i=0 gives 1 and i=1 gives 0, both
                // drawn; i=2 gives 19 and i=3 gives 18, both hidden.
                if ((currFlameFrame + maxRange - i)%TotNumFrames<6)
                    ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX + 100 + i*25, DrawOffY + CurrOffY, EditorObject.FlameRight, 1, (currFlameFrame + maxRange - i)%TotNumFrames);
                else
                    continue;
            }
            CurrOffY+=40;



            // Second row: the same bomb and flames, but range 9 carries the last segment to offset
            // 325, past this destroyed block at 200, whereas range 3 above stopped at 175, short
            // of the solid block.
            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX+200, DrawOffY + CurrOffY, EditorObject.DestroyedBlock);
            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX+75, DrawOffY + CurrOffY, EditorObject.Bomb, 3, currAnimFrame);

            TotNumFrames = 20;
            currFlameFrame = (int)((@global.m_RealTimePassedSinceLaunched%(TimeForOneIter*TotNumFrames))/TimeForOneIter);
           
            maxRange = 9;
            for (i = 0; i < maxRange + 1; i++)
            {
                // The visibility test uses the literal 9 while the frame index uses maxRange; the
                // two stay in step only as long as maxRange is 9.
                if ((currFlameFrame + 9 - i) % TotNumFrames < 6)
                    ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX + 100 + i * 25, DrawOffY + CurrOffY, EditorObject.FlameRight, 1, (currFlameFrame + maxRange - i) % TotNumFrames);
                else
                    continue;
            }
            
            
            CurrOffY+=60;
        }
        
        private void DrawHelpPage_Powerups()
        {
            Vector2 DrawPos;
            float TimeForOneIter = ((float)1/12.0f);
            int DrawOffX = 200;
            int DrawOffY = 50;
            int CurrOffX = 0;
            int CurrOffY = 0;

            CurrOffX = CurrOffY = 0;

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("Powerup Info");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX + 350), (float)(DrawOffY + CurrOffY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Gray, false);
            CurrOffY += 50;

            //-------------------------------------------------------------------------------------
            //
            //Bomb
            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX, DrawOffY + CurrOffY, EditorObject.Powerup_Bomb);

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("Bottle Case:");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX + 40), (float)(DrawOffY + CurrOffY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
            
            
            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("Allows you to drop more bombs.");
            // The description sits 30 below the heading through DrawPos rather than through
            // CurrOffY. CurrOffY is advanced once, by 130, after the whole block, including the
            // bomb row at +60.
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX + 60), (float)(DrawOffY + CurrOffY+30));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);


            int currAnimFrame;
            currAnimFrame = (int)((@global.m_RealTimePassedSinceLaunched % (TimeForOneIter * 2)) / TimeForOneIter);

            // Three bombs drawn with animations 1, 2 and 3 at 30-pixel spacing share one frame
            // counter, so they blink in step.
            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX + 75, DrawOffY + CurrOffY + 60, EditorObject.Bomb, 1, currAnimFrame);
            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX + 105, DrawOffY + CurrOffY + 60, EditorObject.Bomb, 2, currAnimFrame);
            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX + 135, DrawOffY + CurrOffY + 60, EditorObject.Bomb, 3, currAnimFrame);
            CurrOffY += 130;

            //-------------------------------------------------------------------------------------
            //
            //Range
            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX, DrawOffY + CurrOffY, EditorObject.Powerup_Gas);

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("Gas Can:");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX + 40), (float)(DrawOffY + CurrOffY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);

            
            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("Will increase the range of your attacks.");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX + 60), (float)(DrawOffY + CurrOffY+30));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);

            currAnimFrame = (int)((@global.m_RealTimePassedSinceLaunched % (TimeForOneIter * 2)) / TimeForOneIter);
            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX+75, DrawOffY + CurrOffY+60, EditorObject.Bomb, 3, currAnimFrame);

            int TotNumFrames;
            int currFlameFrame;
            int maxRange;
            int i;
            TotNumFrames = 20;
            // Same flame timeline as on the general page: 20 steps, each segment visible while its
            // shifted step is below 6, here with range 9 so the last segment lands 325 to the
            // right of the origin.
            currFlameFrame = (int)((@global.m_RealTimePassedSinceLaunched%(TimeForOneIter*TotNumFrames))/TimeForOneIter);
           
            maxRange = 9;
            for (i = 0; i < maxRange + 1; i++)
            {
                if ((currFlameFrame + 9 - i) % TotNumFrames < 6)
                    ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX + 100 + i*25, DrawOffY + CurrOffY +60, EditorObject.FlameRight, 1, (currFlameFrame + maxRange - i) % TotNumFrames);
                else
                    continue;
            }
            
            // 120 covers the heading, the description at +30 and the animated row at +60.
            CurrOffY += 120;

            //-------------------------------------------------------------------------------------
            //
            //Beans
            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX, DrawOffY + CurrOffY, EditorObject.Powerup_Beans);

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("Beans:");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX + 40), (float)(DrawOffY + CurrOffY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);

            
            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("To Use: Press !$X! to release a spreading cloud of gas.");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX + 60), (float)(DrawOffY + CurrOffY+30));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);

            int CurrAnimFrame;
            // A separate counter, CurrAnimFrame with a capital C, gives the gas a four-step cycle.
            // At time 0.2, 0.2 mod 0.333 is 0.2, and 0.2 / 0.0833 is 2.4, so the frame is 2.
            CurrAnimFrame = (int)((@global.m_RealTimePassedSinceLaunched % (TimeForOneIter * 4)) / TimeForOneIter);
            // Drawn 730 to the right of the origin, at the same height as the To Use line.
            ScreenManager.DrawSpriteAtXY(DrawOffX + CurrOffX + 730, DrawOffY + CurrOffY+30, EditorObject.Gas, 0, CurrAnimFrame);

            
            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("It will ignite when hit by flames and burn everything inside.");
            DrawPos = new Vector2((float)(DrawOffX + CurrOffX + 60), (float)(DrawOffY + CurrOffY+60));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
        }

        private void DrawHelpPage_Minefield()
        {
            Vector2 DrawPos;
            int X = 200;
            int Y = 50;
            int OffsetX = 0;
            int OffsetY = 0;
            OffsetX = OffsetY = 0;

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("Minefield Help");
            DrawPos = new Vector2((float)(X + OffsetX + 350), (float)(Y + OffsetY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Gray, false);
            OffsetY += 50;

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("Reach the right side of the playfield to win.");
            DrawPos = new Vector2((float)(X + OffsetX), (float)(Y + OffsetY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
            OffsetY += 50;

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("The numbers indicate how many mines are on adjacent tiles.");
            DrawPos = new Vector2((float)(X + OffsetX), (float)(Y + OffsetY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
            OffsetY += 30;

            int i, j, TileValue;

            int NumRows = 4;
            // Each value is added to EditorObject.Mine_0 to choose the sprite, so the enum must
            // keep consecutive members from Mine_0 for every value used here (0 to 9). Array rows
            // are screen rows, and columns run left to right.
            int[,] Tiles = new int[,]
            {
               { 0, 0, 0, 1, 9, 1, 0, 0, 0, 0, 0, 0, 0, 2, 9, 9, 9, 0, 2, 9, 2, 0, 0, 0, 0 },
	           { 0, 0, 0, 2, 2, 2, 0, 0, 0, 0, 0, 0, 0, 3, 9, 8, 9, 0, 3, 9, 5, 2, 1, 0, 0 },
	           { 0, 0, 0, 1, 9, 1, 0, 1, 2, 3, 2, 1, 0, 2, 9, 9, 9, 0, 2, 9, 9, 9, 2, 0, 0 },
	           { 0, 0, 0, 1, 1, 1, 0, 1, 9, 9, 9, 1, 0, 1, 2, 3, 2, 0, 1, 2, 4, 9, 2, 0, 0 }
            };

            // Length counts every element of the 2D array: 100 / 4 gives 25 columns, which holds
            // only while NumRows matches the first dimension of the literal.
            int NumTileCols = Tiles.Length / NumRows;

            // Columns are the outer loop and rows the inner one: element [j, i] is drawn at (i*32,
            // j*32), placing the values on a 32-pixel grid.
            for (i = 0; i < NumTileCols; i++)
            {
                for (j = 0; j < NumRows; j++)
                {
                    TileValue = Tiles[j, i];
                    ScreenManager.DrawSpriteAtXY(X + OffsetX + i * 32, Y + OffsetY + j * 32, (EditorObject)((int)EditorObject.Mine_0 + TileValue));
                }
            }

            // The runner starts 30 to the right of the grid origin on the top row. The finish line
            // is placed one column past the last, at 25 * 32 = 800.
            ScreenManager.DrawSpriteAtXY(X + OffsetX + 30, Y + OffsetY, EditorObject.RunningGuyRight);
            ScreenManager.DrawSpriteAtXY(X + OffsetX + NumTileCols * 32, Y + OffsetY, EditorObject.FinishLine);
            // 150 clears the four 32-pixel rows (128) plus a gap before the next text.
            OffsetY += 150;

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("Hold the right thumbstick in a direction and tap the right trigger");
            DrawPos = new Vector2((float)(X + OffsetX), (float)(Y + OffsetY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
            OffsetY += 25;

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("       to mark a tile as having a mine on it.");
            DrawPos = new Vector2((float)(X + OffsetX), (float)(Y + OffsetY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
            OffsetY += 30;

            NumRows = 4;
            // Encoding for this grid: -1 draws nothing, 99 draws a MineMarker, 10 and above draw
            // Mine_0 + (value - 10) with 0 and 1 as the last two arguments, and 0 to 9 draw Mine_0
            // + value as above. So 12 becomes the Mine_0 + 2 sprite drawn with 0, 1.
            int[,] MineTiles = new int[,] 
            {
                { 0, 0, 0, 		12, 	99,  	-1,	-1 },
                { 0, 0, 0, 		12, 	99,  	-1,	-1 },
                { 0, 0, 0, 		11, 	2,   	2, 	-1 },
                { 0, 0, 0, 		0, 	    0, 	    0, 	-1 }
            };
            // 7 columns, from 28 elements / 4 rows.
            NumTileCols = MineTiles.Length / NumRows;
            for (i = 0; i < NumTileCols; i++)
            {
                for (j = 0; j < NumRows; j++)
                {
                    TileValue = MineTiles[j, i];
                    // 99 is tested first; otherwise it would fall into the value - 10 branch and
                    // pick Mine_0 + 89.
                    if (TileValue==99)
                        ScreenManager.DrawSpriteAtXY(X + OffsetX + i * 32, Y + OffsetY + j * 32, EditorObject.MineMarker);
                    else if (TileValue != -1)
                    {
                        if (TileValue >= 10)
                            ScreenManager.DrawSpriteAtXY(X + OffsetX + i * 32, Y + OffsetY + j * 32, (EditorObject)((int)EditorObject.Mine_0 + TileValue-10), 0, 1);
                        else
                            ScreenManager.DrawSpriteAtXY(X + OffsetX + i * 32, Y + OffsetY + j * 32, (EditorObject)((int)EditorObject.Mine_0 + TileValue));
                    }
                }
            }

            // The runner sits 50 to the right of this grid's origin, between the first and second
            // columns.
            ScreenManager.DrawSpriteAtXY(X + OffsetX + 50, Y + OffsetY, EditorObject.RunningGuyRight);
            OffsetY += 50;

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("The numbers will change colour");
            // This note is shifted 200 to the right, and OffsetY has only moved 50, so it sits
            // level with the grid's second row, to the right of the tiles drawn in that row.
            DrawPos = new Vector2((float)(X + OffsetX + 200), (float)(Y + OffsetY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
            OffsetY += 25;

            @global.m_StringBuilder.Length = 0;
            @global.m_StringBuilder.Append("       if you have enough mines marked for that tile.");
            DrawPos = new Vector2((float)(X + OffsetX + 200), (float)(Y + OffsetY));
            ScreenManager.DrawTextWithSymbols(DrawPos, @global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black, false);
        }

        #endregion
    }
}
