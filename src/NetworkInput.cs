/*
 * NetworkInput.cs
 * 
 * Description:
 * This file describes all the relevant informations and behaviours
 * of the multiplayer player's inputs.
 */

#region Using Statements


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

#endregion


namespace CymeVan
{
    /// <summary>
    /// All the inputs controls a player can do in the multiplayer mode.
    /// </summary>
    class NetworkInput
    {
        #region Network Data

        // Store the packet data for this stroke to send out later
        /// <summary>
        /// Contain the lastest data in the drawing stroke.
        /// </summary>
        public PacketWriter _packetWriter = new PacketWriter();

        #endregion
    }
}
