/*
 * Event data carrying a network session and a controller number, stored as given in public fields.
 */
using System;
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class FinishedLoadingEventArgs : EventArgs
    {   
        public NetworkSession networkSession;
        public int m_Controller;

        public FinishedLoadingEventArgs(NetworkSession networkSession, int controller)
        {
            this.networkSession = networkSession;
            m_Controller = controller;
        }
    }
}
