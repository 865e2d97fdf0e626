/*
 * Stand-in for the device-communication library, which drives a device and can't be had here. It
 * holds only what the editor's files use: the DSCommunicator class that SaveBank keeps a field of,
 * and the save header whose game code and EEPROM size and type GameItem reads. No device is
 * reached.
 */
namespace DSCommunicator
{
    public class DSCommunicator
    {
    }

    public class SFM_SaveHeader
    {
        private SFM_Header m_header;

        public SFM_Header Header
        {
            get { return m_header; }
            set { m_header = value; }
        }
    }

    /// <summary>
    /// The header's raw fields, named as the device reports them.
    /// </summary>
    public class SFM_Header
    {
        public byte[] gamecode;
        public uint eepromSize;
        public uint eepromType;
    }
}
