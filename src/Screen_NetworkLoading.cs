using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace CymeVan
{
    /// <summary>
    /// This screen is all about loading up the game ( the bare entities) and needing 2 - 3 seconds to
    /// load up before being able to go into the game.
    /// so bring up this thing, then bring up the game screen and clear out this screen
    /// </summary>
    class Screen_NetworkLoading : Screen
    {
        /// <summary>
        /// The finished-loading notification is raised straight from the constructor, so a listener
        /// sees it before this screen is added anywhere.
        /// </summary>
        public Screen_NetworkLoading(NetworkSession networkSession, int controller)
        {
            // Listen for user sign - ins & sign - outs
            SignedInGamer.Deleted += new EventHandler<GamerDeletedEventArgs>(this.SignInGamer_Deleted);
            // Requests a sign-in guide for a single pane, not limited to online profiles; the
            // guide is shown while the screen is being built.
            Guide.ShowSignIn(1, false);

            FinishedLoadingEventArgs e = new FinishedLoadingEventArgs(networkSession, controller);
            OnFinishedLoading(e);
        }

        /// <summary>
        /// Handles the SignedInGamer deleted event. This happens when a user signs-out.
        /// </summary>
        /// <param name="sender">This object</param>
        /// <param name="e">The event arguments</param>
        private void SignInGamer_Deleted(object sender, GamerDeletedEventArgs e)
        {

        }


        /// <summary>
        /// Load any content that is specific to this screen.
        /// </summary>
        public override void LoadContent()
        {

        }


        /// <summary>
        /// Responds to user input. This screen ignores it.
        /// </summary>
        /// <param name="input">The player input</param>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
        }


        /// <summary>
        /// Draws itself. Hopefully it won't mess up the background
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            
        }


        #region Event Control

        /// <summary>
        /// Gets the event handler that is subscribed to the FinishedLoading event.
        /// </summary>
        public EventHandler<FinishedLoadingEventArgs> FinishedLoadingEvent
        {
            // Exposes the private handler so callers can subscribe it to a FinishedLoading event
            // elsewhere.
            get { return OnFinishedLoad; }
        }


        /// <summary>
        /// Handles the FinishedLoading event.
        /// </summary>
        /// <param name="sender">This Object</param>
        /// <param name="e">The event arguments</param>
        private void OnFinishedLoad(object sender, FinishedLoadingEventArgs e)
        {
            // A null session means there is nothing to go on with, so the handler stops here.
            if (e.networkSession == null)
                return;

        }
        #endregion
    }
}
