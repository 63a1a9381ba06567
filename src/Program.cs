/*
 * Entry point that sets up the globals and the active game info, then creates and runs the game.
 */
namespace CymeVan
{
    static class Program
    {
        public static ExplosiveGasGame game;
        static void Main(string[] args)
        {
            @global.InitGlobals();
            @global.m_ActiveGameInfo = new GameInfo();

            game = new ExplosiveGasGame();
            game.Run();
        }
    }
}
