/*
 * Shows a menu of three control layouts and, above it, a controller picture with action labels
 * placed around it for whichever entry is highlighted. The constructor adds the entries,
 * LoadContent loads the picture, and Draw reads selectedEntry[0] on every frame to choose the
 * labels, so moving through the list changes the labels without any extra state. Choosing an entry
 * leaves the screen as it is, and cancelling closes it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace CymeVan
{
    class ControlsMenuScreen : MenuScreen
    {
        Texture2D ControllerTexture;
 
        #region Constructor and Load


        public ControlsMenuScreen()
            :base()
        {
            AddMenuEntry("1 Player on controller");
            AddMenuEntry("2 Players on controller");
            AddMenuEntry("Minefield Controls");
        }

        /// <summary>
        /// The labels follow the highlighted entry in Draw, so nothing needs to happen when an
        /// entry is chosen.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex, int controller)
        {

            //keep our screen up
        }

        protected override void OnCancel()
        {
            ExitScreen();
        }
        #endregion

        /// <summary>
        /// This must run before Draw, which reads ControllerTexture's width and height to place the
        /// picture and every label.
        /// </summary>
        public override void LoadContent()
        {
            ControllerTexture = ScreenManager.Content.Load<Texture2D>("Data/Menus/con_top_persp1");
        }

        /// <summary>
        /// Draws str 20 pixels below pos, with a drop shadow. The color argument is not passed on.
        /// </summary>
        private void MyDrawString( String str, Vector2 pos, Color color)
        {
            pos.Y = pos.Y + 20;
            DrawStringWithDropShadow(str, pos, false);
        }

        public override void Draw(GameTime gameTime)
        {
            Vector2 pos = new Vector2(0, 0);


            // The background gets its own batch. m_Position is then set 450 pixels below the value
            // that DrawMenuBackground returns.
            ScreenManager.SpriteBatch.Begin();
           
            m_Position.Y = this.ScreenManager.DrawMenuBackground(3.6f, 3.6f);
            m_Position.Y += 450;
            ScreenManager.SpriteBatch.End();


            //Default pos
            Vector2 drawPos;
            float alpha = TransitionAlpha;

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            string str;
            Vector2 measure;

           int marginx = 20;
           // Centres the picture across the viewport. An 800-wide viewport with a 400-wide texture
           // gives 400 - 200 = 200.
           int finalWidthx = (viewport.Width / 2) - (ControllerTexture.Width / 2);

           double f = Math.Pow(TransitionPosition,2);


           int marginy =50;
           // marginx is used as the Y here, so the top of the picture sits 20 pixels down the
           // screen.
           drawPos = new Vector2(finalWidthx, marginx);

           // All four channels take TransitionAlpha, so the picture and labels fade along with the
           // screen transition.
           Color color = new Color(alpha, alpha, alpha, alpha);

           // This batch stays open while the picture and all labels are drawn, and is closed just
           // before base.Draw.
           ScreenManager.MySpriteBatchBegin(SpriteSortMode.Deferred, SpriteBlendMode.AlphaBlend);


           ScreenManager.SpriteBatch.Draw(ControllerTexture, drawPos.ToInt(), color);



              // Entry 0 is the one-player layout. Each label sits at a fixed offset from the
              // picture's left edge (finalWidthx) and top margin.
              if (selectedEntry[0]== 0)
              {

                  str = "Bomb";
                  measure = ScreenManager.MenuFont.MeasureString(str);

                  pos = new Vector2(finalWidthx + ControllerTexture.Width - 50, marginx + 270 );
                  
                  MyDrawString(str, pos, color);

                   str = "Gas";
                  measure = ScreenManager.MenuFont.MeasureString(str);
                  pos = new Vector2(finalWidthx + ControllerTexture.Width, marginx + 220 );
                  
                  MyDrawString(str, pos, color);

                  str = "Move";
                  measure = ScreenManager.MenuFont.MeasureString(str);
                  // Subtracting the measured width makes the text end at a set point. With
                  // finalWidthx 200 and a 60-wide word, x = 200 - 60 + 30 = 170, so the word ends
                  // 30 pixels inside the picture's left edge.
                  pos = new Vector2(finalWidthx - measure.X + 30, marginx + 240);

                  MyDrawString(str, pos, color);

                  str = "Show\nNames";
                  measure = ScreenManager.MenuFont.MeasureString(str);
                  pos = new Vector2(finalWidthx + 141, marginx + 155);

                  MyDrawString(str, pos, color);

              }
              else if ( selectedEntry[0] == 1)
              {
                  // Entry 1 is the two-player layout: P1 labels go on the left side and P2 labels
                  // on the right. Each bomb label sits one text line plus 20 pixels below the gas
                  // row.
                  str = "Bomb(P1)";
                  measure = ScreenManager.MenuFont.MeasureString(str);

                  pos = new Vector2(finalWidthx - measure.X + 10, marginx + marginy + measure.Y + 20);

                  MyDrawString(str, pos, color);

                  str = "Bomb(P2)";
                  measure = ScreenManager.MenuFont.MeasureString(str);

                  pos = new Vector2(finalWidthx + ControllerTexture.Width - 10, marginx + marginy + measure.Y + 20);

                  MyDrawString(str, pos, color);

                  str = "Gas(P1)";
                  measure = ScreenManager.MenuFont.MeasureString(str);
                  pos = new Vector2(finalWidthx + 50, marginx + marginy);

                  MyDrawString(str, pos, color);

                  str = "Gas(P2)";
                  measure = ScreenManager.MenuFont.MeasureString(str);
                  pos = new Vector2(finalWidthx + ControllerTexture.Width - measure.X - 50, marginx + marginy);


                  MyDrawString(str, pos, color);

                  str = "Move(P1)";
                  measure = ScreenManager.MenuFont.MeasureString(str);
                  pos = new Vector2(finalWidthx - measure.X + 30, marginx + 240);

                  MyDrawString(str, pos, color);

                  str = "Move(P2)";
                  measure = ScreenManager.MenuFont.MeasureString(str);
                  // This position is taken from the picture's height, so the label follows the
                  // texture's bottom edge. It sits 140 pixels above it, because both the picture
                  // and the label are offset by marginx.
                  pos = new Vector2(finalWidthx + ControllerTexture.Width - 200, marginx + ControllerTexture.Height - 140);

                  MyDrawString(str, pos, color);

              }
              else
              {
                  // Every other entry shows the minefield layout. Bomb reuses the Bomb(P2)
                  // position, and Mark Mine reuses the Gas(P2) position.
                  str = "Bomb";
                  measure = ScreenManager.MenuFont.MeasureString(str);

                  pos = new Vector2(finalWidthx + ControllerTexture.Width - 10, marginx + marginy + measure.Y + 20);

                  MyDrawString(str, pos, color);

                  str = "Mark Mine";
                  measure = ScreenManager.MenuFont.MeasureString(str);

                  pos = new Vector2(finalWidthx + ControllerTexture.Width - measure.X - 50, marginx + marginy);

                  MyDrawString(str, pos, color);

                  str = "Move";
                  measure = ScreenManager.MenuFont.MeasureString(str);
                  pos = new Vector2(finalWidthx - measure.X + 30, marginx + 240);

                  MyDrawString(str, pos, color);

                  str = "Select Tile to Mark";
                  measure = ScreenManager.MenuFont.MeasureString(str);
                  pos = new Vector2(finalWidthx+280, marginx + 370);

                  MyDrawString(str, pos, color);

              }
           
          ScreenManager.SpriteBatch.End();

            // Runs after the label batch is closed, so the menu entries are drawn after the
            // picture and labels.
            base.Draw(gameTime);
        }
    }
}
