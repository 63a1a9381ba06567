/*
 * Drives Play Online as the keyboard player, first through the trial and sign-in gates and then by
 * hosting or joining System Link and Player Match sessions made in the same process. Dispose
 * restores trial mode, signs every gamer out and returns to the main menu, so each test starts
 * alike. HostReceives reads from a session the test created itself. Box reads a message box and
 * closes it with Enter.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace CymeVan.Tests
{
    /// <summary>
    /// Play Online behind its gates, and a round hosted in a System Link session whose messages
    /// travel as packets through the session.
    /// </summary>
    [Collection("game")]
    public class NetworkTests : IDisposable
    {
        readonly GameFixture m_Game;

        public NetworkTests(GameFixture game)
        {
            m_Game = game;
        }

        public void Dispose()
        {
            m_Game.Run(delegate ()
            {
                Guide.IsTrialMode = true;
                // ToArray comes first because the loop removes from the collection it walks.
                foreach (SignedInGamer gamer in Gamer.SignedInGamers.ToArray())
                    Gamer.SignedInGamers.Remove(gamer);
            });
            m_Game.ToMainMenu();
        }

        static GameInfo Info { get { return global.m_ActiveGameInfo; } }

        string Box()
        {
            string message = m_Game.Find<MessageBoxScreen>().m_Message;
            m_Game.Press(Keys.Enter);
            return message;
        }

        /// <summary>Passes the trial check and signs a profile in on every controller, the keyboard's too.</summary>
        void SignIn()
        {
            m_Game.Run(delegate ()
            {
                Guide.IsTrialMode = false;
                // One sign-in per controller, four in all, including the keyboard's as the fourth;
                // a single message box is expected afterwards.
                for (int i = 0; i < 4; i++)
                    Guide.ShowSignIn(1, false);
            });
            Assert.Equal("Primary player has signed in a profile.", Box());
        }

        /// <summary>Updates the host's session and reads its packets until one is a T that matches.</summary>
        static bool HostReceives<T>(NetworkSession host, Func<T, bool> match) where T : NetMessage
        {
            // Update delivers the packets that have arrived before IsDataAvailable is checked.
            host.Update();
            while (host.LocalGamers[0].IsDataAvailable)
            {
                // This runs inside Run on the game thread, so sharing the game's packetReader does
                // not clash with the game's own reads; packets that don't match are dropped.
                host.LocalGamers[0].ReceiveData(XNANetMessages.packetReader, out NetworkGamer sender);
                if (XNANetMessages.CreateNetMessage(XNANetMessages.packetReader) is T message && match(message))
                    return true;
            }
            return false;
        }

        [Fact]
        public void PlayOnlineIsGatedThenHostsARoundWhoseBombRequestIsAnsweredByPacket()
        {
            m_Game.ToMainMenu();
            m_Game.Choose("Play Online");
            // The trial gate is checked before the sign-in gate.
            Assert.Equal("Online play not available in trial mode.", Box());

            m_Game.Run(() => Guide.IsTrialMode = false);
            m_Game.Choose("Play Online");
            Assert.Equal("You must sign in to play network games.", Box());

            // The keyboard is the fourth controller, so it takes the fourth profile.
            SignIn();
            m_Game.Choose("Play Online");
            Assert.NotNull(m_Game.Find<ScreenLiveMainMenu>());
            m_Game.Frames(2);
            m_Game.Choose("Create System Link Session");
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_InGame_Lobby>() != null));
            NetworkSession session = m_Game.Run(() => Info.m_NetworkSession);
            Assert.NotNull(session);
            Assert.True(m_Game.Run(() => session.IsHost && Info.m_GameServer));
            // Four gamers, one local gamer for each signed-in profile.
            Assert.Equal(4, m_Game.Run(() => session.AllGamers.Count));

            // The search runs in the same process and finds one System Link session and none for
            // Player Match.
            AvailableNetworkSessionCollection found = m_Game.Run(() => NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.SystemLink, 1, null, null, null)));
            Assert.Single(found);
            Assert.Empty(m_Game.Run(() => NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, 1, null, null, null))));

            PlayerObject host = Assert.Single(m_Game.Run(() => Info.m_Players.Where(p => p != null).ToArray()));
            // The host's player is the keyboard's, controller 6.
            Assert.Equal(6, host.m_ControllerNum);
            m_Game.Choose("Start Game");
            // Enter answers the box that Start Game opens.
            m_Game.Press(Keys.Enter);
            Assert.True(m_Game.WaitUntil(() => Info.m_RoundStarted && GameFixture.Screen<Screen_InGame_Lobby>() == null));

            m_Game.Press(Keys.A);
            Assert.True(m_Game.WaitUntil(() => Info.m_ObjectManager.CountBombsByPlayer(host.QueryPlayerNum()) == 1));
            // The host acts on its own bomb request, leaving no packet waiting for its first local
            // gamer.
            Assert.False(m_Game.Run(() => session.LocalGamers[0].IsDataAvailable));
        }

        [Fact]
        public void TheHostDropsAPacketFromAGamerWhoLeftAfterSendingIt()
        {
            m_Game.ToMainMenu();
            SignIn();
            m_Game.Choose("Play Online");
            m_Game.Frames(2);
            m_Game.Choose("Create System Link Session");
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_InGame_Lobby>() != null));
            m_Game.Run(delegate ()
            {
                AvailableNetworkSessionCollection found = NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.SystemLink, 1, null, null, null));
                // The guest joins, sends an add-player request reliably and leaves, all before the
                // game's next frame can read it.
                NetworkSession guest = NetworkSession.EndJoin(NetworkSession.BeginJoin(found[0], null, null));
                PacketWriter writer = new PacketWriter();
                new MessageAddPlayer { gamertag = "Guest", name = "Guest" }.WritePacket(writer);
                guest.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder);
                guest.Dispose();
            });
            // Ten frames give the host time to read the packet and drop it.
            m_Game.Frames(10);
            Assert.NotNull(m_Game.Find<Screen_InGame_Lobby>());
            Assert.DoesNotContain(m_Game.Run(() => Info.m_Players.ToArray()), p => p != null && p.m_Name == "Guest");
        }

        [Fact]
        public void SigningOutInTheLiveMenuLeavesTheSelectionOnSignIn()
        {
            m_Game.ToMainMenu();
            SignIn();
            m_Game.Choose("Play Online");
            m_Game.Frames(2);
            // Four Downs move the selection off the first entry before every profile signs out.
            m_Game.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down);
            m_Game.Run(delegate ()
            {
                foreach (SignedInGamer gamer in Gamer.SignedInGamers.ToArray())
                    Gamer.SignedInGamers.Remove(gamer);
            });
            m_Game.Frames(2);
            ScreenLiveMainMenu menu = m_Game.Find<ScreenLiveMainMenu>();
            Assert.Equal(new[] { "Sign In" }, m_Game.Run(() => menu.MenuEntries.ToArray()));
            // With Sign In the only entry left, each controller's selection is back at 0.
            Assert.Equal(new[] { 0, 0, 0, 0 }, m_Game.Run(() => menu.selectedEntry.ToArray()));
        }

        [Fact]
        public void JoinAndQuickMatchJoinASessionHostedElsewhereInTheProcess()
        {
            m_Game.ToMainMenu();
            SignIn();
            foreach (NetworkSessionType type in new[] { NetworkSessionType.SystemLink, NetworkSessionType.PlayerMatch })
            {
                // For each session type in turn, makes a host session in this process with one
                // local gamer and room for eight.
                NetworkSession host = m_Game.Run(() => NetworkSession.EndCreate(NetworkSession.BeginCreate(type, 1, 8, 0, null, null, null)));
                m_Game.Choose("Play Online");
                m_Game.Frames(2);
                if (type == NetworkSessionType.SystemLink)
                {
                    m_Game.Choose("Join System Link Session");
                    // Waits until the search lists exactly one session, shown as Session 1.
                    Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<SearchResultsScreen>()?.MenuEntries.Count == 1));
                    m_Game.Choose("Session 1");
                }
                else
                {
                    m_Game.Choose("Quick Match");
                }
                Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_InGame_Lobby>() != null));
                NetworkSession joined = m_Game.Run(() => Info.m_NetworkSession);
                Assert.False(m_Game.Run(() => joined.IsHost));
                Assert.True(m_Game.Run(() => Info.m_GameClient));
                // Five gamers: the host's one plus the four local gamers that joined.
                Assert.Equal(5, m_Game.Run(() => joined.AllGamers.Count));

                // The lobby asks the host to add a player for the keyboard that joined.
                Assert.True(m_Game.WaitUntil(() => HostReceives<MessageAddPlayer>(host, m => m.controllernum == 6)));

                // The host leaving ends the session, and the game returns to the main menu.
                m_Game.Run(() => host.Dispose());
                // Back at the main menu, the next pass of the loop can choose Play Online again.
                Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_MainMenu>() != null));
                Assert.Null(m_Game.Run(() => Info.m_NetworkSession));
            }
        }
    }
}
