using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace CymeVan
{
    /// <summary>
    /// A custom user-defined event argument that include the controller and the index number of the selected entry.
    /// </summary>
    public class MenuInputEventArgs : EventArgs
    {
        /// <summary>
        /// This "empty" instance is null, so code that reads it must check for null before using
        /// its fields.
        /// </summary>
        public static readonly MenuInputEventArgs MenuInputEmpty = null;

        public int controller;
        public int menuoptionindex;

        public MenuInputEventArgs()
        {
            // -1 in both fields means no controller and no entry have been set yet.
            controller = -1;
            menuoptionindex = -1;
        }

    }
}
