/*
 * Holds a game's cheat tree for the editor. A GameItem owns GameFolders, each folder owns
 * GameFiles, each file owns CheatItems, and each cheat owns CheatCodes. The static Copy methods
 * walk that tree from the top down, so a copied game gets its own folder, file, cheat and code
 * objects. Save files are found on disk by using each GameFile's Name as a search pattern over a
 * folder, and a file's Dependency names another file in the same folder by its FileId. Selected
 * cheats become small XML-like strings through CheatItem and CheatCode ToString, and
 * GetSelectedUserCheats gathers them per file.
 */
namespace DSSaveEditor {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using DSCommunicator;

    /// <summary>
    /// Top of the cheat tree for one game. The constructor creates both lists empty, so the
    /// counting and search methods can loop over them unless a caller replaces a list with null.
    /// </summary>
    public class GameItem {
        public string Name {
            get { return m_name; }
            set { m_name = value; }
        }

        public string Client {
            get { return m_client; }
            set { m_client = value; }
        }
        public List<GameFolder> GameFolders {
            get { return m_gameFolders; }
            set { m_gameFolders = value; }
        }

        public List<BackupItem> Backups {
            get { return m_backups; }
            set { m_backups = value; }
        }

        public string Description {
            get { return m_description; }
            set { m_description = value; }
        }

        public String Code {
            get { return m_code; }
            set { m_code = value; }
        }

        public String ROMID {
            get { return m_romid; }
            set { m_romid = value; }
        }

        public int HeaderCRC {
            get { return m_headerCRC; }
            set { m_headerCRC = value; }
        }

        public String CardID {
            get { return m_cardID; }
            set { m_cardID = value; }
        }

        public string Title {
            get { return m_title; }
            set { m_title = value; }
        }

        public string SaveChipID {
            get { return m_chipsaveID; }
            set { m_chipsaveID = value; }
        }

        public uint EepRomSize {
            // Reads straight from the save header, so SaveHeader must be set before this or
            // EepRomType is read.
            get {
                return SaveHeader.Header.eepromSize;
            }
        }

        public uint EepRomType {
            get {
                return SaveHeader.Header.eepromType;
            }
        }

        public SFM_SaveHeader SaveHeader {
            get { return m_saveHeader; }
            set {
                // Setting the header also sets Code from the first four gamecode bytes, each cast
                // to a char; for example, bytes 0x41, 0x42, 0x43 and 0x44 give ABCD.
                Code = String.Format("{0}{1}{2}{3}", (char)value.Header.gamecode[0], (char)value.Header.gamecode[1], (char)value.Header.gamecode[2], (char)value.Header.gamecode[3]);
                m_saveHeader = value;
            }
        }

        /// <summary>
        /// The flag, the number and the byte arrays below are plain public fields. Copy gives the
        /// copy the same array instances rather than duplicating them.
        /// </summary>
        public bool LocalCheatExists;
        public int Type;
        public byte[] RSeqeunce;
        public byte[] XORStream;
        public byte[] XORStreamRD;
        public byte[] XORStreamWR;
        private SFM_SaveHeader m_saveHeader;
        private string m_name;
        private string m_client;
        private List<GameFolder> m_gameFolders;
        private List<BackupItem> m_backups;
        private string m_description;
        private string m_code;
        private string m_romid;
        private int m_headerCRC;
        private string m_cardID;
        private string m_title;
        private string m_chipsaveID;

        public GameItem() {
            GameFolders = new List<GameFolder>();
            Backups = new List<BackupItem>();
        }

        /// <summary>
        /// Delegates to the bool overload, so both overloads return the same files and game wrapper
        /// around Code.
        /// </summary>
        public override string ToString() {
            return ToString(false);
        }

        public string ToString(List<string> selectedSaveFiles) {
            return "<files><game>" + Code + "</game></files>";
        }

        public string ToString(bool bSelectedCheatFilesOnly) {
            return "<files><game>" + Code + "</game></files>";
        }

