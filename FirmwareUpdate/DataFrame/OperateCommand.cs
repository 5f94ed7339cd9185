/*
 * Holds the single-character codes that BootDataFrame writes and Parse checks for its CID1, CID2
 * and CID3 bytes.
 */
namespace FirmwareUpdate.DataFrame
{
    public class OperateCommand
    {
        public char CID1_Write = 'W';
        public char CID1_Read = 'R';
 
        public char CID2_Eprom = 'E';
        public char CID2_Flash = 'F';

        public char CID3_D = 'D';
        public char CID3_L = 'L';
        public char CID3_G = 'G';
        public char CID3_B = 'B';
        public char CID3_N = 'N';
    }
}
