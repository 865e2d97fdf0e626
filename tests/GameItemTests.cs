/*
 * Tests of the cheat tree model in GameItem.cs: copying a game, counting and listing its cheats,
 * finding save files on disk, writing selected cheats as text, the code helpers, and the save
 * header.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DSCommunicator;
using Xunit;

namespace DSSaveEditor.Tests
{
    /// <summary>
    /// Six tests each build their own game tree, three of them from SampleGame, call members of the
    /// cheat tree model on it and check the results, so no test depends on another's state. One
    /// test writes three files into a fresh temporary folder and deletes it in a finally block, so
    /// its pattern matches can only see those files. The header test passes raw fields through the
    /// SaveHeader setter and reads back the derived code and EEPROM values.
    /// </summary>
    public class GameItemTests
    {
        /// <summary>
        /// One folder with two files: sav01 holds a selected cheat with a two-pair code and an
        /// unselected one whose code has no value, and sav02 holds one more cheat.
        /// </summary>
        private static GameItem SampleGame()
        {
            GameFile sav01 = new GameFile() { Name = "sav01", FileId = "1" };
            sav01.Cheats.Add(new CheatItem("101", "Money", null)
            {
                Selected = true,
                CheatCodes = { new CheatCode() { Id = "102", CheatCodeValue = "0200ABCD 0000000F 0200ABD0 00000001", CodeType = CodeType.Text, DefaultValue = 5, MaxValue = 9 } }
            });
            sav01.Cheats.Add(new CheatItem("103", "Items", null) { CheatCodes = { new CheatCode() { Id = "104" } } });
            GameFile sav02 = new GameFile() { Name = "sav02", FileId = "2" };
            sav02.Cheats.Add(new CheatItem("105", "Lives", null));
            GameItem game = new GameItem() { Name = "Game", Code = "ABCD" };
            game.GameFolders.Add(new GameFolder() { GameFiles = { sav01, sav02 } });
            return game;
        }

        [Fact]
        public void CopyGivesTheCopyItsOwnTreeWithUnselectedCheatsAndBareCodes()
        {
            GameItem source = SampleGame();
            // The copy is expected to keep descriptions, ids and code values but not selection,
            // CodeType, DefaultValue or MaxValue, which come back as None, null and 0.
            GameItem copy = GameItem.Copy(source);
            CheatItem copied = copy.GameFolders[0].GameFiles[0].Cheats[0];
            Assert.Equal(new[] { "Money", "Items" }, copy.GameFolders[0].GameFiles[0].Cheats.Select(cheat => cheat.Description));
            Assert.False(copied.Selected);
            CheatCode code = copied.CheatCodes[0];
            Assert.Equal("102", code.Id);
            Assert.Equal("0200ABCD 0000000F 0200ABD0 00000001", code.CheatCodeValue);
            Assert.Equal(CodeType.None, code.CodeType);
            Assert.Null(code.DefaultValue);
            Assert.Equal(0, code.MaxValue);

            // Removing entries from the copy's lists and editing its cheat and code must leave the
            // source as it was, so the copy has to own new lists, cheats and codes.
            copy.GameFolders[0].GameFiles.RemoveAt(1);
            copy.GameFolders[0].GameFiles[0].Cheats.RemoveAt(1);
            copied.Description = "Changed";
            copied.CheatCodes[0].Id = "999";
            Assert.Equal(2, source.GameFolders[0].GameFiles.Count);
            Assert.Equal(2, source.GameFolders[0].GameFiles[0].Cheats.Count);
            Assert.Equal("Money", source.GameFolders[0].GameFiles[0].Cheats[0].Description);
            Assert.Equal("102", source.GameFolders[0].GameFiles[0].Cheats[0].CheatCodes[0].Id);
        }

        [Fact]
        public void CheatsAreCountedAndListedOverEveryFile()
        {
            GameItem game = SampleGame();
            // The added folder holds one file with one cheat, so the game count spans folders (3 +
            // 1 = 4) while the first folder still counts two in sav01 plus one in sav02.
            game.GameFolders.Add(new GameFolder() { GameFiles = { new GameFile() { Cheats = { new CheatItem("106", "Time", null) } } } });
            Assert.Equal(4, game.GetCheatCount());
            Assert.Equal(3, game.GameFolders[0].GetCheatsCount());
            List<CheatItem> all = game.GetAllCheats();
            Assert.Equal(new[] { "Money", "Items", "Lives", "Time" }, all.Select(cheat => cheat.Description));
            // The last cheat must be the tree's own object, not a copy, and the list runs in
            // folder, file, cheat order.
            Assert.Same(game.GameFolders[1].GameFiles[0].Cheats[0], all[3]);
        }

        [Fact]
        public void SaveFilesAreFoundOnDiskByNamePattern()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                // The files are written out of name order, yet the expected list below has save1
                // before save2.
                foreach (string name in new[] { "save2.dat", "save1.dat", "other.bin" })
                    File.WriteAllText(Path.Combine(folder, name), name);
                GameFile bins = new GameFile() { Name = "*.bin", FileId = "1" };
                // saves depends on FileId 1, which is bins; save1 names Dependency 9, which no
                // file in the folder has.
                GameFile saves = new GameFile() { Name = "save*.dat", FileId = "2", Dependency = "1" };
                GameFile save1 = new GameFile() { Name = "save1.dat", FileId = "3", Dependency = "9" };
                GameFolder gameFolder = new GameFolder() { GameFiles = { bins, saves, save1 } };

                // GetSaveFile gives a bare name, either match, while GetSaveFiles gives full
                // paths; a pattern matching nothing gives null for both, not an empty result.
                Assert.Contains(saves.GetSaveFile(folder), new[] { "save1.dat", "save2.dat" });
                Assert.Equal(new[] { Path.Combine(folder, "save1.dat"), Path.Combine(folder, "save2.dat") }, saves.GetSaveFiles(folder));
                Assert.Null(new GameFile() { Name = "*.txt" }.GetSaveFiles(folder));
                Assert.Null(new GameFile() { Name = "*.txt" }.GetSaveFile(folder));

                // save1.dat matches both saves and save1, and saves, listed first, is expected;
                // the other folder in the path does not stop the match.
                Assert.Same(saves, GameFile.GetGameFile(gameFolder, folder, Path.Combine("elsewhere", "save1.dat")));
                Assert.Same(bins, GameFile.GetGameFile(gameFolder, folder, "other.bin"));
                Assert.Null(GameFile.GetGameFile(gameFolder, folder, "missing.dat"));

                GameItem game = new GameItem() { GameFolders = { gameFolder } };
                // Through the game, save1.dat is expected to give save1 rather than saves, and
                // save2.dat, which saves' pattern matches, to give null.
                Assert.Same(save1, game.GetGameFile(Path.Combine(folder, "save1.dat")));
                Assert.Null(game.GetGameFile(Path.Combine(folder, "save2.dat")));

                // saves' dependency resolves to the full path of the one file matching bins'
                // pattern; bins has no dependency and save1's names no existing FileId, so both
                // give null.
                Assert.Equal(Path.Combine(folder, "other.bin"), saves.GetDependencyFile(gameFolder, folder));
                Assert.Null(bins.GetDependencyFile(gameFolder, folder));
                Assert.Null(save1.GetDependencyFile(gameFolder, folder));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SelectedCheatsAreWrittenAsText()
        {
            GameItem game = SampleGame();
            // Lives gets a code with only an Id, so once selected it is written as an id element
            // instead of a code element.
            game.GameFolders[0].GameFiles[1].Cheats[0].CheatCodes.Add(new CheatCode() { Id = "107" });
            game.GameFolders[0].GameFiles[1].Cheats[0].Selected = true;
            Assert.Equal("<files><file><filename>sav01</filename><cheats><code>0200ABCD 0000000F 0200ABD0 00000001</code></cheats></file>"
                + "<file><filename>sav02</filename><cheats><id>107</id></cheats></file>", game.GetSelectedUserCheats());
            // The game's own text holds only its Code inside a files element.
            Assert.Equal("<files><game>ABCD</game></files>", game.ToString());

            CheatItem money = game.GameFolders[0].GameFiles[0].Cheats[0];
            Assert.Equal("<code>0200ABCD 0000000F 0200ABD0 00000001</code>", money.ToString());
            // With true the id form is written even though a code value exists, and a code with
            // neither gives empty text.
            Assert.Equal("<id>102</id>", money.ToString(true));
            Assert.Equal("", new CheatCode().ToString(true));
            // Each address and value pair becomes one line ending in a newline, so four words give
            // two lines.
            Assert.Equal("0200ABCD 0000000F\n0200ABD0 00000001\n", money.ToEditableString());
            money.Selected = false;
            Assert.Equal("", money.ToString());

            game.GameFolders[0].GameFiles[1].Cheats[0].Selected = false;
            Assert.Equal("", game.GetSelectedUserCheats());
            // After an empty folder is added, the selected text is expected to be empty even with
            // Money selected again.
            game.GameFolders.Add(new GameFolder());
            money.Selected = true;
            Assert.Equal("", game.GetSelectedUserCheats());
        }

        [Fact]
        public void CodeHelpersClearUserCheatsAndSplitValues()
        {
            // Three of the four ids are -1, two of them next to each other, and only the cheat
            // with id 7 may remain.
            GameFile file = new GameFile() { Cheats = { new CheatItem("-1", "a", null), new CheatItem("-1", "b", null), new CheatItem("7", "c", null), new CheatItem("-1", "d", null) } };
            file.ClearUserCheats();
            Assert.Equal(new[] { "7" }, file.Cheats.Select(cheat => cheat.Id));

            int bitWriteCode;
            // 1200ABCD splits into write code 1 and address 0x0200ABCD; the nine digits 100000000
            // give code 16 and address 0, and text that is not hex gives 0 for both.
            Assert.Equal(0x0200ABCD, CheatCode.GetMemLocation("1200ABCD", out bitWriteCode));
            Assert.Equal(1, bitWriteCode);
            Assert.Equal(0, CheatCode.GetMemLocation("100000000", out bitWriteCode));
            Assert.Equal(16, bitWriteCode);
            Assert.Equal(0, CheatCode.GetMemLocation("xyz", out bitWriteCode));
            Assert.Equal(0, bitWriteCode);

            // Write codes 0, 1 and 2 map to 1, 2 and 4 bytes, and both 3 and -1 also give 4.
            Assert.Equal(new byte[] { 1, 2, 4, 4, 4 }, new[] { 0, 1, 2, 3, -1 }.Select(CheatCode.GetBitCodeBytes));
        }

        [Fact]
        public void SaveHeaderSetsTheCodeAndGivesTheEepromSizeAndType()
        {
            GameItem game = new GameItem();
            // Code is expected to come from the first four of the five gamecode bytes, as the
            // asserted text shows, while size and type pass through unchanged.
            game.SaveHeader = new SFM_SaveHeader() { Header = new SFM_Header() { gamecode = new byte[] { 0x41, 0x42, 0x43, 0x44, 0x45 }, eepromSize = 512, eepromType = 2 } };
            Assert.Equal("ABCD", game.Code);
            Assert.Equal(512u, game.EepRomSize);
            Assert.Equal(2u, game.EepRomType);
        }
    }
}