        /// <summary>
        /// Deep-copies the folder tree through GameFolder.Copy, while strings and byte arrays are
        /// shared by reference. Members not assigned here keep the defaults of a new GameItem, so
        /// the copy has an empty Backups list and no SaveHeader.
        /// </summary>
        internal static GameItem Copy(GameItem gameItem) {
            GameItem newItem = new GameItem();
            newItem.Code = gameItem.Code;
            newItem.Name = gameItem.Name;
            newItem.RSeqeunce = gameItem.RSeqeunce;
            newItem.Type = gameItem.Type;
            newItem.XORStream = gameItem.XORStream;
            newItem.XORStreamRD = gameItem.XORStreamRD;
            newItem.XORStreamWR = gameItem.XORStreamWR;
            newItem.Description = gameItem.Description;

            foreach (GameFolder folder in gameItem.GameFolders)
                newItem.GameFolders.Add(GameFolder.Copy(folder));

            newItem.Client = gameItem.Client;
            newItem.LocalCheatExists = gameItem.LocalCheatExists;
            return newItem;
        }

        /// <summary>
        /// Adds up the cheat counts of every file in every folder; an item with no folders or no
        /// files gives 0.
        /// </summary>
        internal int GetCheatCount() {
            int count = 0;
            foreach (GameFolder folder in GameFolders) {
                foreach (GameFile file in folder.GameFiles) {
                    count += file.Cheats.Count;
                }
            }
            return count;
        }

        /// <summary>
        /// Walks the same nesting as GetCheatCount but returns the cheat objects themselves, so
        /// changes to them show in this game's tree.
        /// </summary>
        internal List<CheatItem> GetAllCheats() {
            List<CheatItem> allCheats = new List<CheatItem>();
            foreach (GameFolder folder in GameFolders) {
                foreach (GameFile file in folder.GameFiles) {
                    allCheats.AddRange(file.Cheats);
                }
            }
            return allCheats;
        }

        internal List<string> GetSaveFiles() {
            return GetSaveFiles(false);
        }

        internal List<string> GetSaveFiles(bool bOnlySelectedCheats) {
            List<string> selectedFiles = new List<string>();
            return selectedFiles;
        }

        /// <summary>
        /// Compares only the file-name part of saveFile with each GameFile Name, using exact,
        /// case-sensitive equality. It returns the first hit in folder order and then file order,
        /// or null. Unlike GameFile.GetGameFile, it does not treat Name as a wildcard pattern.
        /// </summary>
        internal GameFile GetGameFile(string saveFile) {
            foreach (GameFolder folder in GameFolders) {
                foreach (GameFile file in folder.GameFiles) {
                    if (file.Name == System.IO.Path.GetFileName(saveFile))
                        return file;
                }
            }

            return null;
        }

        internal string GetSelectedUserCheats() {
            // The fragment is built only for a game with exactly one folder; a null list, no
            // folders or several folders all give an empty string.
            if (this.GameFolders == null || this.GameFolders.Count != 1)
                return "";

            GameFolder folder = this.GameFolders[0];
            // cc counts the selected cheats, so a tree with none selected returns an empty string
            // even though file elements were already appended.
            int cc = 0;
            String ret = "<files>";
            foreach (GameFile file in folder.GameFiles) {
                // Every file gets a file element with its name, whether or not any of its cheats
                // are selected.
                ret += "<file><filename>" + file.Name + "</filename>";
                foreach (CheatItem item in file.Cheats) {
                    if (item.Selected) {
                        cc++;
                        // Each code of a selected cheat becomes its own cheats element in the
                        // unprotected form: the code value if it is present, otherwise the id.
                        foreach (CheatCode c in item.CheatCodes)
                            ret += "<cheats>" + c.ToString(false) + "</cheats>";
                    }
                }
                ret += "</file>";
            }
            if(cc>0)
                return ret;
                
            return "";
        }
    }

