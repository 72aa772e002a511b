/*
 * Computes the standard reflected CRC-32 of a byte array through a 256-entry lookup table that is
 * built on first use and kept for the instance; TestCRC32 checks two fixed ten-byte inputs against
 * expected results.
 */
using System.Windows.Forms;


namespace LandeTec
{
    public class CRC32
    {
        /// <summary>
        /// Null until the first CalcCRC32 call fills it; entry n is the CRC remainder of byte value
        /// n.
        /// </summary>
        uint[] crc_table;

        public uint CalcCRC32(byte[] buffer)
        {
            InitializeTable();
            uint crc = 0xFFFFFFFF;
            for(int i = 0; i < buffer.Length; i++)
            {
                // & binds tighter than ^, so the index is the byte XORed with the low eight bits
                // of crc, which is always 0 to 255.
                crc = (crc >> 8) ^ crc_table[buffer[i] ^ crc & 0xFF];
            }
            crc = ~crc;
            return crc;
        }
        
        void InitializeTable()
        {
	        // Built once per instance, so later calls reuse the same table.
	        if (crc_table != null) return;
	        crc_table = new uint[256];
	        for(int i=0;i<256;i++) 
	        {
		        uint c = (uint)i;
		        for(int j=0;j<8;j++) 
		        {
			        if ((c & 0x00000001) == 1) 
			        {
				        c = 0xEDB88320 ^ (c >> 1);
			        } 
			        else 
			        {
				        c = c >> 1;
			        }
		        }
		        crc_table[i] = c;
	        }
        }
        public static bool TestCRC32()
        {
            CRC32 crc = new CRC32();
            byte[] buf;

            buf = new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xab, 0xcd, 0xef, 0x01, 0x23 };
            uint result = crc.CalcCRC32(buf);
            if (result != 0x3bf5092e)
                return false;


            buf = new byte[] { 0xa1, 0xb2, 0xc3, 0xd4, 0xe5, 0xf6, 0xa7, 0xb8, 0xc9, 0xda };
            result = crc.CalcCRC32(buf);
            if (result != 0x8e157015)
                return false;
            return true;
        }
    }

}
