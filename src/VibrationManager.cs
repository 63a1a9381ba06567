/*
 * Combines rumble requests for four gamepads. AddVibration queues events that end at a time on the
 * round clock, and Update, run every frame, drops expired events, sums the left and right motor
 * strengths for each player and sends the totals to the pads. While the debug pause flag is set,
 * Update sends zero to every pad and neither removes nor sums events. Disabling a player removes
 * that player's queued events and blocks new ones until vibration is enabled again.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace CymeVan
{
    public class VibrationManager
    {
        /// <summary>
        /// Indexed by player 0 to 3, matching PlayerIndex One to Four in Update.
        /// </summary>
        public bool[] m_VibrationEnabled = new bool[4];
        public struct VibrationEvent
        {
            public float endTime;
            public int player;
            public float leftMotor;
            public float rightMotor;
        }
        /// <summary>
        /// Per-player totals rebuilt each update: X is the left motor and Y is the right motor.
        /// </summary>
        Vector2[] m_TotalVibrations = new Vector2[4];
        List<VibrationEvent> Vibrations = new List<VibrationEvent>();

        public VibrationManager()
        {
            for (int i = 0; i < 4; i++)
            {
                m_VibrationEnabled[i] = true;
            }
        }

        public void DisableVibrations(int player)
        {
            m_VibrationEnabled[player] = false;
            for (int i = 0; i < Vibrations.Count; i++)
            {
                if (Vibrations[i].player == player)
                {
                    Vibrations.RemoveAt(i);
                    // Steps back so the element that moved into slot i is checked too.
                    i--;
                }
            }
        }

        public void EnableVibrations(int player)
        {
            m_VibrationEnabled[player] = true;
        }

        public void AddVibration(int player, float vibratetime, float leftMotor, float rightMotor)
        {
            if (!m_VibrationEnabled[player])
            {
                return;
            }
            VibrationEvent v;
            // Absolute end time on the round clock: a request at 12.5 s lasting 0.3 s ends at 12.8
            // s.
            v.endTime = global.m_ActiveGameInfo.m_TimeSinceRoundStarted + vibratetime;
            v.leftMotor = leftMotor;
            v.rightMotor = rightMotor;
            v.player = player;
            Vibrations.Add(v);
        }

        public void Update(GameTime gameTime)
        {
            if (KeyInput.DEBUG_ISPAUSED == false)
            {
                for (int i = 0; i < 4; i++)
                {
                    m_TotalVibrations[i] = Vector2.Zero;
                }
                for (int i = 0; i < Vibrations.Count; i++)
                {
                    if (global.m_ActiveGameInfo.m_TimeSinceRoundStarted >= Vibrations[i].endTime)
                    {
                        Vibrations.RemoveAt(i);
                        i--;
                        continue;
                    }
                    // Sums are not clamped here; two events of 0.6 each give 1.2 for that motor.
                    m_TotalVibrations[Vibrations[i].player].X += Vibrations[i].leftMotor;
                    m_TotalVibrations[Vibrations[i].player].Y += Vibrations[i].rightMotor;
                }
                GamePad.SetVibration(PlayerIndex.One, m_TotalVibrations[0].X, m_TotalVibrations[0].Y);
                GamePad.SetVibration(PlayerIndex.Two, m_TotalVibrations[1].X, m_TotalVibrations[1].Y);
                GamePad.SetVibration(PlayerIndex.Three, m_TotalVibrations[2].X, m_TotalVibrations[2].Y);
                GamePad.SetVibration(PlayerIndex.Four, m_TotalVibrations[3].X, m_TotalVibrations[3].Y);
            }
            else
            {
                GamePad.SetVibration(PlayerIndex.One, (float)0, (float)0);
                GamePad.SetVibration(PlayerIndex.Two, (float)0, (float)0);
                GamePad.SetVibration(PlayerIndex.Three, (float)0, (float)0);
                GamePad.SetVibration(PlayerIndex.Four, (float)0, (float)0);
            }
        }
    }
}
