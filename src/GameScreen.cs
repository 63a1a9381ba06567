using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace CymeVan
{
    /// <summary>
    /// Base for screens. Update moves TransitionPosition and ScreenState each frame according to
    /// focus, covering and exiting.
    /// </summary>
    public abstract class GameScreen
    {
        #region Properties

        bool isPopup = false;
        public bool IsPopup
        {
            get { return isPopup; }
            protected set { isPopup = value; }
        }

        /// <summary>
        /// Gets the amount of time for which this screen transitions on,
        /// before it is active and accepts user input.
        /// </summary>
        /// 
        TimeSpan transitionOnTime = TimeSpan.Zero;
        TimeSpan transitionOffTime = TimeSpan.Zero;

        public TimeSpan TransitionOnTime
        {
            get { return TimeSpan.FromSeconds(0.0); }
            protected set { transitionOnTime = value; }
        }

        /// <summary>
        /// Gets the amount of time for which this screen transitions off,
        /// before it is removed from the screen manager completely.
        /// </summary>
        public TimeSpan TransitionOffTime 
        {
            get { return TimeSpan.FromSeconds(0.0); }
            protected set { transitionOffTime = value; }
        }


        /// <summary>
        /// Gets the position from which this screen is currently transitioning,
        /// in the range 0 (fully active) to 1 (transitioned away).
        /// </summary>
        float transitionPosition = 1;
        /// <summary>
        /// 0 means fully on and 1 means fully off. It starts at 1 so a new screen transitions on.
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }


        /// <summary>
        /// Gets the alpha value of the screen.
        /// </summary>
        public byte TransitionAlpha
        {
            get { return (byte)255; }
        }


        /// <summary>
        /// Gets the current screen transition state.
        /// </summary>
        ScreenState screenState = ScreenState.TransitionOn;
        public ScreenState ScreenState
        {
            get { return screenState; }
            protected set { screenState = value; }
        }


        /// <summary>
        /// There are two possible reasons why a screen might be transitioning
        /// off. It might be exiting the game back to the phone blades, or
        /// it could just be transitioning off to make way for a different
        /// screen.
        /// </summary>
        bool isExiting = false;

        public bool IsExiting
        {
            get { return isExiting; }
            protected set { isExiting = value; }
        }

        bool otherScreenHasFocus;

        /// <summary>
        /// Checks whether this screen is active and can respond to user input.
        /// </summary>
        public bool IsActive
        {
            // TransitionOn counts as active, so input is accepted while the screen fades in.
            get { return !otherScreenHasFocus &&
                         (screenState == ScreenState.TransitionOn ||
                          screenState == ScreenState.Active); }
        }


        ScreenManager screenManager;

        /// <summary>
        /// Gets the manager that this screen belongs to.
        /// </summary>
        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            internal set { screenManager = value; }
        }


        #endregion
        public abstract void Draw(GameTime gameTime);

        #region Initialization

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public virtual void LoadContent()
        {
        }


        /// <summary>
        /// Unload content for the screen.
        /// </summary>
        public virtual void UnloadContent()
        {
        }


        #endregion
        #region Update and Draw

        /// <summary>
        /// Allows the screen to run logic, such as updating the transition position.
        /// Unlike HandleInput, this method is called regardless of whether the screen
        /// is active, hidden, or in the middle of a transition.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Stored each frame so IsActive reflects the latest focus.
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (isExiting)
            {
                // If the screen is going away to die, it should transition off.
                screenState = ScreenState.TransitionOff;

                // The screen is removed once the position reaches 1. isExiting is then cleared so
                // removal happens only once.
                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    ScreenManager.RemoveScreen(this);
                    isExiting = false;
                }
            }
            else if (coveredByOtherScreen)
            {
                // If the screen is covered by another, it should transition off.
                if (UpdateTransition(gameTime, TimeSpan.Zero, 1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOff;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Otherwise the screen should transition on and become active.
                if (UpdateTransition(gameTime, TimeSpan.Zero, -1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOn;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Active;

                }
            }
        }


        /// <summary>
        /// Helper for updating the screen transition position.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            // How much should we move by?
            float transitionDelta;

            // A zero duration means a full step, which also avoids dividing by zero.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            // Update the transition position.
            transitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if ((transitionPosition <= 0) || (transitionPosition >= 1))
            {
                // Clamping keeps any overshoot from carrying into the next transition. Returning
                // false signals that the transition is finished.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }


        #endregion
        #region Input handling


        /// <summary>
        /// Allows the screen to handle user input.
        /// </summary>
        public virtual void HandleInput(InputState input)
        {
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Removes the screen from the screen manager immediately.
        /// </summary>
        public virtual void ExitScreen()
        {
            // Removes the screen at once with no transition off, and IsExiting is not set.
            ScreenManager.RemoveScreen(this);   
        }
        #endregion
    }
}