    /// <summary>
    /// Groups the GameFile definitions of one folder; Suffix and Options are only stored and copied
    /// here.
    /// </summary>
    public class GameFolder
    {
        private string m_suffix;
        private List<GameFile> m_files;
        private int m_options;

        public GameFolder() {
            GameFiles = new List<GameFile>();
        }

        public string Suffix
        {
            get { return m_suffix; }
            set { m_suffix = value; }
        }

        public List<GameFile> GameFiles
        {
            get { return m_files; }
            set { m_files = value; }
        }

        public int Options
        {
            get { return m_options; }
            set { m_options = value; }
        }

        internal static GameFolder Copy(GameFolder folder) {
            GameFolder newFolder = new GameFolder();
            newFolder.Suffix = folder.Suffix;
            // A fresh list is built so that the copy never shares its file list with the source
            // folder.
            newFolder.GameFiles = new List<GameFile>();
            foreach (GameFile file in folder.GameFiles)
                newFolder.GameFiles.Add(GameFile.Copy(file));
            newFolder.Options = folder.Options;
            return newFolder;
        }

        /// <summary>
        /// Returns the total boxed as object, so a caller must unbox or convert it before using it
        /// as a number.
        /// </summary>
        internal object GetCheatsCount() {
            int cc = 0;
            foreach (GameFile file in GameFiles)
                cc += file.Cheats.Count;
            return cc;
        }
    }

    /// <summary>
    /// Describes one save file. Name doubles as a search pattern for Directory.GetFiles, and FileId
    /// is the value other files give in Dependency.
    /// </summary>
    public class GameFile
    {
        private string m_name;
        private string m_fileId;
        private string m_key;
        private string m_dep;
        private List<CheatItem> m_cheats;
        private bool m_textMode;
        private bool m_hidden;

