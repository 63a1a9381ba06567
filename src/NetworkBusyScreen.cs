using System;
using Microsoft.Xna.Framework;

namespace CymeVan
{
    /// <summary>
    /// A box that shows a message while a network operation runs. It takes no input; once the
    /// operation completes it raises OperationCompleted and closes.
    /// </summary>
    class NetworkBusyScreen : MessageBoxScreen
    {
        IAsyncResult m_AsyncResult;

        public event EventHandler<OperationCompletedEventArgs> OperationCompleted;

        public NetworkBusyScreen(string message, IAsyncResult asyncResult)
            : base(message)
        {
            m_AsyncResult = asyncResult;
            m_UsageText = "";
        }

        public override void HandleInput(InputState input)
        {
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!IsExiting && m_AsyncResult.IsCompleted)
            {
                ExitScreen();

                if (OperationCompleted != null)
                    OperationCompleted(this, new OperationCompletedEventArgs(m_AsyncResult));
            }
        }
    }
}
