/*
 * Each test opens the lobby through the shared fixture, presses keys as the keyboard player and
 * reads the active GameInfo inside Run, on the game thread. Players lists the filled slots and
 * skips the nulls that mark empty ones. The tests cover the player setup screen, the classic
 * options, the map choice, a player-left message and leaving by Escape.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace CymeVan.Tests
{
    /// <summary>
    /// The lobby's entries, driven by the keyboard (menu controller 4, slot 3).
    /// </summary>
    [Collection("game")]
    public class LobbyTests
    {
        readonly GameFixture m_Game;

        public LobbyTests(GameFixture game)
        {
            m_Game = game;
        }

        static GameInfo Info { get { return global.m_ActiveGameInfo; } }

        PlayerObject[] Players()
        {
            return m_Game.Run(() => Info.m_Players.Where(p => p != null).ToArray());
        }

        [Fact]
        public void ManagePlayersAddsAndRemovesHumansAndAIsAndSetsSkillAndLook()
        {
            m_Game.ToLobby();
            m_Game.Press(Keys.Down, Keys.Enter, Keys.Down, Keys.Enter);
            // The keyboard player keeps controller 6 and the added human gets 7, in slot order.
            Assert.Equal(new[] { 6, 7 }, Players().Select(p => p.m_ControllerNum));

            // The third spot gets an AI; K raises its skill, M changes its look.
            m_Game.Press(Keys.Down, Keys.X);
            // AIs carry controller -1, so exactly one filled slot has it.
            PlayerObject ai = Assert.Single(Players(), p => p.m_ControllerNum == -1);
            int look = m_Game.Run(() => ai.m_Color);
            m_Game.Press(Keys.K, Keys.M);
            Assert.Equal("AI - Normal", m_Game.Run(() => ai.m_Name));
            Assert.NotEqual(look, m_Game.Run(() => ai.m_Color));

            // X removes the AI again, and Up then Enter takes out the controller-7 player.
            m_Game.Press(Keys.X, Keys.Up, Keys.Enter);
            Assert.Equal(new[] { 6 }, Players().Select(p => p.m_ControllerNum));
            m_Game.Press(Keys.Escape);
            Assert.Null(m_Game.Find<Screen_InGame_Lobby_SetupPlayers>());
        }

        [Fact]
        public void CustomizeGameChangesEveryClassicSetting()
        {
            m_Game.ToLobby();
            // Four Downs reach entry 4, which opens the classic options.
            m_Game.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
            Assert.NotNull(m_Game.Find<Screen_InGame_GameType_Options_ExplosiveGas>());
            var before = m_Game.Run(() => (Info.m_MapNumber[0], Info.m_TimeLimit, Info.m_TimeoutType, Info.m_GhostModeOn,
                Info.m_FluidModeOn, Info.m_DropPowerupsOn, Info.m_BlockDensity, Info.m_TeamGame, Info.m_MovePacketFreq));
            // Right or Left changes the setting on the current row and Down moves to the next.
            // That gives one change on each of nine rows, in tuple order: map, time, timeout,
            // ghost, fluid, drops, density, team and packet rate.
            foreach (Keys key in new[] { Keys.Right, Keys.Down, Keys.Left, Keys.Down, Keys.Right, Keys.Down, Keys.Right, Keys.Down,
                                         Keys.Right, Keys.Down, Keys.Right, Keys.Down, Keys.Left, Keys.Down, Keys.Right, Keys.Down, Keys.Left })
                m_Game.Press(key);
            var after = m_Game.Run(() => (Info.m_MapNumber[0], Info.m_TimeLimit, Info.m_TimeoutType, Info.m_GhostModeOn,
                Info.m_FluidModeOn, Info.m_DropPowerupsOn, Info.m_BlockDensity, Info.m_TeamGame, Info.m_MovePacketFreq));

            Assert.Equal(before.Item1 + 1, after.Item1);
            // Left on the time limit takes 30 off it, and Left on density and on packet rate takes
            // 1 off each.
            Assert.Equal(before.Item2 - 30, after.Item2);
            Assert.Equal(TimeoutType.Bombs, after.Item3);
            Assert.NotEqual(before.Item4, after.Item4);
            Assert.NotEqual(before.Item5, after.Item5);
            Assert.NotEqual(before.Item6, after.Item6);
            Assert.Equal(before.Item7 - 1, after.Item7);
            Assert.NotEqual(before.Item8, after.Item8);
            Assert.Equal(before.Item9 - 1, after.Item9);
            m_Game.Press(Keys.Escape);
        }

        [Fact]
        public void TrialModeKeepsClassicOnTheFirstMap()
        {
            m_Game.ToLobby();
            // Five Downs reach entry 5, the map entry, whose label after Right names game level 1.
            m_Game.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Right);
            Assert.Equal(1, m_Game.Run(() => Info.m_MapNumber[0]));
            Assert.Equal("Map: " + m_Game.Run(() => global.m_GameLevels[1].m_Name), m_Game.Run(() => GameFixture.Screen<Screen_InGame_Lobby>().MenuEntries[5]));

            // Five Ups return to the top entry; Enter there opens no box and starts no round.
            m_Game.Press(Keys.Up, Keys.Up, Keys.Up, Keys.Up, Keys.Up, Keys.Enter);
            Assert.Null(m_Game.Find<MessageBoxScreen>());
            Assert.False(m_Game.Run(() => Info.m_RoundStarted));
        }

        [Fact]
        public void ALeaveForAnEmptySlotRemovesNobody()
        {
            m_Game.ToLobby();
            // The first null slot is empty, so the leave message names nobody.
            int empty = m_Game.Run(() => System.Array.IndexOf(Info.m_Players, null));
            m_Game.Run(() => new MessagePlayerLeft { player = empty }.Send());
            Assert.Equal(new[] { 6 }, Players().Select(p => p.m_ControllerNum));
        }

        [Fact]
        public void EscapeLeavesTheLobbyForTheMainMenu()
        {
            m_Game.ToLobby();
            m_Game.Press(Keys.Escape);
            Assert.Equal("Return to the main menu?", m_Game.Find<MessageBoxScreen>().m_Message);
            m_Game.Press(Keys.Enter);
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_MainMenu>() != null));
            Assert.Null(m_Game.Find<Screen_ExplosiveGas>());
        }
    }
}
