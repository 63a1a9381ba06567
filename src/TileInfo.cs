using System;

namespace CymeVan
{
    /// <summary>
    /// Per-tile state of the map; ObjectManagerIndex and GasCloudObjectIndex link to objects held
    /// elsewhere.
    /// </summary>
    public struct TileInfo
    {
        public ObjectType type;
        public Boolean walkable;
        public int ObjectManagerIndex;

        public bool hasfluid; //True if this tile has fluid on it
        public bool hasmine; //True if there is a mine on this tile
        public bool markedasmine; // True if a user has marked this tile as possibly containing a mine
        public bool hasbeenwalkedon; //True if a player has walked on this tile. This is used for the minefield game mode

        /// <summary>
        /// These two flags mark different states and both can be checked on one tile.
        /// </summary>
        public bool hashole; //True if this tile has a breakable block inside of it
        public bool hasdestroyedblock; // True if this is a breakable block, and has been destroyed, and has fire on it

        /// <summary>
        /// The fluid and mine timers count down and matter only when the matching flag is set.
        /// </summary>
        public float TimeBeforeFluidIgnites; //If this tile is a fluid tile, this value is how long before if ignites 
        public float TimeLeftForFluidFireToBurn; //This is the time left for fire to consume a fluid tile
        public float TimeLeftBeforeMineVanishes; //Mines vanish after a certain amount of time for minefield game
        public int GasCloudObjectIndex; //This is the index of the associated GasCloud object for this tile
        public int debugnumber;
    };
}