        public GameFile() {
            Cheats = new List<CheatItem>();
            IsHidden = false;
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string FileId
        {
            get { return m_fileId; }
            set { m_fileId = value; }
        }
        
        public string Key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        /// <summary>
        /// FileId of the file this file depends on
        /// </summary>
        public string Dependency
        {
            get { return m_dep; }
            set { m_dep = value; }
        }

        public List<CheatItem> Cheats
        {
            get { return m_cheats; }
            set { m_cheats = value; }
        }

        /// <summary>
        /// Gets or sets whether the file is in Textmode
        /// </summary>
        public bool IsTextMode
        {
            get { return m_textMode; }
            set { m_textMode = value; }
        }
        /// <summary>
        /// Gets or sets whether the file is hidden
        /// </summary>
        public bool IsHidden
        {
            get { return m_hidden; }
            set { m_hidden = value; }
        }

        /// <summary>
        /// Resolves Dependency to a path by finding the sibling file in gameFolder whose FileId
        /// equals it and joining folder with that file's first match on disk. Returns null when
        /// there is no dependency or when no sibling has that FileId.
        /// </summary>
        public string GetDependencyFile(GameFolder gameFolder, string folder) {
            if (string.IsNullOrEmpty(Dependency))
                return null;
            foreach (GameFile f in gameFolder.GameFiles) {
                if (f.FileId == Dependency)
                    return System.IO.Path.Combine(folder, f.GetSaveFile(folder));
            }
            return null;
        }

        internal static GameFile Copy(GameFile gameFile) {
            GameFile newFile = new GameFile();
            newFile.Name = gameFile.Name;
            newFile.Key = gameFile.Key;
            newFile.Dependency = gameFile.Dependency;
            newFile.FileId = gameFile.FileId;
            newFile.IsTextMode = gameFile.IsTextMode;
            newFile.IsHidden = gameFile.IsHidden;
            foreach (CheatItem cheat in gameFile.Cheats)
                newFile.Cheats.Add(CheatItem.Copy(cheat));
            return newFile;
        }

        internal string GetSaveFile(string saveFolder) {
            // Name is the search pattern, so wildcards in it can match several files. Only the
            // first entry's file name is returned, without its folder, and Directory.GetFiles does
            // not promise any order.
            string[] files = System.IO.Directory.GetFiles(saveFolder, this.Name);
            if (files.Length > 0)
                return Path.GetFileName(files[0]);
            return null;
        }

        internal List<string> GetSaveFiles(string saveFolder) {
            // Runs the same search as GetSaveFile but keeps every full path, sorted with the
            // default string comparer so the order is repeatable. It returns null rather than an
            // empty list when nothing matches.
            string[] files = System.IO.Directory.GetFiles(saveFolder, this.Name);
            if (files.Length > 0) {
                List<string> l = new List<string>(files);
                l.Sort();
                return l;
            }
            return null;
        }

        /// <summary>
        /// Finds which definition a real file belongs to by expanding each definition's pattern in
        /// folder and comparing file names. The first definition whose matches include the file
        /// wins; for example, if save*.dat is listed before save1.dat, both match save1.dat and the
        /// first is returned.
        /// </summary>
        internal static GameFile GetGameFile(GameFolder gameFolder, string folder, string file) {
            foreach (GameFile gameFile in gameFolder.GameFiles) {
                List<string> saveFiles = gameFile.GetSaveFiles(folder);
                // A definition with no matching files on disk is skipped.
                if (saveFiles == null)
                    continue;

                foreach (string f in saveFiles) {
                    if (Path.GetFileName(f) == Path.GetFileName(file))
                        return gameFile;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks a cheat up by Description, not by Id. With duplicate descriptions the first in
        /// list order is returned; null means no match.
        /// </summary>
        internal CheatItem GetCheat(string description) {
            foreach (CheatItem item in Cheats) {
                if (description == item.Description)
                    return item;
            }
            return null;
        }

        internal void ClearUserCheats() {
            // Removes every cheat whose Id is "-1" and keeps the others in their order.
            for (int i = 0; i < Cheats.Count; ++i) {
                if (Cheats[i].Id == "-1") {
                    Cheats.RemoveAt(i);
                    // Stepping i back re-checks the slot that the next cheat has just moved into.
                    // For example, with Ids -1, -1, 7, removing index 0 and retesting index 0
                    // removes the second -1 as well.
                    --i;
                }
            }
        }
    }

    /// <summary>
    /// One selectable cheat and its codes. The constructor starts CheatCodes empty, and Selected
    /// starts false.
    /// </summary>
    public class CheatItem
    {
        public List<CheatCode> CheatCodes;
        private string m_id;
        private string m_desc;
        private string m_comment;
        private bool m_selected;
        private string m_group;

        public String Id {
            get { return m_id; }
            set { m_id = value; }
        }

        public String Description {
            get { return m_desc; }
            set { m_desc = value; }
        }

        public String Comment {
            get { return m_comment; }
            set { m_comment = value; }
        }

        public Boolean Selected {
            get { return m_selected; }
            set { m_selected = value; }
        }

        public String Group {
            get { return m_group; }
            set { m_group = value; }
        }

        public CheatItem(string id, string description, string comment) {
            Id = id;
            Description = description;
            Comment = comment;
            CheatCodes = new List<CheatCode>();
        }

        public string ToEditableString() {
            // Joins each code's editable lines whether or not the cheat is selected.
            string str = "";
            foreach (CheatCode code in CheatCodes)
                str += code.ToEditableString();
            return str;
        }

        public string ToString(bool _protected=false) {
            // Gives an empty string unless Selected, so a caller can join every cheat and get only
            // the chosen ones. _protected is passed on to each code to choose ids over raw code
            // values.
            string str = "";
            if (Selected) {
                foreach (CheatCode code in CheatCodes)
                    str += code.ToString(_protected);
            }
            return str;
        }

        internal static CheatItem Copy(CheatItem cheat) {
            // Copies the codes through CheatCode.Copy. Selected is not assigned, so a copy starts
            // unselected.
            CheatItem newItem = new CheatItem(cheat.Id, cheat.Description, cheat.Comment);
            newItem.Group = cheat.Group;
            foreach (CheatCode code in cheat.CheatCodes)
                newItem.CheatCodes.Add(CheatCode.Copy(code));
            return newItem;
        }
    }

    public class CheatCode {
        private string m_id;
        private string m_cheat_code;
        private CodeType m_codeType;
        private Object m_defaultValue;
        private Int64 m_MinValue;
        private Int64 m_MaxValue;
        private int m_hexLength;
        private Dictionary<string, string> m_listValues;
        private int m_listCols;
        private int m_listWidth;
        private int m_listHeight;

        public string Id {
            get { return m_id; }
            set { m_id = value; }
        }
        public String CheatCodeValue {
            get { return m_cheat_code; }
            set { m_cheat_code = value; }
        }
        public CodeType CodeType {
            get { return m_codeType; }
            set { m_codeType = value; }
        }
        public object DefaultValue {
            get { return m_defaultValue; }
            set { m_defaultValue = value; }
        }
        public Int64 MinValue {
            get { return m_MinValue; }
            set { m_MinValue = value; }
        }
        public Int64 MaxValue {
            get { return m_MaxValue; }
            set { m_MaxValue = value; }
        }
        public int HexLength {
            get { return m_hexLength; }
            set { m_hexLength = value; }
        }
        public Dictionary<string, string> ListValues {
            get { return m_listValues; }
            set { m_listValues = value; }
        }
        public int ListCols {
            get { return m_listCols; }
            set { m_listCols = value; }
        }
        public int ListWidth {
            get { return m_listWidth; }
            set { m_listWidth = value; }
        }
        public int ListHeight {
            get { return m_listHeight; }
            set { m_listHeight = value; }
        }

        public string ToString(bool _protected = false) {
            // With _protected set, only the id element is written, or nothing when Id is null or
            // empty, so raw code values never appear. Otherwise the code value is preferred, and
            // the id is used when the value is null.
            if (_protected) {
                if (!string.IsNullOrEmpty(Id))
                    return string.Format("<id>{0}</id>", Id);
                else
                    return "";
            }
            if (CheatCodeValue != null)
                return string.Format("<code>{0}</code>", CheatCodeValue);
            else
                return string.Format("<id>{0}</id>", Id);
        }

        internal static byte GetBitCodeBytes(int bitCode) {
            // Maps 0 to 1, 1 to 2 and 2 to 4; any other value, negatives included, also gives 4.
            switch (bitCode) {
                case 0: return 1;
                case 1: return 2;
                case 2:
                    return 4;
            }
            return 4;
        }

        internal static CheatCode Copy(CheatCode code) {
            // The copy holds only Id and CheatCodeValue, so the type, default, range, hex length
            // and list settings stay at their defaults.
            return new CheatCode() { Id = code.Id, CheatCodeValue = code.CheatCodeValue };
        }

        internal string ToEditableString() {
            string str = "";
            // Needs CheatCodeValue to be space-separated tokens in pairs, with an even count, and
            // writes each pair on its own line. For example, "0200ABCD 0000000F 0200ABD0 00000001"
            // gives two lines, each ending in a newline.
            string[] parts = CheatCodeValue.Split(' ');
            for (int i = 0; i < parts.Length; i += 2) {
                str += parts[i] + " " + parts[i + 1] + "\n";
            }
            return str;
        }

        internal static Int64 GetMemLocation(string value, out int bitWriteCode) {
            Int64 parsedValue;
            // Parses value as hex. If parsing fails, parsedValue is 0, so both the location and
            // bitWriteCode come out as 0.
            Int64.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out parsedValue);

            // memory location goes from 0x00000000 to 0x0FFFFFFF
            Int64 memLocation = (parsedValue & 0x0FFFFFFF);

            // The bits above the low 28 become bitWriteCode. For example, 1200ABCD gives location
            // 0x0200ABCD and bitWriteCode 1, while the wider value 100000000 gives location 0 and
            // bitWriteCode 16.
            bitWriteCode = (int)(parsedValue >> 28);

            return memLocation;
        }
    }
}
