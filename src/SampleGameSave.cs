/*
 * Saves and loads the options and user levels through a storage container, and loads the built-in
 * level set from a content asset. Save and load open the same named container and file and share
 * one binary layout: version, three volumes, two scale values, the vibration flag for the
 * main-menu controller, the user levels, then the best times. ReadLevels decodes the level block
 * for both the save file and the built-in asset, calling CheckLevelSize before each allocation.
 * SaveGame and LoadGame catch any exception and return false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;

namespace CymeVan
{ 
    public class SampleGameSave
    {
        private const int m_CurrentSaveFileVersion = 5;
        private const int m_CurrentLevelsBinFileVersion = 1;

        /// <summary>
        /// Opens the container synchronously by blocking on the async wait handle; any exception,
        /// or a null device, yields null.
        /// </summary>
        protected static StorageContainer OpenContainer
        (StorageDevice storage, string saveGameName)
        {
            if (storage != null)
            try
            {
                IAsyncResult result =
                    storage.BeginOpenContainer(saveGameName, null, null);

                result.AsyncWaitHandle.WaitOne();

                StorageContainer container = storage.EndOpenContainer(result);

                result.AsyncWaitHandle.Close();
                
                return container;
            }
            catch
            {
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// First index in m_UserLevels where LoadGame places loaded levels; the level count check
        /// uses the room left after it.
        /// </summary>
        private int m_LevelOffset = 0;

        public bool SaveGame(StorageDevice storage)
        {
            
            if (storage != null)
            {

                try
                {
                    const string containerName = "Explosive Gas Options and User Levels";

                    // If OpenContainer returned null, the OpenFile call throws and the catch
                    // returns false.
                    using (StorageContainer container = OpenContainer(storage, containerName))
                    {

                        // Save the game data in a file called "savegame.bin"
                        string savegamefile = "savegame.bin";
                        // FileMode.Create truncates an existing save, so a failure mid-write
                        // leaves a partial file. Writer and stream are closed on that path too.
                        using Stream stream = container.OpenFile(savegamefile, FileMode.Create);
                        using BinaryWriter writer = new BinaryWriter(stream);
                        // This write order is the file format; LoadGame reads only version 5, in
                        // this same order, so any layout change must be mirrored there.
                        writer.Write(m_CurrentSaveFileVersion);
                        writer.Write(SoundPlayer.m_Volume_Music);
                        writer.Write(SoundPlayer.m_Volume_SoundEffects);
                        writer.Write(SoundPlayer.m_Volume_Voice);
                        writer.Write(CymeVan.global.SAVEDSCALE);
                        writer.Write(CymeVan.global.FLAGSCALE);
                        MyAssert.assert(global.m_ControllerForMainMenu != -1);
                        // A controller index of -1 makes this array index throw; the catch then
                        // returns false, leaving a truncated file.
                        writer.Write(Program.game.m_VibrationManager.m_VibrationEnabled[global.m_ControllerForMainMenu]);
                        writer.Write(CymeVan.global.m_NumUserLevels);
                        for (int l = 0; l < global.m_NumUserLevels; l++)
                        {
                            writer.Write(global.m_UserLevels[l].m_Name);
                            writer.Write(global.m_UserLevels[l].m_BG);
                            writer.Write(global.m_UserLevels[l].m_Maps);
                            writer.Write(global.m_UserLevels[l].m_Width);
                            writer.Write(global.m_UserLevels[l].m_Height);
                            for (int m = 0; m < global.m_UserLevels[l].m_Maps; m++)
                            {
                                for (int j = 0; j < global.m_UserLevels[l].m_Height; j++)
                                {
                                    for (int i = 0; i < global.m_UserLevels[l].m_Width; i++)
                                    {
                                        // Each cell is two 32-bit ints, tile then extra number, so
                                        // 8 bytes, written map by map, row by row, column by
                                        // column. Example: one 15 by 13 map has 195 cells, 1560
                                        // bytes.
                                        writer.Write((int)global.m_UserLevels[l].m_Tiles[m, i, j]);
                                        writer.Write(global.m_UserLevels[l].m_ExtraNumber[m, i, j]);
                                    }
                                }
                            }
                        }
                        
                        //save high scores
                        
                        int numtimestosave = 25;
                        // The count is written first so LoadGame can check it; m_BestTimes must
                        // hold at least 25 entries.
                        writer.Write(numtimestosave);
                        for (int l = 0; l < numtimestosave; l++)
                        {
                            writer.Write(CymeVan.global.m_SaveInfo.m_BestTimes[l]);
                        }
                        
                        // Writer and stream are closed before the container is disposed; the
                        // enclosing using statements dispose them again on leaving the scope.
                        writer.Close();
                        stream.Close();

                        container.Dispose();
                        return true;
                    }
                }
                catch
                {
                    return false;
                }

            }
            else
                return false;
        }
        public void LoadBuiltInLevels()
        {
            ContentManager Loader = new ContentManager(Program.game.screenManager.Game.Services);

            MemoryStream levelsfile = Loader.Load<MemoryStream>(@"Data/Demos/Levels");

            BinaryReader reader = new BinaryReader(levelsfile);
            reader.ReadInt32(); //version, not currently used
            CymeVan.global.m_NumGameLevels = reader.ReadInt32();
            // Replaces the built-in level array with one sized from the asset's count; nothing
            // here catches read errors, so they reach the caller.
            CymeVan.global.m_GameLevels = new UserBuiltLevel [CymeVan.global.m_NumGameLevels];
            ReadLevels(CymeVan.global.m_GameLevels, 0, CymeVan.global.m_NumGameLevels, reader, 0);
            reader.Close();
            levelsfile.Close();

        }
        public bool LoadGame(StorageDevice storage)
        {

            if (storage != null)
            {

                try
                {
                    const string containerName = "Explosive Gas Options and User Levels";

                    using (StorageContainer container = OpenContainer(storage, containerName))
                    {
                        // Open the file.
                        string filename = "savegame.bin";
                        Stream stream = null;
                        // A missing file leaves stream null, so nothing is read and the method
                        // still returns true.
                        if (container.FileExists(filename))
                        {
                            stream = container.OpenFile(filename, FileMode.Open);
                        }
                        if (stream != null)
                        {
                            using (BinaryReader reader = new BinaryReader(stream))
                            {
                                int version = reader.ReadInt32();

                                // Any other version is skipped without reading and also returns
                                // true, leaving the current settings unchanged.
                                if (version == 5)
                                {
                                    SoundPlayer.m_Volume_Music = reader.ReadSingle();
                                    SoundPlayer.m_Volume_SoundEffects = reader.ReadSingle();
                                    SoundPlayer.m_Volume_Voice = reader.ReadSingle();
                                    CymeVan.global.SAVEDSCALE = reader.ReadSingle();
                                    CymeVan.global.FLAGSCALE = reader.ReadSingle();

                                    MyAssert.assert(global.m_ControllerForMainMenu != -1);
                                    Program.game.m_VibrationManager.m_VibrationEnabled[global.m_ControllerForMainMenu] = reader.ReadBoolean();
                                    // Engine volumes are refreshed only after all three volume
                                    // values are in place.
                                    SoundPlayer.UpdateEngineVolumes();


                                    int numtoadd = reader.ReadInt32();
                                    // The count is bounded before any level is overwritten.
                                    // m_NumUserLevels is set only after ReadLevels finishes, so a
                                    // failure partway keeps the old count even though some slots
                                    // may already hold new data.
                                    if (numtoadd < 0 || numtoadd > CymeVan.global.m_UserLevels.Length - m_LevelOffset)
                                        throw new IOException("Invalid level count in save file.");
                                    ReadLevels(CymeVan.global.m_UserLevels, m_LevelOffset, numtoadd, reader, 0);
                                    CymeVan.global.m_NumUserLevels = numtoadd;

                                    int numtimestoread = reader.ReadInt32();
                                    // Times past the read count keep their earlier values.
                                    if (numtimestoread < 0 || numtimestoread > CymeVan.global.m_SaveInfo.m_BestTimes.Length)
                                        throw new IOException("Invalid best time count in save file.");
                                    for (int s = 0; s < numtimestoread; s++)
                                    {
                                        CymeVan.global.m_SaveInfo.m_BestTimes[s] = reader.ReadSingle();
                                    }
                                    
                                    
                                }
                            }

                        }
                    }

                    return true;
                }
                catch
                {
                    return false;
                }

            }
            else
                return false;
        }

        public void ReadLevels(UserBuiltLevel[] levels, int leveloffset, int numlevels, BinaryReader reader, int numtoskip)
        {
            // Reads numlevels levels. The first numtoskip are written to the same slot and then
            // overwritten, so only numlevels - numtoskip slots from leveloffset on are filled.
            // Example: offset 0, 3 levels, skip 1 writes slots 0, 0, 1, leaving levels two and
            // three in slots 0 and 1.
            int endindex = leveloffset + numlevels;

            int levelpos = leveloffset;

            for (int l = leveloffset; l < endindex; l++)
            {
                levels[levelpos].m_Name = reader.ReadString();
                levels[levelpos].m_BG = reader.ReadInt32();
                levels[levelpos].m_Maps = reader.ReadInt32();
                levels[levelpos].m_Width = reader.ReadInt32();
                levels[levelpos].m_Height = reader.ReadInt32();
                // The size check runs after the header fields are read and before the tile arrays
                // are allocated.
                CheckLevelSize(levels[levelpos].m_Maps, levels[levelpos].m_Width, levels[levelpos].m_Height, reader);
                levels[levelpos].m_Tiles = new CymeVan.EditorObject[levels[levelpos].m_Maps,levels[levelpos].m_Width, levels[levelpos].m_Height];
                levels[levelpos].m_ExtraNumber = new int[levels[levelpos].m_Maps, levels[levelpos].m_Width, levels[levelpos].m_Height];
                for (int m = 0; m < levels[levelpos].m_Maps; m++)
                {
                    for (int j = 0; j < levels[levelpos].m_Height; j++)
                    {
                        for (int i = 0; i < levels[levelpos].m_Width; i++)
                        {
                            levels[levelpos].m_Tiles[m,i, j] = (CymeVan.EditorObject)reader.ReadInt32();
                            levels[levelpos].m_ExtraNumber[m, i, j] = reader.ReadInt32();
                        }
                    }
                }
                if (numtoskip > 0)
                {

                    
                    numtoskip--;
                }
                else
                    levelpos++;
            }
        }

        private static void CheckLevelSize(int maps, int width, int height, BinaryReader reader)
        {
            // Rejects negative dimensions before they reach the array allocation.
            if (maps < 0 || width < 0 || height < 0)
                throw new IOException("Invalid level dimensions.");
            // The product is taken in long so large header values cannot overflow, and 8 bytes per
            // cell matches the two ints per cell. Example: 2 maps of 100 by 100 need 160000 bytes.
            long bytesneeded = (long)maps * width * height * 8;
            Stream s = reader.BaseStream;
            // Only a seekable stream is checked against its remaining length; other streams skip
            // this check.
            if (s.CanSeek && bytesneeded > s.Length - s.Position)
                throw new IOException("Level data exceeds file size.");
        }


     
       
    }

}
